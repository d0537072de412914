using iService.Models;
using iService.Enum;

namespace iService.Helpers
{
    /// <summary>
    /// Class relating to the connections to the lannevia server
    /// </summary>
    public class Connections
    { 
        /// <summary>
        /// Get the connection configuration either customer or user
        /// </summary>
        public ConnectionConfiguration GetConnectionConfiguration()
        {
            //Get the company code from the settings users or customer
            string companyCode = StaticData.Instance.Type == UserType.Customer ? Settings.CustomerCompanyCode : Settings.UserCompanyCode;

            //Return the correct ConnectionConfiguration for the companycode provided
            ConnectionConfiguration connectionConfiguration = companyCode == "LIVEXP" ? new ConnectionConfiguration()
            {
            } : companyCode == "DEMOXP" ? new ConnectionConfiguration()
            {
                AnonymousClientID = "<anonymous-client-id>",
                ClientID = "<client-id>",
                ConnectionString = "https://demo-server.example",
                LanneviaAPI = "/LanneviaAPI",
                LanneviaPortal = "/LanneviaPortal"
            } : companyCode.StartsWith("DEVELOPMENT") ? new ConnectionConfiguration()
            {
                AnonymousClientID = "<anonymous-client-id>",
                ClientID = "<client-id>",
                ConnectionString = "http://" + companyCode.Replace("DEVELOPMENT", string.Empty).Trim(),
                LanneviaAPI = "/LanneviaAPI",
                LanneviaPortal = "/LanneviaPortal"
            } : null;
            
            //Return connection results
            return connectionConfiguration;
        }
    }
}
