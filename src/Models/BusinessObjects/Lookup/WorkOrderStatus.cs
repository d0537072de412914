/*
 * Caches work order status values, one status of up to 20 characters per row. CreateSqlModel fills
 * a row from a ReadResponse, and the other overrides create or drop its SQLite table.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class WorkOrderStatus : LanneviaBusinessObject
    {
        [JsonProperty]
        [MaxLength(20)]
        public string Status { get; set; }

        /// <summary>
        /// A null response gives null; otherwise the ids and the Status field are copied.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            return new WorkOrderStatus
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                Status = readResponse.ReadFieldInformation("Status")
            };

        }
        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<WorkOrderStatus>();
        }
        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<WorkOrderStatus>();
        }
    }
}
