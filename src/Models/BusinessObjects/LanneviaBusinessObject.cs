/*
 * Base model for records cached in the local SQLite database and exchanged as JSON. Every subclass
 * inherits the three BusOb columns, with BusObRecId as primary key. Subclasses override the
 * virtual hooks to map a read response, build search filters, list the field ids to request, and
 * create or drop their table. The base hooks return empty results or do nothing.
 */
using System.Collections.Generic;
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using SQLite;
using System.Linq;
using Newtonsoft.Json;

namespace iService.Models.BusinessObjects
{
    [JsonObject]
    public class LanneviaBusinessObject
    {
        [PrimaryKey, MaxLength(42)]
        [JsonProperty]
        public string BusObRecId { get; set; }

        [MaxLength(42)]
        [JsonProperty]
        public string BusObId { get; set; }

        [MaxLength(20)]
        [JsonProperty]
        public string BusObPublicId { get; set; }

        /// <summary>
        /// Not stored and not serialized; GetFields compares this type name with Summary.Name, so a
        /// subclass's class name decides which summary it finds.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public virtual string Name => GetType().Name;

        public virtual LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            return new LanneviaBusinessObject();
        }

        public virtual List<FilterInfo> CreateSearchFilter()
        {
            return new List<FilterInfo>();
        }

        public virtual List<string> GetFields()
        {
            // Every public property name, Name included, is mapped to the FieldId of the schema
            // definition with the same name, and names with no match are dropped. For example, a
            // property Status gets the id of the definition named Status. If no schema is found,
            // the list is empty.
            IEnumerable<string> fields = GetType().GetProperties().Select(item => item.Name);
            Summary summary =
                SqlDbBase.Instance.DatabaseConnection.Table<Summary>().SingleOrDefault(x => x.Name == Name);
            SchemaResponse schema = SqlDbBase.Instance.DatabaseConnection.Table<SchemaResponse>()
                .SingleOrDefault(x => x.BusObId == summary?.BusObId);
            return fields.Select(field => schema?.FieldDefinitions.SingleOrDefault(x => x.Name == field)?.FieldId)
                .Where(fieldId => !string.IsNullOrEmpty(fieldId)).ToList();
        }

        public virtual List<string> GetFields(Summary summary)
        {
            return new List<string>();
        }

        public virtual void CreateBusinessObject()
        {

        }

        public virtual void DropTable()
        {
        }
    }
}
