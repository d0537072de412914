using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SQLite;

namespace iService.Connector.Model
{
    /// <summary>
    /// A staff user with the fields of the UserInfo record. Avatar, Teams, CompanyCode, UserName
    /// and Password are filled in by the app at login; the user is kept in SQLite, keyed by
    /// RecordId, with the lists as JSON text.
    /// </summary>
    public class UserV2
    {
        [PrimaryKey]
        public string RecordId { get; set; }

        [Ignore]
        public List<FieldTemplateItem> Fields { get; set; }

        public byte[] Avatar { get; set; }

        [Ignore]
        public List<Team> Teams { get; set; }

        public string CompanyCode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// The SQLite column behind Fields. Declared after Fields, so a clone made property by
        /// property gets its own copy of the fields.
        /// </summary>
        [JsonIgnore]
        public string FieldsJson
        {
            get => JsonConvert.SerializeObject(Fields);
            set => Fields = value == null ? null : JsonConvert.DeserializeObject<List<FieldTemplateItem>>(value);
        }

        /// <summary>
        /// The SQLite column behind Teams.
        /// </summary>
        [JsonIgnore]
        public string TeamsJson
        {
            get => JsonConvert.SerializeObject(Teams);
            set => Teams = value == null ? null : JsonConvert.DeserializeObject<List<Team>>(value);
        }

        public string ReadFieldInformation([CallerMemberName] string fieldname = null)
        {
            return FieldTemplateItem.Read(Fields, fieldname);
        }

        public void SetFieldInformation(string ReadResponse, [CallerMemberName] string fieldname = null, bool forceUpdate = false)
        {
            FieldTemplateItem.Set(Fields, ReadResponse, fieldname, forceUpdate);
        }
    }
}
