using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// Blocking calls to the CRM's records API below BaseAddress: POST (insert) and PUT (update)
    /// to {BaseAddress}/{module} with the body {"data":[{field:value,…}]}.
    /// </summary>
    public sealed class ZohoCrmClient
    {
        private static readonly HttpClient Http = new HttpClient();

        private readonly string _authToken;

        /// <summary>
        /// Constructs a client that authenticates with the given token.
        /// </summary>
        public ZohoCrmClient(string authToken)
        {
            _authToken = authToken;
        }

        /// <summary>
        /// The records API address; the environment variable ISERVICE_ZOHO_URL sets its first value.
        /// </summary>
        public static string BaseAddress { get; set; } =
            Environment.GetEnvironmentVariable("ISERVICE_ZOHO_URL") ?? "https://crm.example/crm/v2";

        /// <summary>
        /// Inserts a record into its module.
        /// </summary>
        public ZohoInsertResponse InsertRecord<T>(T record)
            where T : ZohoEntity
        {
            return InsertRecords(new[] { record });
        }

        /// <summary>
        /// Inserts records into their module in one call.
        /// </summary>
        public ZohoInsertResponse InsertRecords<T>(IEnumerable<T> records)
            where T : ZohoEntity
        {
            return new ZohoInsertResponse(ModuleName<T>(), "insertRecords", Send(HttpMethod.Post, records));
        }

        /// <summary>
        /// Updates a record; its "id" field says which.
        /// </summary>
        /// <returns>True if the CRM answered SUCCESS.</returns>
        public bool UpdateRecord<T>(T record)
            where T : ZohoEntity
        {
            return new ZohoResponse(ModuleName<T>(), "updateRecords", Send(HttpMethod.Put, new[] { record })).Code == "SUCCESS";
        }

        private static string ModuleName<T>()
        {
            return typeof(T).GetCustomAttribute<ModuleNameAttribute>().Name;
        }

        private string Send<T>(HttpMethod method, IEnumerable<T> records)
            where T : ZohoEntity
        {
            var body = new JObject { ["data"] = new JArray(records.Select(record => JObject.FromObject(record.Fields))) };
            using (var request = new HttpRequestMessage(method, $"{BaseAddress}/{ModuleName<T>()}"))
            {
                request.Headers.TryAddWithoutValidation("Authorization", "Zoho-oauthtoken " + _authToken);
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
                using (var response = Http.SendAsync(request).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    return response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                }
            }
        }
    }
}
