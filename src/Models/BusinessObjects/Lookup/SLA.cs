/*
 * Caches SLA rows locally, keeping only the ids and the priority group. CreateSqlModel fills the
 * row from a ReadResponse, and the other two overrides create or drop its SQLite table.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class SLA : LanneviaBusinessObject
    {
        [JsonProperty]
        [MaxLength(40)]
        public string PriorityGroup { get; set; }

        /// <summary>
        /// A null response gives null instead of a row with empty fields.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            return new SLA
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                PriorityGroup = readResponse.ReadFieldInformation("PriorityGroup")
            };

        }
        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<SLA>();
        }
        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<SLA>();
        }
    }
}
