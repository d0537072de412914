/*
 * Caches quick journal entries, each a short title with a note of up to 500 characters. It copies
 * them from a ReadResponse and manages their SQLite table.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class QuickJournals : LanneviaBusinessObject
    {
        [JsonProperty]
        [MaxLength(25)]
        public string QuickJournal { get; set; }
        [JsonProperty]
        [MaxLength(500)]
        public string Note { get; set; }

        /// <summary>
        /// Kept out of both JSON and the table; Services.CreateSearchFilter shows that Name is the
        /// key used to find the matching Summary row.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public override string Name => "QuickJournal";

        /// <summary>
        /// A null response gives null; both text fields are read by the server field names that
        /// match their properties.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            return new QuickJournals
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                QuickJournal = readResponse.ReadFieldInformation("QuickJournal"),
                Note = readResponse.ReadFieldInformation("Note")
            };

        }
        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<QuickJournals>();
        }
        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<QuickJournals>();
        }
    }
}
