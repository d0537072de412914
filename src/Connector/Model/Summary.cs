using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace iService.Connector.Model
{
    /// <summary>
    /// A business object as found by name or id; a group lists its members in GroupSummaries.
    /// Kept in SQLite, keyed by BusObId, with the members as JSON text.
    /// </summary>
    public class Summary
    {
        [PrimaryKey]
        public string BusObId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool? Group { get; set; }

        [Ignore]
        public List<Summary> GroupSummaries { get; set; }

        /// <summary>
        /// The SQLite column behind GroupSummaries.
        /// </summary>
        [JsonIgnore]
        public string GroupSummariesJson
        {
            get => JsonConvert.SerializeObject(GroupSummaries);
            set => GroupSummaries = value == null ? null : JsonConvert.DeserializeObject<List<Summary>>(value);
        }
    }
}
