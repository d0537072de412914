using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using iService.Views.Popup;
using iService.Helpers;
using iService.Views;
using iService.Helpers.LanneviaConnector;
using iService.Connector.Api;
using iService.Connector.Model;
using iService.Enum;
using Login = iService.Views.Login;

namespace iService.Models.ViewModels
{
    /// <summary>
    /// View Model class SignupViewModel 
    /// </summary>

    public class SignupViewModel : ViewModelBase
    {
        // Variables for the pop-up field
        private string _id;
        private string _country;
        private ImageSource _countryFlag;
        private bool _countryFlagVisible;

        //Signup user for Demo Team
        private const string UserName = "MobileAppAdmin";
        private const string Password = "<PASSWORD>";
        private const string TeamName = "DEMO TEAM";
        private const string SecurityGroupName = "DEMO";
        private static readonly string Endpoint = System.Environment.GetEnvironmentVariable("ISERVICE_SIGNUP_ENDPOINT") ?? "https://api.example/LanneviaApi";
        private const string ClientId = "<CLIENT_ID>";
        private const string Reseller = "talmeDor";

        /// <summary>
        /// Name property
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Email Property
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Phone Number property
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// The Company Name
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// Boolean for Email validity
        /// </summary>
        public bool IsValidEmail { get; set; }

        /// <summary>
        /// Boolean for Phone Number validity
        /// </summary>
        public bool IsValidPhoneNumber { get; set; }

        /// <summary>
        /// Country of the Company
        /// </summary>
        public string Country
        {
            get => _country;
            set
            {
                _country = value;
                OnPropertyChanged(nameof(Country));
            }
        }

        /// <summary>
        /// Country Flag imagesource
        /// </summary>
        public ImageSource CountryFlag
        {
            get => _countryFlag;
            set
            {
                _countryFlag = value;
                OnPropertyChanged(nameof(CountryFlag));
            }
        }

        /// <summary>
        /// Flag for displaying the country flag symbol while searching, will be true when there are flag symbol information available for country
        /// </summary>
        public bool CountryFlagVisible
        {
            get => _countryFlagVisible;
            set
            {
                _countryFlagVisible = value;
                OnPropertyChanged(nameof(CountryFlagVisible));
            }
        }

        /// <summary>
        /// The Boolean stating whether the person is already an talmeDor Lannevia user
        /// </summary>
        public bool LanneviaUser { get; set; }

        /// <summary>
        /// The Privacy Policy
        /// </summary>
        public bool PrivacyPolicyAgree { get; set; }

        /// <summary>
        /// user wants to receive the discount offers and newsletter
        /// </summary>
        public bool Offers { get; set; }

        /// <summary>
        /// The Command to create a new lannevia user account as a signup.
        /// </summary>
        public ICommand Submit => new Command(async () => await CreateLanneviaAccountAsync());

        /// <summary>
        /// The Return to the login screen obviously command
        /// </summary>
        public ICommand Close => new Command(() => Application.Current.MainPage = new Intro());

        /// <summary>
        /// Command to popup the Privacy Policy Screen
        /// </summary>
        public ICommand PrivacyPolicy => new Command(async () => await PopupNavigation.Instance.PushAsync(new PrivacyPolicy()));

        /// <summary>
        /// Command to Popup the ListView for searching country
        /// </summary>
        public ICommand OpenPopup => new Command(async () => await OpenCountrySelector());

        /// <summary>
        /// Method to call the Popup Page with a ListView Page as Content
        /// </summary>
        /// <returns></returns>
        private async Task OpenCountrySelector()
        {
            // Generate ID for subscriber
            _id = Guid.NewGuid().ToString();

            // Subscribe for a parent window (subscriber) which from here will be notified to perform configured async method.
            MessagingCenter.Subscribe<object>(this, _id, messageSender =>
            {
                // Return data to caller
                Country = ((CountryListItem)messageSender).CountryName;
                if (((CountryListItem)messageSender).Flag != null)
                {
                    CountryFlag = ((CountryListItem)messageSender).Flag;
                    CountryFlagVisible = true;
                }
                else
                {
                    CountryFlagVisible = false;
                }
                // Unsubscribe from for popup.
                MessagingCenter.Unsubscribe<object>(this, _id);
            });

            //Display UI
            await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Country", new ListViewPage(new ViewCells.CountryViewCell(), new Countries().CountryList, _id, "CountryName")));
        }

        /// <summary>
        /// The function which handles Create account by creating a user object, and moving it to the Lannevia.
        /// </summary>
        private async Task CreateLanneviaAccountAsync()
        {
            //talmeDor: internet check conditions
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Display.DisplayMessage("Internet error", "No internet connection found", "OK");
                return;
            }

            //talmeDor: Check Data Validation Rules
            if (!CheckBasicValues()) return;

            // To check whether account is created
            bool creationResult = false;

