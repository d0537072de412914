/*
 * Caches the list of record sources, with one text field per row, and manages its SQLite table.
 * Name is overridden to "Source" so that lookups by name use the singular form.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class Sources : LanneviaBusinessObject
    {
        [JsonProperty]
        [MaxLength(40)]
        public string Source { get; set; }

        /// <summary>
        /// Kept out of JSON and the table; it is only read, never stored.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public override string Name => "Source";

        /// <summary>
        /// A null response gives null; the single Source field is read by its server field name.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            return new Sources
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                Source = readResponse.ReadFieldInformation("Source")
            };

        }
        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<Sources>();
        }
        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<Sources>();
        }
    }
}
