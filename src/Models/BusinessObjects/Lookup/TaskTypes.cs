/*
 * Caches task types, one type of up to 20 characters per row, and manages their SQLite table. Name
 * is overridden to "TaskType" so that lookups by name use the singular form.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class TaskTypes : LanneviaBusinessObject
    {
        [JsonProperty]
        [MaxLength(20)]
        public string TaskType { get; set; }

        /// <summary>
        /// Kept out of both JSON and the table, like the other Name overrides in these lookups.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public override string Name => "TaskType";

        /// <summary>
        /// A null response gives null; the TaskType field is read by its server field name.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            return new TaskTypes
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                TaskType = readResponse.ReadFieldInformation("TaskType")
            };

        }
        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<TaskTypes>();
        }
        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<TaskTypes>();
        }
    }
}
