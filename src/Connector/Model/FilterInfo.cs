namespace iService.Connector.Model
{
    /// <summary>
    /// One search condition. Filters on the same field are alternatives; filters on different
    /// fields must all hold.
    /// </summary>
    public class FilterInfo
    {
        public string FieldId { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
    }
}
