using System.Net;
using System.Text.RegularExpressions;

namespace iService.Helpers
{
    /// <summary>
    /// Turns an HTTP status code into text that can be shown to the user.
    /// </summary>
    public class HttpErrors
    {
        /// <summary>
        /// Returns the name of the status code in words, e.g. 404 gives "Not Found"; a code of 0
        /// means that the server could not be reached.
        /// </summary>
        public string GetErrorCode(int httpStatusCode)
        {
            if (httpStatusCode == 0) return "The server could not be reached.";
            return Regex.Replace(((HttpStatusCode)httpStatusCode).ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}
