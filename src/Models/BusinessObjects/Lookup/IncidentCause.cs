/*
 * Maps an incident cause lookup record from a server ReadResponse into a SQLite row with the BusOb
 * identifiers and the Cause text. CreateBusinessObject checks the IncidentCause table and
 * DropTable drops it, both through the shared SqlDbBase instance.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class IncidentCause : LanneviaBusinessObject
    {
        [MaxLength(40), JsonProperty]
        public string Cause { get; set; }

        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            // Null input yields null instead of an empty row.
            if (readResponse is null) return null;

            return new IncidentCause
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                Cause = readResponse.ReadFieldInformation("Cause")
            };
        }

        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<IncidentCause>();
        }

        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<IncidentCause>();
        }
    }
}
