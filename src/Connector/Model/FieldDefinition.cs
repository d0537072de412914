namespace iService.Connector.Model
{
    /// <summary>
    /// A field of a schema; the app finds a field id by its Name.
    /// </summary>
    public class FieldDefinition
    {
        public string FieldId { get; set; }
        public string Name { get; set; }
    }
}
