namespace iService.Models
{
    /// <summary>
    /// Authentication Configuration
    /// Contains all neccessary configuration parameters.
    /// </summary>
    public class ConnectionConfiguration
    {
        /// <summary>
        /// Authentication configuration with Anonymous Clientid
        /// </summary>
        public string AnonymousClientID { get; set; }
        /// <summary>
        /// Authentication Configuration with registered client id of a licensed Lannevia user
        /// </summary>
        public string ClientID { get; set; }
        /// <summary>
        /// Lannevia Server Host URL used for configuration
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Lannevia App url
        /// </summary>
        public string LanneviaAPI { get; set; }
        /// <summary>
        /// Lannevia portal url
        /// </summary>
        public string LanneviaPortal { get; set; }
    }
}
