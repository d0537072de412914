/*
 * Maps a facilities pending-reason lookup record from a server ReadResponse into a SQLite row with
 * the BusOb identifiers and the PendingReason text. CreateBusinessObject checks the
 * FacilitiesPendingReason table and DropTable drops it, both through the shared SqlDbBase
 * instance.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class FacilitiesPendingReason : LanneviaBusinessObject
    {
        [MaxLength(30), JsonProperty]
        public string PendingReason { get; set; }

        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            // A null response returns null rather than a row with empty fields.
            if (readResponse is null) return null;

            return new FacilitiesPendingReason
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                PendingReason = readResponse.ReadFieldInformation("PendingReason")
            };
        }

        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<FacilitiesPendingReason>();
        }

        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<FacilitiesPendingReason>();
        }
    }
}
