/*
 * Maps a customer status lookup record from a server ReadResponse into a SQLite row with the BusOb
 * identifiers and Status. It also checks or drops the CustomerStatus table through the shared
 * SqlDbBase instance.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class CustomerStatus : LanneviaBusinessObject
    {
        /// <summary>
        /// Capped at 25 characters in the generated column, the same size IncidentStatus uses.
        /// </summary>
        [MaxLength(25), JsonProperty]
        public string Status { get; set; }

        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            // Null in gives null out; no partially filled row is built.
            if (readResponse is null) return null;

            return new CustomerStatus
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                Status = readResponse.ReadFieldInformation("Status")
            };
        }

        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<CustomerStatus>();
        }

        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<CustomerStatus>();
        }
    }
}
