/*
 * Holds the server's whole state in public lists and dictionaries, filled by the constructor in a
 * fixed order. The seed comes first, then summaries, schemas and templates. Records follow:
 * lookups, configuration items, customers, and users, which also add team memberships and link
 * accounts. Teams are merged with the seed's teams by name, and a last pass completes every record
 * against its schema. Records must be loaded after the schemas, because Flat and Complete read
 * field definitions from them. Save creates a record with a new id and a public id one above the
 * largest numeric one for that object, never below 100001 (100004 gives 100005), or it updates an
 * existing record. Set, Touch and Search then act on the stored records.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LanneviaServer
{
    /// <summary>
    /// An error answered as { hasError, errorCode, errorMessage } with an HTTP status.
    /// </summary>
    public class ApiError : Exception
    {
        public ApiError(int status, string code, string message) : base(message)
        {
            Status = status;
            Code = code;
        }

        public int Status { get; }
        public string Code { get; }
    }

    /// <summary>
    /// Everything the server keeps in memory (definitions, records, accounts, tokens, teams, files), and the
    /// work on records: save, search and field changes.
    /// </summary>
    public class Store
    {
        public CultureInfo Culture;
        public List<Summary> Summaries;
        public Dictionary<string, Schema> Schemas;
        public Dictionary<string, Template> Templates;
        public List<Record> Records = new();
        public Dictionary<string, string> Clients;
        public List<Account> Accounts;
        public Dictionary<string, (string ClientId, string UserName, DateTime Expires, string Refresh)> Sessions = new();
        public List<Team> Teams;
        public List<(string UserRecId, string TeamId)> TeamMembers = new();
        public List<SecurityGroup> SecurityGroups;
        public List<(string Id, string BusObId, string BusObRecId, string FileName, string DisplayText, byte[] Data)> Attachments = new();
        public List<(string Id, string Name)> GalleryFolders;
        public Dictionary<string, (string Folder, byte[] Data)> Gallery = new(StringComparer.OrdinalIgnoreCase);
        public List<OneStepAction> OneStepActions;
        public List<(string RelationshipId, string ParentRecId, string ChildRecId)> Links = new();
        public Dictionary<string, List<JsonObject>> Zoho = new(StringComparer.OrdinalIgnoreCase);

        private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

        /// <summary>
        /// Reads the app's data files (definitions and first records) and the server's own seed.
        /// </summary>
        public Store(string dataDirectory, string seedFile)
        {
            T Read<T>(string file) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dataDirectory, file)), Json);

            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), Json);
            Culture = CultureInfo.GetCultureInfo(seed.Culture);
            Clients = seed.Clients;
            Accounts = seed.Accounts;
            SecurityGroups = seed.SecurityGroups;
            OneStepActions = seed.OneStepActions;
            GalleryFolders = seed.GalleryFolders.Select(name => (NewId(), name)).ToList();

            Summaries = Read<List<Summary>>("Summaries.json");
            Schemas = Read<List<Schema>>("Schemas.json").ToDictionary(s => s.BusObId);
            Templates = Read<List<Template>>("Templates.json").ToDictionary(t => t.BusObId);
            Records.AddRange(Directory.GetFiles(Path.Combine(dataDirectory, "Lookup"), "*.json").SelectMany(f => Read<List<Record>>(Path.Combine("Lookup", Path.GetFileName(f)))));
            Records.AddRange(Read<List<Record>>("ConfigurationItem.json"));
            Records.AddRange(Read<List<Dictionary<string, JsonElement>>>("Customers.json").Select(Flat));
            foreach (var item in Read<List<Dictionary<string, JsonElement>>>("Users.json"))
            {
                var user = new Dictionary<string, JsonElement>(item, StringComparer.OrdinalIgnoreCase);
                var record = Flat(user);
                Records.Add(record);
                if (user.TryGetValue("Teams", out var teams) && teams.ValueKind == JsonValueKind.Array)
                {
                    TeamMembers.AddRange(teams.Deserialize<List<Team>>(Json).Select(t => (record.BusObRecId, t.TeamId)));
                }

                var loginId = Text(user.GetValueOrDefault("LoginId"));
                var account = Accounts.Find(a => string.Equals(a.LoginId, loginId, StringComparison.OrdinalIgnoreCase));
                if (account != null)
                {
                    account.UserRecId = record.BusObRecId;
                }
            }

            Teams = Read<List<Team>>("Teams.json");
            Teams.AddRange(seed.Teams.Where(t => Teams.All(x => x.TeamName != t.TeamName)));
            foreach (var record in Records)
            {
                Complete(record);
            }
        }

        /// <summary>
        /// A new 42-character hex id, the form of the data's rec ids.
        /// </summary>
        public static string NewId() => (Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"))[..42];

        /// <summary>
        /// Every summary, group members included.
        /// </summary>
        public IEnumerable<Summary> AllSummaries() => Summaries.SelectMany(s => new[] { s }.Concat(s.GroupSummaries ?? new()));

        public Summary SummaryOf(string busObId) =>
            AllSummaries().FirstOrDefault(s => s.BusObId == busObId) ?? throw new ApiError(404, "BusObNotFound", $"No business object '{busObId}'.");

        public Schema SchemaOf(string busObId) =>
            busObId != null && Schemas.TryGetValue(busObId, out var schema) ? schema : throw new ApiError(404, "BusObNotFound", $"No business object '{busObId}'.");

        /// <summary>
        /// The business object and, for a group, its members.
        /// </summary>
        public List<string> Members(string busObId) =>
            new[] { busObId }.Concat(AllSummaries().FirstOrDefault(s => s.BusObId == busObId)?.GroupSummaries?.Select(m => m.BusObId) ?? Array.Empty<string>()).ToList();

        public Record TryFind(string busObId, string recId) => Records.Find(r => r.BusObRecId == recId && Members(busObId).Contains(r.BusObId));

        public Record Find(string busObId, string recId) =>
            TryFind(busObId, recId) ?? throw new ApiError(404, "RecordNotFound", $"No record '{recId}' of {busObId}.");

        /// <summary>
        /// Creates a record (no rec id; it starts with its template's values) or changes one: sets the sent fields
        /// that are not marked clean, and moves the last-modified field forward.
        /// </summary>
        public Record Save(Record request)
        {
            var schema = SchemaOf(request.BusObId);
            var record = string.IsNullOrEmpty(request.BusObRecId) ? null : Find(request.BusObId, request.BusObRecId);
            if (record == null)
            {
                var publicIds = Records.Where(r => r.BusObId == schema.BusObId).Select(r => long.TryParse(r.BusObPublicId, out var n) ? n : 0);
                record = new Record { BusObId = schema.BusObId, BusObRecId = NewId(), BusObPublicId = (publicIds.Append(100000).Max() + 1).ToString() };
                Complete(record);
                foreach (var field in Templates.GetValueOrDefault(schema.BusObId)?.Fields.Where(f => !string.IsNullOrEmpty(f.Value)) ?? Enumerable.Empty<Field>())
                {
                    Set(record, field.Name, field.Value);
                }

                Set(record, "CreatedDateTime", Now());
                Records.Add(record);
            }

            foreach (var field in (request.Fields ?? new()).Where(f => f.Dirty != false))
            {
                var target = record.Fields.Find(f => field.FieldId != null && f.FieldId == field.FieldId) ?? record.Fields.Find(f => f.Name == field.Name);
                if (target == null)
                {
                    record.Fields.Add(target = new Field { FieldId = field.FieldId, Name = field.Name, DisplayName = field.DisplayName });
                }

                target.Value = field.Value ?? string.Empty;
                target.Html = field.Html;
            }

            Set(record, "RecID", record.BusObRecId);
            Touch(record);
            return record;
        }

        /// <summary>
        /// Sets a field the record has; a field it lacks is left out.
        /// </summary>
        public void Set(Record record, string name, string value)
        {
            var field = record.Fields.Find(f => f.Name == name);
            if (field != null)
            {
                field.Value = value;
            }
        }

        /// <summary>
        /// Moves the record's last-modified field forward (at least a second past its old value).
        /// </summary>
        public void Touch(Record record)
        {
            foreach (var field in record.Fields.Where(f => f.Name is "LastModifiedDateTime" or "LastModDateTime"))
            {
                var now = DateTime.Now;
                if (DateTime.TryParse(field.Value, Culture, DateTimeStyles.None, out var old) && old >= now.AddSeconds(-1))
                {
                    now = old.AddSeconds(1);
                }

                field.Value = now.ToString(Culture);
            }
        }

        public string Now() => DateTime.Now.ToString(Culture);

        /// <summary>
        /// Runs an ad-hoc search: filters on one field are OR-ed, on different fields AND-ed; a grouped object
        /// searches its members' records.
        /// </summary>
        public List<Record> Search(SearchRequest request)
        {
            SchemaOf(request.BusObId);
            var types = Members(request.BusObId);
            var filters = (request.Filters ?? new()).Where(f => f.FieldId != null).GroupBy(f => f.FieldId).ToList();
            var found = Records.Where(r => types.Contains(r.BusObId) && filters.All(g => g.Any(f => Matches(r, f))));
            if (request.PageSize > 0)
            {
                found = found.Take(request.PageSize.Value);
            }

            return found.Select(r => new Record
            {
                BusObId = r.BusObId,
                BusObRecId = r.BusObRecId,
                BusObPublicId = r.BusObPublicId,
                Fields = request.IncludeAllFields == true
                    ? r.Fields
                    : (request.Fields ?? new()).Select(id => r.Fields.Find(f => f.FieldId == id)).Where(f => f != null).ToList()
            }).ToList();
        }

        private bool Matches(Record record, Filter filter)
        {
            var value = record.Fields.Find(f => f.FieldId == filter.FieldId)?.Value ?? string.Empty;
            switch (filter.Operator)
            {
                case null:
                case "":
                case "eq":
                    return string.Equals(value, filter.Value ?? string.Empty, StringComparison.OrdinalIgnoreCase);
                case "gt":
                    if (DateTime.TryParse(value, Culture, DateTimeStyles.None, out var date) && DateTime.TryParse(filter.Value, Culture, DateTimeStyles.None, out var than))
                    {
                        return date > than;
                    }

                    if (decimal.TryParse(value, NumberStyles.Any, Culture, out var number) && decimal.TryParse(filter.Value, NumberStyles.Any, Culture, out var limit))
                    {
                        return number > limit;
                    }

                    return string.Compare(value, filter.Value, StringComparison.OrdinalIgnoreCase) > 0;
                default:
                    throw new ApiError(400, "InvalidOperator", $"Operator '{filter.Operator}' is not supported.");
            }
        }

        /// <summary>
        /// Gives a record every field of its schema (empty where missing), with the schema's ids and names.
        /// </summary>
        private void Complete(Record record)
        {
            record.Fields ??= new();
            foreach (var definition in Schemas.GetValueOrDefault(record.BusObId)?.FieldDefinitions ?? new())
            {
                var field = record.Fields.Find(f => f.FieldId == definition.FieldId || f.Name == definition.Name);
                if (field == null)
                {
                    record.Fields.Add(field = new Field { Value = string.Empty });
                }

                field.FieldId = definition.FieldId;
                field.Name = definition.Name;
                field.DisplayName = definition.DisplayName;
            }
        }

        /// <summary>
        /// Turns a flat data item (Users.json, Customers.json: one property per field) into a record.
        /// </summary>
        private Record Flat(Dictionary<string, JsonElement> item)
        {
            var values = new Dictionary<string, JsonElement>(item, StringComparer.OrdinalIgnoreCase);
            var record = new Record
            {
                BusObId = Text(values.GetValueOrDefault("BusObId")),
                BusObRecId = Text(values.GetValueOrDefault("BusObRecId")),
                BusObPublicId = Text(values.GetValueOrDefault("BusObPublicId"))
            };
            record.Fields = (Schemas.GetValueOrDefault(record.BusObId)?.FieldDefinitions ?? new())
                .Select(d => new Field { FieldId = d.FieldId, Name = d.Name, DisplayName = d.DisplayName, Value = Text(values.GetValueOrDefault(d.Name)) })
                .ToList();
            return record;
        }

        private static string Text(JsonElement value) => value.ValueKind switch
        {
            JsonValueKind.String => value.GetString(),
            JsonValueKind.True => bool.TrueString,
            JsonValueKind.False => bool.FalseString,
            JsonValueKind.Number => value.GetRawText(),
            _ => string.Empty
        };
    }
}
