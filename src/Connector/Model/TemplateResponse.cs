using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace iService.Connector.Model
{
    /// <summary>
    /// An empty record of a business object. The app stamps BusObId and BusObName on it and keeps
    /// it in SQLite, keyed by BusObId, with its fields as JSON text.
    /// </summary>
    public class TemplateResponse
    {
        [PrimaryKey]
        public string BusObId { get; set; }
        public string BusObName { get; set; }

        [Ignore]
        public List<FieldTemplateItem> Fields { get; set; }

        /// <summary>
        /// The SQLite column behind Fields.
        /// </summary>
        [JsonIgnore]
        public string FieldsJson
        {
            get => JsonConvert.SerializeObject(Fields);
            set => Fields = value == null ? null : JsonConvert.DeserializeObject<List<FieldTemplateItem>>(value);
        }
    }
}
