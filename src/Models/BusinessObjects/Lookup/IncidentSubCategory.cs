/*
 * Maps one incident subcategory record from a server ReadResponse into a local SQLite row and
 * manages that row's table. CreateSqlModel copies the three ids and nine named fields,
 * CreateBusinessObject makes sure the table exists, and DropTable removes it.
 * LookupObjects.AllLookupObjects holds an empty instance of this type, so these overrides can be
 * reached without a real record.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    /// <summary>
    /// Local cache row for one incident subcategory record; MaxLength sets the SQLite column sizes,
    /// and LanneviaBusinessObject supplies the record ids.
    /// </summary>
    [JsonObject]
    public class IncidentSubCategory : LanneviaBusinessObject
    {
        [JsonProperty]
        [MaxLength(30)]
        public string Category { get; set; }
        [JsonProperty]
        [MaxLength(42)]
        public string CategoryRecID { get; set; }
        [JsonProperty]
        [MaxLength(15)]
        public string IncidentType { get; set; }
        [JsonProperty]
        [MaxLength(50)]
        public string Service { get; set; }
        [JsonProperty]
        [MaxLength(42)]
        public string ServiceRecID { get; set; }
        [JsonProperty]
        [MaxLength(100)]
        public string SpecificsName { get; set; }
        [JsonProperty]
        [MaxLength(42)]
        public string SpecificsTypeID { get; set; }
        [JsonProperty]
        [MaxLength(30)]
        public string Subcategory { get; set; }
        [JsonProperty]
        [MaxLength(30)]
        public string TeamDefault { get; set; }

        /// <summary>
        /// A null response gives null rather than an empty row. Each field is read by a server
        /// field name that matches its property name, so renaming a property here does not change
        /// which field is read.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            return new IncidentSubCategory
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                Category = readResponse.ReadFieldInformation("Category"),
                CategoryRecID = readResponse.ReadFieldInformation("CategoryRecID"),
                IncidentType = readResponse.ReadFieldInformation("IncidentType"),
                Service = readResponse.ReadFieldInformation("Service"),
                ServiceRecID = readResponse.ReadFieldInformation("ServiceRecID"),
                SpecificsName = readResponse.ReadFieldInformation("SpecificsName"),
                SpecificsTypeID = readResponse.ReadFieldInformation("SpecificsTypeID"),
                Subcategory = readResponse.ReadFieldInformation("Subcategory"),
                TeamDefault = readResponse.ReadFieldInformation("TeamDefault")
            };
        }

        public override void CreateBusinessObject()
        {
            // Goes through the SqlDbBase singleton, which uses this type's attributes to size the
            // columns.
            SqlDbBase.Instance.CheckTable<IncidentSubCategory>();
        }
        public override void DropTable()
        {
            // Drops the table and every cached subcategory row, so CreateBusinessObject has to run
            // again before rows can be stored.
            SqlDbBase.Instance.DatabaseConnection.DropTable<IncidentSubCategory>();
        }
    }
}
