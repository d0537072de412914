/*
 * Holds one CI status lookup row: CreateSqlModel copies a server ReadResponse's three BusOb
 * identifiers and its Status, Description, CIType, NextStatus and StatusOrder fields into a new
 * instance, CreateBusinessObject asks the shared SqlDbBase to check the CIStatus table, and
 * DropTable drops that table through the same connection.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class CIStatus : LanneviaBusinessObject
    {
        /// <summary>
        /// MaxLength sets the column size sqlite-net writes into the table definition, and
        /// JsonProperty marks the property for Json.NET.
        /// </summary>
        [MaxLength(25), JsonProperty]
        public string Status { get; set; }

        [MaxLength(100), JsonProperty]
        public string Description { get; set; }

        [MaxLength(50), JsonProperty]
        public string CIType { get; set; }

        [MaxLength(50), JsonProperty]
        public string NextStatus { get; set; }

        [MaxLength(50), JsonProperty]
        public string StatusOrder { get; set; }

        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            // A null response gives null, not an empty row, so the result needs a null check
            // before it is stored.
            if (readResponse is null) return null;

            return new CIStatus
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                Status = readResponse.ReadFieldInformation("Status"),
                Description = readResponse.ReadFieldInformation("Description"),
                CIType = readResponse.ReadFieldInformation("CIType"),
                NextStatus = readResponse.ReadFieldInformation("NextStatus"),
                StatusOrder = readResponse.ReadFieldInformation("StatusOrder")
            };
        }

        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<CIStatus>();
        }

        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<CIStatus>();
        }
    }
}
