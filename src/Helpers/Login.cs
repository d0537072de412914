using System.Threading.Tasks;
using iService.Interfaces;
using iService.Models;
using iService.Resources;
using static iService.Helpers.Display;

namespace iService.Helpers
{
    /// <summary>
    /// Parent class to be used by the relevant login types
    /// </summary>
    public abstract class Login : ILogin
    {
        /// <summary>
        /// Connection Configuration property
        /// </summary>
        internal ConnectionConfiguration ConnectionConfiguration { get; set; }
        
        /// <summary>
        /// Company Code details
        /// </summary>
        internal string CompanyCode;
        
        /// <summary>
        /// User Name details
        /// </summary>
        internal string Username;
        
        /// <summary>
        /// Password details
        /// </summary>
        internal string Password;
        
        /// <summary>
        /// Start user login to display Login screen
        /// </summary>
        /// <returns>Boolean task</returns>
        public virtual Task<bool> StartLoginAsync()
        {
            return default;
        }

        /// <summary>
        /// Reset the LanneviaPartnerAPI connector
        /// </summary>
        private static void ResetConnector()
        {
            //Clear all instances of the LanneviaPartnerAPI
            StaticData.Instance = null;
            // Every connector instance is cleared together, so none of them keeps the previous
            // user's endpoint or credentials.
            iService.Helpers.LanneviaConnector.LanneviaServiceApi.Instance = null;
            iService.Helpers.LanneviaConnector.LanneviaBusinessObjectApi.Instance = null;
            iService.Helpers.LanneviaConnector.LanneviaSearchesApi.Instance = null;
            iService.Helpers.LanneviaConnector.LanneviaOneStepActionsApi.Instance = null;
            iService.Helpers.LanneviaConnector.LanneviaSecurityApi.Instance = null;
            iService.Helpers.LanneviaConnector.LanneviaTeamsApi.Instance = null;
            iService.Helpers.LanneviaConnector.LanneviaUsersApi.Instance = null;
            iService.Helpers.LanneviaConnector.LanneviaCoreApi.Instance = null;
            //Close the previous user's database, so this user's own is opened
            Sqlite.SqlDbBase.Instance = null;
        }
        
        /// <summary>
        /// Check to see if the user enter the correct username, password and company code
        /// </summary>
        /// <returns>Boolean indicating to user has provided the correct details or incorrect details</returns>
        public bool CheckCredentials()
        {
            //Get the configuration details from selected the company code entered by the user
            ConnectionConfiguration = new Connections().GetConnectionConfiguration();
            
            //Check to see if we have a valid companycode
            if (ConnectionConfiguration == null)
            {
                // The configuration comes from the stored settings, not from the CompanyCode
                // field, and an unrecognised code gives null. This check therefore runs before the
                // field checks.
                DisplayMessage(AppResources.UnknownCompanyCode, AppResources.ProvidedCompanyincorrect, AppResources.OK);
                return false;
            }
            
            //Check to see if the cleint has entered a company code
            if (string.IsNullOrWhiteSpace(CompanyCode))
            {
                // Whitespace-only input counts as missing here and in the checks below.
                DisplayMessage(AppResources.LoginDetailsMissing, AppResources.CompanyCodeMissing, AppResources.OK);
                return false;
            }
            
            //Check to see if the user has entered a user name
            if (string.IsNullOrWhiteSpace(Username))
            {
                DisplayMessage(AppResources.LoginDetailsMissing, AppResources.UserNameMissing, AppResources.OK);
                return false;
            }
            
            //Check to see if the user has entered a password
            if (string.IsNullOrWhiteSpace(Password))
            {
                DisplayMessage(AppResources.LoginDetailsMissing, AppResources.Password, AppResources.OK);
                return false;
            }

            //Resset the connector
            ResetConnector();
            //Set the connection information
            SetApi();
            
            // True only after the reset and SetApi have both run.
            return true;
        }
        
        /// <summary>
        /// Setup the LanneviaConnector has the users login details
        /// </summary>
        public void SetApi()
        {
            iService.Helpers.LanneviaConnector.LanneviaServiceApi.Instance.ServiceApi = new iService.Connector.Api.ServiceApi(ConnectionConfiguration.ConnectionString + ConnectionConfiguration.LanneviaAPI);
            // Uses ClientID, not AnonymousClientID.
            iService.Helpers.LanneviaConnector.LanneviaServiceApi.Instance.ClientId = ConnectionConfiguration.ClientID;
            iService.Helpers.LanneviaConnector.LanneviaServiceApi.Instance.EndPoint = ConnectionConfiguration.ConnectionString + ConnectionConfiguration.LanneviaAPI;
            iService.Helpers.LanneviaConnector.LanneviaServiceApi.Instance.UserName = Username;
            iService.Helpers.LanneviaConnector.LanneviaServiceApi.Instance.Password = Password;
        }
    }
}
