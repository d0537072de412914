using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SQLite;

namespace iService.Connector.Model
{
    /// <summary>
    /// A record as read or searched; the app also keeps records in SQLite, keyed by BusObRecId,
    /// with their fields as JSON text.
    /// </summary>
    public class ReadResponse
    {
        public string BusObId { get; set; }
        public string BusObPublicId { get; set; }

        [PrimaryKey]
        public string BusObRecId { get; set; }

        [Ignore]
        public List<FieldTemplateItem> Fields { get; set; }

        /// <summary>
        /// The SQLite column behind Fields. Declared after Fields, so a clone made property by
        /// property gets its own copy of the fields.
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

        public void SetFieldInformation(string ReadResponse, [CallerMemberName] string fieldname = null, bool forceUpdate = false)
        {
            FieldTemplateItem.Set(Fields, ReadResponse, fieldname, forceUpdate);
        }
    }
}