            // Call the Activity popup Progress
            var popup = new ActivityPopup();

            try
            {
                await PopupNavigation.Instance.PushAsync(popup);

                // Cancel token to close the connection
                using (CancellationTokenSource tokenSource = new CancellationTokenSource())
                {
                    Task<bool> task = Task.Run(() =>
                    {

                        //Connection to server
                        if (!OpenConnection()) return false;

                        //Creation of account and return creation status
                        creationResult = CreateUser();

                        //Send to Zoho CRM
                        new ZohoCrm().OnCreateZohoCrmContact(this);

                        // Show error if status false but no error from server.
                        if (!creationResult)
                        {
                            Display.DisplayMessage("Unexpected error",
                                "Unable to create a new user account. Please contact your Lannevia Administrator",
                                "OK");
                        }
                        return creationResult;
                    }, tokenSource.Token);

                    // await task or cancellation
                    if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                    {
                        // Cancel task
                        tokenSource.Cancel();

                        // Generate an OperationCanceledException to cancel the thread
                        task.Wait(tokenSource.Token);
                    }
                }
            }
            catch (Exception ex)
            {
                // Showed error message
                Display.DisplayMessage("Error", "There has been error creating a new user.\nError:\n" + ex.Message,
                    "OK");
            }
            finally
            {
                //Close Lannevia Connection
                CloseConnection();

                //Close Popup
                await PopupNavigation.Instance.RemovePageAsync(popup);
                
                // To show successful user account is created
                if (creationResult)
                {
                    await PopupNavigation.Instance.PushAsync(new SignupComplete(this));
                }
            }
        }

