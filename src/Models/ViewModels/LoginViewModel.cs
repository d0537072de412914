/*
 * Backs the login screen for two modes: workforce when Settings.WorkForceSelected is 0, and
 * customer for any other value. Each mode keeps its own company code, user name, password and
 * remember flag in Settings. Every credential setter writes to the Settings slot of the mode
 * current at that moment, so SelectedItem must update Settings.WorkForceSelected before it reloads
 * those fields. The Login command builds a UserLogin or CustomerLogin from the current fields and,
 * on success, replaces the main page with that mode's shell; the constructor can fire it at once
 * for auto-login. Submit runs a customer password reset on a background task behind an activity
 * popup.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Input;
using FFImageLoading.Svg.Forms;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Interfaces;
using iService.SelfService.Helpers;
using iService.SelfService.Models.ViewModels;
using iService.SelfService.Views.Profile;
using iService.Views;
using iService.Views.Popup;
using iService.Enum;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Login = iService.Views.Login;

namespace iService.Models.ViewModels
{
    public class LoginViewModel : BusinessObjectBaseModel
    {
        private string _companyCode;

        private string _userName;

        private string _password;

        private bool _rememberPassword;

        /// <summary>
        /// Mode index: 0 is workforce and other values are customer; LoginSelector toggles it
        /// between 0 and 1.
        /// </summary>
        private int _selectedItem;

        /// <summary>
        /// Holds the login object built by the most recent run of the Login command.
        /// </summary>
        private ILogin _login;

        private string _heading;

        private string _selectionButtonText;

        private bool _selectorVisible;

        private bool _submitVisible;

        private bool _success;

        private bool _failed;

        /// <summary>
        /// Loads the heading, the button text and the stored credentials of the mode saved in
        /// Settings, then may log in straight away. Auto-login runs only when the caller passes
        /// true, Settings.AutoLogin is set, and company code, user name and password are all
        /// non-empty.
        /// </summary>
        public LoginViewModel(bool autoLogin)
        {
            SelectorVisible = true;

            // Assigned to the field rather than SelectedItem, so construction neither rewrites
            // Settings nor clears AutoLogin.
            _selectedItem = Settings.WorkForceSelected;

            SubmitVisible = true;

            Heading = Settings.WorkForceSelected == 0
                ? "Workforce Mobility"
                : "Customer Self Service";

            // This text offers workforce when the mode is 1 and customer otherwise; the
            // SelectedItem setter uses the same rule with "Switch to" wording.
            SelectionButtonText = Settings.WorkForceSelected == 1
                ? "Select Workforce Mobility "
                : "Select Customer Self Service";

            // The setters write back into the same Settings slots they read from, because the mode
            // is unchanged; CompanyCode also stores the value upper-cased.
            CompanyCode = Settings.WorkForceSelected == 0
                ? Settings.UserCompanyCode
                : Settings.CustomerCompanyCode;

            Username = Settings.WorkForceSelected == 0
                ? Settings.UserUserName
                : Settings.CustomerUserName;

            // RememberPassword is set before Password. When the remembered flag is false, its
            // setter empties the stored password first, so Password then loads an empty string.
            RememberPassword = Settings.WorkForceSelected == 0
                ? Settings.UserRememberPassword
                : Settings.CustomerRememberPassword;

            Password = Settings.WorkForceSelected == 0
                ? Settings.UserPassword
                : Settings.CustomerPassword;

            if (!autoLogin)
                return;

            if (!AutoLogin)
                return;

            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(CompanyCode))
                return;

            // Login returns a new Command on each read. Execute starts the async login without
            // awaiting it, so the constructor returns before the login finishes.
            if (Login.CanExecute(null))
                Login.Execute(null);
        }

        /// <summary>
        /// Settings.WorkForceSelected is written first because the credential setters choose their
        /// Settings slot from it. Each field is then reloaded from the new mode's slots, IsCustomer
        /// is re-raised, and the persisted auto-login flag is cleared.
        /// </summary>
        public int SelectedItem
        {
            get => _selectedItem;
            set
            {
                Settings.WorkForceSelected = _selectedItem = value;

                Heading = Settings.WorkForceSelected == 0
                    ? "Workforce Mobility"
                    : "Customer Self Service";

                SelectionButtonText = Settings.WorkForceSelected == 1
                    ? "Switch to Workforce Mobility "
                    : "Switch to Customer Self Service";

                CompanyCode = _selectedItem == 0
                    ? Settings.UserCompanyCode
                    : Settings.CustomerCompanyCode;

                Username = _selectedItem == 0
                    ? Settings.UserUserName
                    : Settings.CustomerUserName;

                // Password is loaded before RememberPassword here, so with the flag false the
                // loaded value stays in the field while the stored copy is emptied.
                Password = _selectedItem == 0
                    ? Settings.UserPassword
                    : Settings.CustomerPassword;

                RememberPassword = _selectedItem == 0
                    ? Settings.UserRememberPassword
                    : Settings.CustomerRememberPassword;

                OnPropertyChanged(nameof(IsCustomer));

                AutoLogin = false;
            }
        }

        /// <summary>
        /// Stored upper-cased in both the field and the current mode's Settings slot, so "abc" is
        /// kept as "ABC".
        /// </summary>
        public string CompanyCode
        {
            get => _companyCode;
            set
            {
                if (Settings.WorkForceSelected == 0)
                    Settings.UserCompanyCode = _companyCode = value.ToUpper();
                else
                    Settings.CustomerCompanyCode = _companyCode = value.ToUpper();

                OnPropertyChanged(nameof(CompanyCode));
            }
        }

        public SvgImageSource Logo
        {
            get
            {
                // "Auto" follows the platform's requested theme; any other value is parsed by name
                // as an OSAppTheme member, and Enum.Parse throws if no member matches.
                var theme = Settings.SelectUserAppThem == "Auto"
                    ? Application.Current.RequestedTheme
                    : (OSAppTheme) System.Enum.Parse(typeof(OSAppTheme), Settings.SelectUserAppThem);

                // Dark gets the white logo; Light and Unspecified fall through to the colour logo.
                return theme switch
                {
                    OSAppTheme.Dark => new Helpers.SvgImageResourceExtension
                            {Source = "Resources.Images.Intro.belvovik_logo_white.svg"}
                        .ProvideValue(),
                    _ => new Helpers.SvgImageResourceExtension
                            {Source = "Resources.Images.Intro.belvovik_logo_color.svg"}
                        .ProvideValue()
                };
            }
        }

        public SvgImageSource SvgImageSource { get; set; }

        /// <summary>
        /// Pushes the privacy policy page as a popup over the current page.
        /// </summary>
        public ICommand PrivacyPolicy =>
            new Command(async () => await PopupNavigation.Instance.PushAsync(new PrivacyPolicy()));

        /// <summary>
        /// Writes through to the user or customer slot chosen by the current mode, with no case
        /// change.
        /// </summary>
        public string Username
        {
            get => _userName;
            set
            {
                if (Settings.WorkForceSelected == 0)
                    Settings.UserUserName = _userName = value;
                else
                    Settings.CustomerUserName = _userName = value;

                OnPropertyChanged(nameof(Username));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (Settings.WorkForceSelected == 0)
                    Settings.UserPassword = _password = value;
                else
                    Settings.CustomerPassword = _password = value;

                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// Turning this off empties the current mode's stored password at once but leaves the
        /// in-memory Password, so a login right after still sends it.
        /// </summary>
        public bool RememberPassword
        {
            get => _rememberPassword;
            set
            {
                if (Settings.WorkForceSelected == 0)
                {
                    Settings.UserRememberPassword = _rememberPassword = value;
                    if (!value)
                        Settings.UserPassword = string.Empty;
                }
                else
                {
                    Settings.CustomerRememberPassword = _rememberPassword = value;
                    if (!value)
                        Settings.CustomerPassword = string.Empty;
                }

                OnPropertyChanged(nameof(RememberPassword));
            }
        }

        /// <summary>
        /// Recomputed from Settings on each read; SelectedItem raises its change notification.
        /// </summary>
        public bool IsCustomer => Settings.WorkForceSelected != 0;

        /// <summary>
        /// Backed only by Settings, so the value persists with the other settings and needs no
        /// field.
        /// </summary>
        public bool AutoLogin
        {
            get => Settings.AutoLogin;
            set
            {
                Settings.AutoLogin = value;
                OnPropertyChanged(nameof(AutoLogin));
            }
        }

        /// <summary>
        /// A new Command is built on each read. If CheckCredentials fails, nothing else runs and
        /// AutoLogin is left unchanged. On success, sign-up is marked done, the session type is set
        /// for the mode, and the whole main page is replaced with that mode's shell. On failure,
        /// AutoLogin is cleared, so the next construction with auto-login requested does not retry
        /// the same stored credentials.
        /// </summary>
        public ICommand Login =>
            new Command(async () =>
            {
                _login = Settings.WorkForceSelected == 0
                    ? (ILogin) new UserLogin(CompanyCode, Username, Password)
                    : new CustomerLogin(CompanyCode, Username, Password);

                if (!_login.CheckCredentials()) return;

                var success = await _login.StartLoginAsync();

                if (success)
                {
                    Settings.SignUpCompleted = true;

                    StaticData.Instance.IsLoggedIn = true;

                    StaticData.Instance.Type = Settings.WorkForceSelected == 0 ? UserType.User : UserType.Customer;

                    Application.Current.MainPage = Settings.WorkForceSelected == 0
                        ? new AppShell(new ShellViewModel(), new MainScreenViewModel())
                        : new AppShell(new CustomerShellViewModel(), new CustomerMainScreenViewModel());
                }
                else 
                    AutoLogin = false;
            });

        public string Heading
        {
            get => _heading;
            set
            {
                _heading = value;
                OnPropertyChanged(nameof(Heading));
            }
        }

        public string SelectionButtonText
        {
            get => _selectionButtonText;
            set
            {
                _selectionButtonText = value;
                OnPropertyChanged(nameof(SelectionButtonText));
            }
        }

        /// <summary>
        /// Maps 0 to 1 and any other value to 0, going through the SelectedItem setter so every
        /// mode-dependent field reloads.
        /// </summary>
        public ICommand LoginSelector =>
            new Command(() => { SelectedItem = SelectedItem == 0 ? 1 : 0; });

        public bool SelectorVisible
        {
            get => _selectorVisible;
            set
            {
                _selectorVisible = value;
                OnPropertyChanged(nameof(SelectorVisible));
            }
        }

        /// <summary>
        /// Replaces the main page with the reset page and hands it this instance.
        /// </summary>
        public ICommand PasswordReset =>
            new Command(() => Application.Current.MainPage = new PasswordReset(this));

        public ICommand Close =>
            new Command(() => Application.Current.MainPage = new Login(false));

        public bool Failed
        {
            get => _failed;
            set
            {
                _failed = value;
                OnPropertyChanged(nameof(Failed));
            }
        }

        public bool Success
        {
            get => _success;
            set
            {
                _success = value;
                OnPropertyChanged(nameof(Success));
            }
        }

        public bool SubmitVisible
        {
            get => _submitVisible;
            set
            {
                _submitVisible = value;
                OnPropertyChanged(nameof(SubmitVisible));
            }
        }

        /// <summary>
        /// Resets a customer's mobile password. It finds the CustomerInternal record whose Email
        /// field equals Username, sets MobilePasswordReset to "True", stores a newly generated
        /// MobilePassword and saves the record. Failed is set when no record matches or the match
        /// can't be read. Success is set only after the save returns a result, and other early
        /// returns set neither flag.
        /// </summary>
        public ICommand Submit =>
            new Command(async () =>
            {
                // The reset is for customers, so the customer company code is looked up.
                StaticData.Instance.Type = UserType.Customer;
                // A null configuration ends the reset with an error message before any popup is
                // pushed.
                var connectionConfiguration = new Connections().GetConnectionConfiguration();
                if (connectionConfiguration == null)
                {
                    Display.DisplayMessage(Resources.AppResources.Attention,
                        Resources.AppResources.Unknownorincorrectcompanycode, Resources.AppResources.OK);
                    return;
                }

                // Created before the try block so the finally block can remove it.
                ActivityPopup page = new ActivityPopup();
                try
                {
                    await PopupNavigation.Instance.PushAsync(page);

                    ActivityPopupViewModel.Instance.Message = Resources.AppResources.UpdateProfile + "...";

                    using (var tokenSource = new System.Threading.CancellationTokenSource())
                    {

                        // The service calls below return their results directly, so they run on a
                        // thread-pool task. As a result, Failed and Success are assigned from that
                        // background thread.
                        var task = System.Threading.Tasks.Task.Run(() =>
                        {
                            // Points the shared service singleton at this connection's anonymous
                            // client, with no user name or password, so the lookups run without a
                            // signed-in user.
                            LanneviaServiceApi.Instance.ServiceApi =
                                new Connector.Api.ServiceApi(connectionConfiguration.ConnectionString +
                                                             connectionConfiguration.LanneviaAPI);
                            LanneviaServiceApi.Instance.ClientId = connectionConfiguration.AnonymousClientID;
                            LanneviaServiceApi.Instance.EndPoint =
                                connectionConfiguration.ConnectionString + connectionConfiguration.LanneviaAPI;
                            LanneviaServiceApi.Instance.UserName = null;
                            LanneviaServiceApi.Instance.Password = null;
                            LanneviaServiceApi.Instance.AuthMode = AuthModes.Internal;
                            StaticData.Instance.ActiveServiceInfo = LanneviaServiceApi.Instance?.ServiceGetServiceInfoV1(false);

                            // A failed token check ends the task quietly, with neither Failed nor
                            // Success set.
                            if (LanneviaServiceApi.Instance?.CheckTokenResponse(true) == ServiceTokenStatus.Failed)
                                return;

                            //Get Customer Summary
                            var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("CustomerInternal", true);
                            if (summary == null)
                                return;

                            //Get Customer Schema
                            var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, false, true);
                            if (schema == null)
                                return;

                            var searchResultsRequest = new SearchResultsRequest
                            {
                                BusObId = summary.BusObId,
                                IncludeAllFields = false,
                                Filters = new System.Collections.Generic.List<FilterInfo>()
                                {
                                    new FilterInfo
                                    {
                                        // Compares the entered user name with the Email field.
                                        // SingleOrDefault gives a null FieldId when the schema has
                                        // no Email field and throws if it has more than one.
                                        Value = Username,
                                        Operator = "eq",
                                        FieldId = schema.FieldDefinitions
                                            .SingleOrDefault(x => x.Name == "Email")?.FieldId
                                    }
                                }
                            };

                            var search =
                                LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, false);

                            // No matching customer record marks the reset as failed.
                            if (search == null || search.BusinessObjects.Any() == false)
                            {
                                Failed = true;
                                return;
                            }


                            // Only the first match is read when several records share the same
                            // email.
                            var readResponse =
                                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(
                                    search.BusinessObjects[0].BusObId, search.BusinessObjects[0].BusObRecId, true);

                            if (readResponse == null)
                            {
                                Failed = true;
                                return;
                            }

                            readResponse.SetFieldInformation("True", $"MobilePasswordReset", false);

                            // The generated value is 8 characters long; SetFieldInformation takes
                            // the value first and the field name second.
                            readResponse.SetFieldInformation(new PasswordGenerator(8).NewPassword(),
                                $"MobilePassword", false);

                            // Does not have a cache key, must save
                            var saveRequest = new SaveRequest
                            {
                                BusObId = readResponse.BusObId,
                                BusObRecId = readResponse.BusObRecId,
                                Fields = readResponse.Fields,
                                CacheKey = string.Empty,
                                CacheScope = null,
                                Persist = true
                            };

                            var results =
                                LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(saveRequest, true);

                            // A null save result ends the task without setting either flag.
                            if (results == null)
                                return;

                            Success = true;
                        }, tokenSource.Token);

                        if (await System.Threading.Tasks.Task.WhenAny(task).ConfigureAwait(false) != task)
                        {
                            tokenSource.Cancel();
                            task.Wait(tokenSource.Token);
                        }

                        // Awaiting the task rethrows any exception from the service calls, which
                        // the catch below shows as a login error.
                        await task.ConfigureAwait(false);
                    }
                }
                catch (Exception exc)
                {
                    Display.DisplayMessage(Resources.AppResources.LoginError, exc.Message,
                        Resources.AppResources.OK);
                }
                finally
                {
                    // Runs in finally, so the submit control is hidden and the activity popup is
                    // removed whether the reset succeeded, failed or threw.
                    SubmitVisible = false;
                    await  PopupNavigation.Instance.RemovePageAsync(page);
                }
            });
    }
}
