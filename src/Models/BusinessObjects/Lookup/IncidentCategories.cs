/*
 * Maps an incident category lookup record from a server ReadResponse into a SQLite row. The row
 * carries the category, its service with that service's status and record ID, and the specifics
 * name and type ID. CreateBusinessObject checks the IncidentCategories table and DropTable drops
 * it, both through the shared SqlDbBase instance.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class IncidentCategories : LanneviaBusinessObject
    {
        [MaxLength(30), JsonProperty]
        public string IncidentCategory { get; set; }

        [MaxLength(50), JsonProperty]
        public string Service { get; set; }

        /// <summary>
        /// 42 characters matches the other record-ID columns in these models, such as
        /// CustomerTypeID on Customer.
        /// </summary>
        [MaxLength(42), JsonProperty]
        public string ServiceRecID { get; set; }

        [MaxLength(50), JsonProperty]
        public string ServiceStatus { get; set; }

        [MaxLength(100), JsonProperty]
        public string SpecificsName { get; set; }

        [MaxLength(42), JsonProperty]
        public string SpecificsTypeID { get; set; }

        [JsonProperty]
        public string IncidentType { get; set; }

        /// <summary>
        /// Replaces the base Name with a fixed singular string. Ignore keeps it out of the SQLite
        /// table, JsonIgnore keeps it out of JSON, and with no setter it cannot be assigned.
        /// </summary>
        [Ignore, JsonIgnore]
        public override string Name { get => "IncidentCategory"; }

        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            // A null response returns null, so nothing is read from it.
            if (readResponse is null) return null;

            return new IncidentCategories
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                IncidentCategory = readResponse.ReadFieldInformation("IncidentCategory"),
                Service = readResponse.ReadFieldInformation("Service"),
                ServiceRecID = readResponse.ReadFieldInformation("ServiceRecID"),
                ServiceStatus = readResponse.ReadFieldInformation("ServiceStatus"),
                SpecificsName = readResponse.ReadFieldInformation("SpecificsName"),
                SpecificsTypeID = readResponse.ReadFieldInformation("SpecificsTypeID")
            };
        }

        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<IncidentCategories>();
        }

        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<IncidentCategories>();
        }
    }
}
