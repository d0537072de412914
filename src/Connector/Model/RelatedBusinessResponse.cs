using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SQLite;

namespace iService.Connector.Model
{
    /// <summary>
    /// The app's SQLite copy of a record related to a parent record; Id is the parent's record id
    /// followed by the child's.
    /// </summary>
    public class RelatedBusinessResponse
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string ParentBusObId { get; set; }
        public string ParentBusObPublicId { get; set; }
        public string ParentBusObRecId { get; set; }
        public string BusObId { get; set; }
        public string BusObPublicId { get; set; }
        public string BusObRecId { get; set; }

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

        public string ReadFieldInformation([CallerMemberName] string fieldname = null)
        {
            return FieldTemplateItem.Read(Fields, fieldname);
        }
    }
}
