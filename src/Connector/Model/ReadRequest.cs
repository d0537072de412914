namespace iService.Connector.Model
{
    /// <summary>
    /// One record to read in a batch.
    /// </summary>
    public class ReadRequest
    {
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
    }
}
