using SQLite;

namespace iService.Connector.Model
{
    /// <summary>
    /// A team; Type is set by the app. Kept in SQLite, keyed by TeamId.
    /// </summary>
    public class Team
    {
        [PrimaryKey]
        public string TeamId { get; set; }
        public string TeamName { get; set; }
        public string Type { get; set; }
    }
}
