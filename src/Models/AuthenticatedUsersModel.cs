using iService.Connector.Model;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models
{
    /// <summary>
    /// Row of the "Users" database for each user who has signed in on this device: the name of
    /// the user's own database, its key, and what an offline login needs.
    /// </summary>
    public class AuthenticatedUsersModel
    {
        [PrimaryKey]
        public string UserRecId { get; set; }
        public string UserName { get; set; }
        public string Company { get; set; }
        public string Password { get; set; }
        public string DbKey { get; set; }
        public string DatabaseName { get; set; }
        public bool DatabaseInitialized { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }

        /// <summary>
        /// The service info kept as JSON text, so that an offline login can restore it.
        /// </summary>
        public string ServiceInfoJson { get; set; }

        [Ignore]
        public ServiceInfoResponse ServiceInfo
        {
            get => ServiceInfoJson == null ? null : JsonConvert.DeserializeObject<ServiceInfoResponse>(ServiceInfoJson);
            set => ServiceInfoJson = value == null ? null : JsonConvert.SerializeObject(value);
        }
    }
}
