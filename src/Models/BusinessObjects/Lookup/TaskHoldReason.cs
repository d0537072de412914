/*
 * Caches task hold reasons, one reason of up to 30 characters per row. CreateSqlModel fills a row
 * from a ReadResponse, and the other overrides create or drop its SQLite table.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class TaskHoldReason : LanneviaBusinessObject
    {
        [JsonProperty]
        [MaxLength(30)]
        public string HoldReason { get; set; }

        /// <summary>
        /// A null response gives null; only HoldReason is read, by the server field name that
        /// matches it.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            return new TaskHoldReason
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                HoldReason = readResponse.ReadFieldInformation("HoldReason")
            };

        }
        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<TaskHoldReason>();
        }
        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<TaskHoldReason>();
        }
    }
}
