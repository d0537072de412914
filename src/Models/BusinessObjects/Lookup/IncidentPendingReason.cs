/*
 * Maps an incident pending-reason lookup record from a server ReadResponse into a SQLite row with
 * the BusOb identifiers and PendingReason. CreateBusinessObject checks the IncidentPendingReason
 * table and DropTable drops it, both through the shared SqlDbBase instance.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class IncidentPendingReason : LanneviaBusinessObject
    {
        [MaxLength(30), JsonProperty]
        public string PendingReason { get; set; }

        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            // A null response gives null, so no row with empty fields is produced.
            if (readResponse is null) return null;

            return new IncidentPendingReason
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                PendingReason = readResponse.ReadFieldInformation("PendingReason")
            };
        }

        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<IncidentPendingReason>();
        }

        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<IncidentPendingReason>();
        }
    }
}
