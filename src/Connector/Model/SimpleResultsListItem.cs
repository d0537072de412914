namespace iService.Connector.Model
{
    /// <summary>
    /// One quick-search hit: the record it found.
    /// </summary>
    public class SimpleResultsListItem
    {
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
    }
}
