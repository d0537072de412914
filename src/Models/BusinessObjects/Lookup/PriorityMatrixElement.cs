/*
 * Caches one priority matrix row, which links impact and urgency to a priority within a priority
 * group and service. CreateSqlModel copies the ids and seven named fields from a ReadResponse.
 * CreateBusinessObject and DropTable create and remove the SQLite table, and UrgencyAndImpact
 * builds a display label from two of the stored fields.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class PriorityMatrixElement : LanneviaBusinessObject
    {
        [JsonProperty]
        [MaxLength(40)]
        public string PriorityGroup { get; set; }
        /// <summary>
        /// Stored as text of up to 3 characters, so sorting on it in SQLite compares strings, with
        /// "10" coming before "9".
        /// </summary>
        [JsonProperty]
        [MaxLength(3)]
        public string MatrixOrder { get; set; }
        [JsonProperty]
        [MaxLength(15)]
        public string ParentType { get; set; }
        [JsonProperty]
        [MaxLength(35)]
        public string Urgency { get; set; }
        [JsonProperty]
        [MaxLength(35)]
        public string Impact { get; set; }
        [JsonProperty]
        [MaxLength(15)]
        public string Priority { get; set; }
        [JsonProperty]
        [MaxLength(50)]
        public string Service { get; set; }

        /// <summary>
        /// Excluded from the table and worked out on each read; Impact "High" and Urgency "Low"
        /// give "High - Low", and a null part becomes empty, leaving " - " when both are null.
        /// </summary>
        [Ignore]
        public string UrgencyAndImpact => Impact + " - " + Urgency;

        /// <summary>
        /// A null response gives null; otherwise every field is read by the server field name that
        /// matches its property.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            return new PriorityMatrixElement
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                PriorityGroup = readResponse.ReadFieldInformation("PriorityGroup"),
                MatrixOrder = readResponse.ReadFieldInformation("MatrixOrder"),
                ParentType = readResponse.ReadFieldInformation("ParentType"),
                Urgency = readResponse.ReadFieldInformation("Urgency"),
                Impact = readResponse.ReadFieldInformation("Impact"),
                Priority = readResponse.ReadFieldInformation("Priority"),
                Service = readResponse.ReadFieldInformation("Service")
            };
        }

        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<PriorityMatrixElement>();
        }
        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<PriorityMatrixElement>();
        }
    }
}
