namespace iService.Connector.Model
{
    /// <summary>
    /// An attachment of a record.
    /// </summary>
    public class Attachment
    {
        public string AttachmentId { get; set; }
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
        public string DisplayText { get; set; }
    }
}
