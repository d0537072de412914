namespace iService.Connector.Model
{
    /// <summary>
    /// A relationship of a schema; the app finds its id by DisplayName.
    /// </summary>
    public class Relationship
    {
        public string RelationshipId { get; set; }
        public string DisplayName { get; set; }
    }
}
