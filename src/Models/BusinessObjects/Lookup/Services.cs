/*
 * Caches service records, along with their primary SLA, specifics type and status, and manages
 * their SQLite table. Unlike the other lookups here, it overrides CreateSearchFilter to ask only
 * for records whose Status equals "Active". To do that, it finds the Status field id by going from
 * the cached Summary row, which is found by Name, to the cached SchemaResponse for the same
 * business object id. Both of those must already be stored in SQLite before the filter is built.
 */
using System.Collections.Generic;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class Services : LanneviaBusinessObject
    {
        [JsonProperty]
        [MaxLength(50)]
        public string PrimarySLA { get; set; }
        [JsonProperty]
        [MaxLength(42)]
        public string PrimarySLARecID { get; set; }
        [JsonProperty]
        [MaxLength(67)]
        public string Service { get; set; }
        [JsonProperty]
        [MaxLength(15)]
        public string ServiceType { get; set; }
        [JsonProperty]
        [MaxLength(100)]
        public string SpecificsName { get; set; }
        [JsonProperty]
        [MaxLength(42)]
        public string SpecificsTypeRecID { get; set; }
        [JsonProperty]
        [MaxLength(15)]
        public string Status { get; set; }
        [JsonProperty]
        [MaxLength(42)]
        public string StatusRecID { get; set; }

        /// <summary>
        /// This value is what CreateSearchFilter matches against Summary.Name.
        /// </summary>
        public override string Name => "Service";

        /// <summary>
        /// A null response gives null; every other field is read by the server field name that
        /// matches its property.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            return new Services
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                PrimarySLA = readResponse.ReadFieldInformation("PrimarySLA"),
                PrimarySLARecID = readResponse.ReadFieldInformation("PrimarySLARecID"),
                Service = readResponse.ReadFieldInformation("Service"),
                ServiceType = readResponse.ReadFieldInformation("ServiceType"),
                SpecificsName = readResponse.ReadFieldInformation("SpecificsName"),
                SpecificsTypeRecID = readResponse.ReadFieldInformation("SpecificsTypeRecID"),
                Status = readResponse.ReadFieldInformation("Status"),
                StatusRecID = readResponse.ReadFieldInformation("StatusRecID")
            };

        }

        /// <summary>
        /// Returns a one-item filter list meaning Status eq "Active", with the field id taken from
        /// the cached schema.
        /// </summary>
        public override List<FilterInfo> CreateSearchFilter()
        {
            // The summary is looked up by Name ("Service"). If no summary row exists,
            // cachedBusObInfo is null and the next query throws. SingleOrDefault also throws if
            // there are duplicates.
            var cachedBusObInfo = SqlDbBase.Instance.DatabaseConnection.Table<Summary>().SingleOrDefault(x => x.Name == Name);
            // When no schema row matches, busObDetails is null and the null-conditional chain
            // below leaves FieldId null instead of throwing.
            var busObDetails = SqlDbBase.Instance.DatabaseConnection.Table<SchemaResponse>().SingleOrDefault(x => x.BusObId == cachedBusObInfo.BusObId);
            // SingleOrDefault throws if the schema defines more than one field named "Status", and
            // gives null if it defines none.
            var statusFieldInfo = busObDetails?.FieldDefinitions.SingleOrDefault(x => x.Name == "Status");

            // Operator and value are fixed literals, so the filter always compares the Status
            // field to the text "Active".
            var filter = new FilterInfo
            {
                FieldId = statusFieldInfo?.FieldId,
                Operator = "eq",
                Value = "Active"
            };
            
            return new List<FilterInfo> { filter };
        }

        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<Services>();
        }
        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<Services>();
        }
    }
}
