/*
 * Every public call goes through Send, which builds the URL from BasePath, adds this instance's
 * Configuration headers and sends on one HttpClient shared by all instances. The caller's thread
 * waits for the answer. Read and ReadText then turn the answer body into an object or text, using
 * JSON settings that are also shared. An instance's headers apply only to its own requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace iService.Connector.Client
{
    /// <summary>
    /// Blocking HTTP calls to the server below BasePath, with camel-case JSON bodies and enums by
    /// name. An answer that is not 2xx, or no answer, becomes an ApiException.
    /// </summary>
    public class ApiClient : IApiAccessor
    {
        /// <summary>
        /// Headers are put on each request in Send and never set on this shared client, so one
        /// instance's token does not reach another instance's calls.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Post bodies and answers both use these settings, so the property BusObId travels as
        /// busObId and AttachmentTypeEnum.Image travels as "Image".
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            Converters = { new StringEnumConverter() }
        };

        public ApiClient(string basePath)
        {
            BasePath = basePath;
        }

        public string BasePath { get; }

        public Configuration Configuration { get; } = new Configuration();

        public T Get<T>(string path)
        {
            return Read<T>(Send(HttpMethod.Get, path, null));
        }

        public T Post<T>(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
            return Read<T>(Send(HttpMethod.Post, path, content));
        }

        /// <summary>
        /// Posts a form (the token call); fields whose value is null are left out.
        /// </summary>
        public T PostForm<T>(string path, IDictionary<string, string> form)
        {
            // For example, a form {a: "1", b: null} is sent as a=1 only.
            return Read<T>(Send(HttpMethod.Post, path, new FormUrlEncodedContent(form.Where(x => x.Value != null))));
        }

        /// <summary>
        /// Posts raw bytes and returns the answer as text.
        /// </summary>
        public string PostBytes(string path, byte[] body)
        {
            var content = new ByteArrayContent(body);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return ReadText(Send(HttpMethod.Post, path, content));
        }

        public byte[] GetBytes(string path)
        {
            // The body is returned as raw bytes and not parsed as JSON.
            return Send(HttpMethod.Get, path, null).ReadAsByteArrayAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public void Delete(string path)
        {
            // The answer body is dropped: a failed delete is only reported by the ApiException
            // from Send.
            Send(HttpMethod.Delete, path, null);
        }

        /// <summary>
        /// Sends the request with the default headers and returns the body of a 2xx answer.
        /// </summary>
        private HttpContent Send(HttpMethod method, string path, HttpContent content)
        {
            var request = new HttpRequestMessage(method, BasePath + "/" + path) { Content = content };
            foreach (var header in Configuration.DefaultHeader)
            {
                // A content header such as Content-Type cannot go on request headers:
                // TryAddWithoutValidation returns false and that header is skipped without an
                // error.
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            HttpResponseMessage response;
            try
            {
                // With the default completion option, the task completes only after the body is
                // buffered, so later reads of Content do not wait on the network.
                response = Http.SendAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                // An HttpClient timeout surfaces as TaskCanceledException and also gets code 0.
                // Any other exception passes through unchanged.
                throw new ApiException(0, $"Error calling {path}: {e.Message}", null);
            }

            if (response.IsSuccessStatusCode)
            {
                return response.Content;
            }

            // For example, a 401 answer becomes "Error calling token: 401 Unauthorized", and the
            // server's body is carried as ErrorContent.
            var text = ReadText(response.Content);
            throw new ApiException((int)response.StatusCode, $"Error calling {path}: {(int)response.StatusCode} {response.ReasonPhrase}", text);
        }

        private static T Read<T>(HttpContent content)
        {
            return JsonConvert.DeserializeObject<T>(ReadText(content), JsonSettings);
        }

        private static string ReadText(HttpContent content)
        {
            return content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        }
    }
}
