using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace iService.Connector.Model
{
    /// <summary>
    /// The fields and relationships of a business object; FirstRecIdField is the id of its
    /// record-id field. Kept in SQLite, keyed by BusObId, with the lists as JSON text.
    /// </summary>
    public class SchemaResponse
    {
        [PrimaryKey]
        public string BusObId { get; set; }
        public string FirstRecIdField { get; set; }

        [Ignore]
        public List<FieldDefinition> FieldDefinitions { get; set; }

        [Ignore]
        public List<Relationship> Relationships { get; set; }

        /// <summary>
        /// The SQLite column behind FieldDefinitions.
        /// </summary>
        [JsonIgnore]
        public string FieldDefinitionsJson
        {
            get => JsonConvert.SerializeObject(FieldDefinitions);
            set => FieldDefinitions = value == null ? null : JsonConvert.DeserializeObject<List<FieldDefinition>>(value);
        }

        /// <summary>
        /// The SQLite column behind Relationships.
        /// </summary>
        [JsonIgnore]
        public string RelationshipsJson
        {
            get => JsonConvert.SerializeObject(Relationships);
            set => Relationships = value == null ? null : JsonConvert.DeserializeObject<List<Relationship>>(value);
        }
    }
}
