using System;

namespace iService.Connector.Client
{
    /// <summary>
    /// A call the server refused or could not take: the HTTP status (0 when the server was not
    /// reached) and the body it answered with, which Display reads as JSON.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(int errorCode, string message, string errorContent) : base(message)
        {
            ErrorCode = errorCode;
            ErrorContent = errorContent;
        }

        public int ErrorCode { get; }

        public string ErrorContent { get; }
    }
}
