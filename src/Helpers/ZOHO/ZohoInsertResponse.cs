namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// The answer of the insert-records call.
    /// </summary>
    public sealed class ZohoInsertResponse : ZohoResponse
    {
        internal ZohoInsertResponse(string module, string method, string responseContent)
            : base(module, method, responseContent)
        {
        }
    }
}