        /// <summary>
        /// The function which check whether the data filled in Signup is valid.
        /// </summary>
        private bool CheckBasicValues()
        {
            if (!IsValidEmail)
            {
                Display.DisplayMessage("Email Address missing", "Please provide valid E-mail address for your login detail", "OK");
                return false;
            }

            if (!IsValidPhoneNumber)
            {
                Display.DisplayMessage("Contact number missing", "Please provide valid contact number for your login detail", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(Name))
            {
                Display.DisplayMessage("Name missing", "Please provide valid name for your login detail", "OK");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Method to create Lannevia User (UserInfo)
        /// </summary>
        /// <returns></returns>
        private bool CreateUser()
        {
            ActivityPopupViewModel.Instance.Progress = "Creating user save request";

            // Get userinfo business object from System.
            var busObSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("UserInfo", true);
            if (busObSummary == null) return false;

            //build the Business Object Template request.
            var templateRequest = LanneviaBusinessObjectApi.CreateTemplateRequest(busObSummary.BusObId, true, true);

            //Actual call to the REST API to the Business Object Template.
            var templateResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectTemplateV1(templateRequest, true);
            if (templateResponse == null) return false;

            //get SecurityGroup ID
            string securityGroupId = SecurityGroupId();
            if (string.IsNullOrEmpty(securityGroupId)) return false;

            //get the team Id: TEAM_ID
            string teamId = TeamId();
            if (string.IsNullOrEmpty(teamId)) return false;

            //creation of REST API request
            var saveRequest = CreateUserSaveV2Request(busObSummary.BusObId, templateResponse, securityGroupId);
            if (saveRequest == null) return false;

            //Create the actual Save request to the API. Now this Method will call the server.
            //it the server successfull to create the member, it sends the number of iss number in the return object
            //and then it will return the user id (userr guid).
            ActivityPopupViewModel.Instance.Progress = "Uploading user";

            // send request to save new user
            var saveResponse = LanneviaUsersApi.Instance.UsersSaveUserV2(saveRequest, true);
            if (saveResponse == null) return false;

            var saveTeamRequest = LanneviaTeamsApi.CreateAddUserToTeamRequest(saveResponse.BusObRecId, teamId, false, true);
            return LanneviaTeamsApi.Instance.TeamsSaveTeamMemberV1Async(saveTeamRequest, true) != null;
        }

        /// <summary>
        /// Finds Security group id
        /// </summary>
        /// <returns></returns>
        private static string SecurityGroupId()
        {
            ActivityPopupViewModel.Instance.Progress = "Get security group";
            return LanneviaSecurityApi.Instance.SecurityGetSecurityGroupsV2().SecurityGroups.SingleOrDefault(x => x.GroupName == SecurityGroupName)?.GroupId;
        }

        /// <summary>
        /// Finds user team id
        /// </summary>
        /// <returns></returns>
        private static string TeamId()
        {
            ActivityPopupViewModel.Instance.Progress = "Get user team";
            return LanneviaTeamsApi.Instance.TeamsGetTeamsV2().Teams.SingleOrDefault(x => x.TeamName == TeamName)?.TeamId;
        }

        /// <summary>
        /// Connects to Lannevia and generate a server authentication token
        /// </summary>
        private bool OpenConnection()
        {
            // The if the connection fail, it will throw an error.
            // We need to catch this and inform the user.
            ActivityPopupViewModel.Instance.Message = "Creating new user profile...";
            ActivityPopupViewModel.Instance.Progress = "Opening connection";

            //Getting the Connection
            LanneviaServiceApi.Instance.ServiceApi = new ServiceApi(Endpoint);

            //Authentication mode setup
            LanneviaServiceApi.Instance.AuthMode = AuthModes.Internal;
            LanneviaServiceApi.Instance.ClientId = ClientId;
            LanneviaServiceApi.Instance.UserName = UserName;
            LanneviaServiceApi.Instance.Password = Password;
            LanneviaServiceApi.Instance.EndPoint = Endpoint;

            //Get Service info
            StaticData.Instance.ActiveServiceInfo = LanneviaServiceApi.Instance.ServiceGetServiceInfoV1();

            //get authentication token (parameter pass as independent test)
            StaticData.Instance.ActiveToken = LanneviaServiceApi.Instance.GetServiceToken();

            //talmeDor: Token creates authentication to open connection.
            return StaticData.Instance.ActiveToken != null;
        }

        /// <summary>
        /// Closes Connection with the lannevia.
        /// </summary>
        private static void CloseConnection()
        {            
            ActivityPopupViewModel.Instance.Progress = "Closing connection";

            //Inform the webapi to log out.
            LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);

            //Clean up for security.
            LanneviaBusinessObjectApi.Instance = null;
            LanneviaUsersApi.Instance = null;
            LanneviaTeamsApi.Instance = null;
            LanneviaServiceApi.Instance = null;
            StaticData.Instance = null;
        }

        /// <summary>
        /// Create request to Create a model to Save a signup of new user to Lannevia server.
        /// </summary>
        /// <param name="summaryId">Business object summary id of UserInfo</param>
        /// <param name="templateResponse">Business object template response that is received back from Lannevia Server.</param>
        /// <param name="securityGroupId">Security group ID </param>
        /// <returns></returns>
        private UserSaveV2Request CreateUserSaveV2Request(string summaryId, TemplateResponse templateResponse, string securityGroupId)
        {
            try
            {
                //Define new user request to Lannevia server, take note the Object model: UserSaveV2Request(). This is the important part of sign up.
                UserSaveV2Request userSaveRequest = new UserSaveV2Request
                {
                    BusObId = summaryId,
                    DisplayName = Name,
                    LoginId = Email,
                    Password = new PasswordGenerator().NewPassword(),
                    SecurityGroupId = securityGroupId,
                    UserInfoFields = templateResponse.Fields,
                    AccountLocked = false,
                    AllCultures = false,
                    BusObRecId = string.Empty,
                    BusObPublicId = string.Empty,
                    PasswordNeverExpires = false,
                    UserMustChangePasswordAtNextLogin = false,
                    NextPasswordResetDate = null,
                    UserCannotChangePassword = false,
                    LdapRequired = null,
                };

                //Pass Email address
                userSaveRequest.SetFieldInformation(Email, "Email");

                //Pass Phone Number
                userSaveRequest.SetFieldInformation(Phone, "Phone");

                //Pass Country
                userSaveRequest.SetFieldInformation(Country, "Country");

                //Pass Company Name
                userSaveRequest.SetFieldInformation(Company, "Company");

                //Pass Full Name
                userSaveRequest.SetFieldInformation(Name, "FullName");

                //Generate and send new temporary password
                userSaveRequest.SetFieldInformation(userSaveRequest.Password, "TempPassword");

                //Process FirstName and Lastname from fullName and pass it
                userSaveRequest.SetFieldInformation(NameSplitter.ParseName(Name).FirstName, "FirstName");
                userSaveRequest.SetFieldInformation(NameSplitter.ParseName(Name).LastName, "LastName");

                //Pass Bool true for MobileUser
                userSaveRequest.SetFieldInformation(bool.TrueString, "MobileUser");

                //Pass Reseller
                userSaveRequest.SetFieldInformation(Reseller, nameof(Reseller));

                //Ticks the IsNewSignup flag for server to send and generate a Lannevia Case.
                userSaveRequest.SetFieldInformation(bool.TrueString, "IsNewSignup");

                //Clean the request for blank or default 0 datetime objects. 
                userSaveRequest.UserInfoFields = userSaveRequest.UserInfoFields.Where(field => field.Dirty != false).ToList();

                return userSaveRequest;
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("SaveRequest error", ex.Message, "OK");
                return null;
            }
        }

        /// <summary>
        /// Methods to close Signup Completed popup and return to login
        /// </summary>
        public ICommand Completed => new Command(async () =>
        {
            //talmeDor: Return to login page
            Application.Current.MainPage = new Login(false);
            
            //Close PopUp
            await PopupNavigation.Instance.PopAsync();
        });
    }
}
