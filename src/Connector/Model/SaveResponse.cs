namespace iService.Connector.Model
{
    /// <summary>
    /// The answer to a save: the record's ids (new ones for a created record), or the error.
    /// </summary>
    public class SaveResponse
    {
        public string BusObPublicId { get; set; }
        public string BusObRecId { get; set; }
        public bool? HasError { get; set; }
        public string ErrorMessage { get; set; }
    }
}
