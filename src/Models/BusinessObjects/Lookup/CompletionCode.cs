/*
 * Maps a completion-code lookup record from a server ReadResponse into a local SQLite row holding
 * the BusOb identifiers and the Code field. CreateBusinessObject checks the CompletionCode table
 * and DropTable drops it, both through the shared SqlDbBase instance.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models.BusinessObjects.Lookup
{
    [JsonObject]
    public class CompletionCode : LanneviaBusinessObject
    {
        [MaxLength(50), JsonProperty]
        public string Code { get; set; }

        public override LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            // Null input returns null instead of a row with empty fields.
            if (readResponse is null) return null;

            return new CompletionCode
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                Code = readResponse.ReadFieldInformation("Code")
            };
        }

        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<CompletionCode>();
        }

        public override void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable<CompletionCode>();
        }
    }
}
