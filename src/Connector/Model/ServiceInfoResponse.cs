namespace iService.Connector.Model
{
    /// <summary>
    /// What the server tells about itself: its culture name (the app reads and writes dates and
    /// numbers in it) and versions.
    /// </summary>
    public class ServiceInfoResponse
    {
        public string ApiVersion { get; set; }
        public string CsmCulture { get; set; }
        public string CsmVersion { get; set; }
    }
}
