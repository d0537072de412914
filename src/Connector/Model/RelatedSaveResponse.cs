namespace iService.Connector.Model
{
    /// <summary>
    /// The answer to a related save: the ids of the saved child record.
    /// </summary>
    public class RelatedSaveResponse
    {
        public string BusObPublicId { get; set; }
        public string BusObRecId { get; set; }
        public bool? HasError { get; set; }
    }
}
