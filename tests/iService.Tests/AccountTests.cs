using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewCells;
using iService.Models.ViewModels;
using iService.SelfService.Views.Profile;
using iService.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using Login = iService.Views.Login;

namespace iService.Tests
{
    /// <summary>
    /// Start-up and account jobs: intro, sign-up, login (technician and customer, online and
    /// offline), auto-login, password reset, privacy policy, logout, system reset, About and dark
    /// mode.
    /// </summary>
    public class AccountTests
    {
        private const string Password = "Demo#2025";

        [Fact]
        public void IntroLeadsToSignupAndLogin()
        {
            var app = AppHost.Start();
            Assert.IsType<Intro>(AppHost.Run(() => app.MainPage));
            AppHost.Tap("Signup");
            Assert.IsType<Signup>(AppHost.Run(() => app.MainPage));
            AppHost.Run(() => ((SignupViewModel)app.MainPage.BindingContext).Close.Execute(null));
            Assert.IsType<Intro>(AppHost.Run(() => app.MainPage));
            AppHost.Tap("Login");
            Assert.IsType<Login>(AppHost.Run(() => app.MainPage));
        }

        [Fact]
        public void SignupCreatesDemoAccount()
        {
            var app = AppHost.Start();
            AppHost.Tap("Signup");
            var email = "robin." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@prospect.example";
            AppHost.Run(() =>
            {
                Type("Full name", "Robin Hale");
                Type("Email address", "robin.hale@");
                Type("Phone number", "+1 555 0199");
                Type("Company", "Hale Repairs");
                ((SignupViewModel)app.MainPage.BindingContext).OpenPopup.Execute(null);
            });
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Any());
            AppHost.Run(() => Find<ListView>(PopupNavigation.Instance.PopupStack.Last()).Single().NotifyRowTapped(2, null));
            AppHost.WaitFor(() => ((SignupViewModel)app.MainPage.BindingContext).Country == "Antigua and Barbuda");

            AppHost.Run(() => ((SignupViewModel)app.MainPage.BindingContext).Submit.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Email Address missing"));
            AppHost.Tap("OK");
            AppHost.Run(() =>
            {
                Type("Email address", email);
                ((SignupViewModel)app.MainPage.BindingContext).Submit.Execute(null);
            });
            AppHost.WaitFor(() => AppHost.Screen().Contains("Signup Completed!"), 60);
            AppHost.Tap("Return to login page");
            AppHost.WaitFor(() => app.MainPage is Login && !PopupNavigation.Instance.PopupStack.Any());

            AppHost.LoginTechnician();
            AppHost.Run(() =>
            {
                var user = LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3(email);
                Assert.Equal(new[] { email, "Robin", "Hale", "Hale Repairs", "Antigua and Barbuda", "True", "True" },
                    new[] { "Email", "FirstName", "LastName", "Company", "Country", "MobileUser", "IsNewSignup" }.Select(user.ReadFieldInformation));
                Assert.Equal(8, user.ReadFieldInformation("TempPassword").Length);
                Assert.Contains(LanneviaTeamsApi.Instance.TeamsGetUsersTeamsV2(user.RecordId).Teams, t => t.TeamName == "DEMO TEAM");
            });
            using var http = new HttpClient();
            foreach (var module in new[] { "Contacts", "Leads" })
                Assert.Contains(email, http.GetStringAsync("http://" + AppHost.Server + "/crm/v2/" + module).Result);
        }

        [Fact]
        public void LoginScreenSwitchesBetweenTechnicianAndCustomer()
        {
            var app = AppHost.Start(SignedUp());
            var login = AppHost.Run(() => (LoginViewModel)app.MainPage.BindingContext);
            AppHost.Run(() =>
            {
                login.Username = "amorgan";
                login.AutoLogin = true;
            });
            AppHost.Tap("Select Customer Self Service");
            AppHost.Run(() =>
            {
                Assert.Equal(("Customer Self Service", true, "", false), (login.Heading, login.IsCustomer, login.Username, login.AutoLogin));
                login.Username = "pat.lee@customer.example";
            });
            AppHost.Tap("Switch to Workforce Mobility ");
            AppHost.Run(() => Assert.Equal(("Workforce Mobility", false, "amorgan"), (login.Heading, login.IsCustomer, login.Username)));
            AppHost.Tap("Switch to Customer Self Service");
            AppHost.Run(() => Assert.Equal("pat.lee@customer.example", login.Username));
        }

        [Fact]
        public void TechnicianLogsInOnlineThenOffline()
        {
            var app = AppHost.Start(SignedUp());
            AppHost.Run(() => new PushNotificationUpdate().SendRegistrationToServer(Guid.NewGuid().ToString(), "token", "fcm"));
            AppHost.WaitFor(() => Settings.MobileDeviceRegistrationId != "");
            LogIn(app, "srivera", Password);
            AppHost.WaitFor(() => app.MainPage is AppShell);
            AppHost.Run(() =>
            {
                var user = LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3("srivera");
                Assert.Equal(new[] { Settings.MobileDeviceRegistrationId, Settings.DeviceId },
                    new[] { "MobileDeviceRegistrationID", "MobileDeviceID" }.Select(user.ReadFieldInformation));
                Assert.Equal("srivera", Helpers.Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<UserV2>().Single().UserName);
                // The device keeps no password in plain text.
                Assert.DoesNotContain(Password, new[] { Helpers.Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<UserV2>().Single().Password,
                    new Helpers.Sqlite.SqlPreSetup().GetAuthenticatedUserByUserName("srivera", AppHost.CompanyCode).Password });
                Assert.Equal(user.RecordId, Helpers.Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().Single().BusObRecId);
                Assert.Equal(new[] { "2nd Level Support", "Facilities Dispatch" }, StaticData.Instance.ActiveUser.Teams.Select(t => t.TeamName).OrderBy(n => n));
            });
            FinishInstallation();
            Menu(app, "Logout");
            AppHost.Tap("OK");
            AppHost.WaitFor(() => app.MainPage is Login);

            File.WriteAllText(Path.Combine(AppHost.DeviceFolder, "offline"), "");
            LogIn(app, "srivera", "demo#2025");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Offline error / Offline logon failed: password"));
            AppHost.Tap("OK");
            LogIn(app, "srivera", Password);
            AppHost.WaitFor(() => app.MainPage is AppShell);
            AppHost.Run(() => Assert.Equal("srivera", StaticData.Instance.ActiveUser.UserName));
        }

        [Fact]
        public void TechnicianLoginRefusesWrongDetails()
        {
            var app = AppHost.Start(SignedUp());
            foreach (var (code, user, password, message) in new[]
                     {
                         ("ABC", "amorgan", Password, "Unknown company code"),
                         (AppHost.CompanyCode, "", Password, "Login details missing"),
                         (AppHost.CompanyCode, "amorgan", "wrong", "Username and/or password is incorrect."),
                         (AppHost.CompanyCode, "jkim", Password, "You are not marked as Mobile user")
                     })
            {
                AppHost.Run(() =>
                {
                    var login = (LoginViewModel)app.MainPage.BindingContext;
                    login.CompanyCode = code;
                    login.Username = user;
                    login.Password = password;
                    login.Login.Execute(null);
                });
                AppHost.WaitFor(() => AppHost.Screen().Contains(message));
                AppHost.Tap("OK");
                Assert.IsType<Login>(AppHost.Run(() => app.MainPage));
            }
        }

        [Fact]
        public void CustomerLogsIn()
        {
            var app = AppHost.Start(SignedUp(customer: true));
            AppHost.Run(() => new PushNotificationUpdate().SendRegistrationToServer(Guid.NewGuid().ToString(), "token", "fcm"));
            AppHost.WaitFor(() => Settings.MobileDeviceRegistrationId != "");
            LogIn(app, "chris.diaz@customer.example", "Welcome1");
            AppHost.WaitFor(() => app.MainPage is AppShell);
            AppHost.Run(() =>
            {
                Assert.Equal("Chris", ((SelfService.Models.ViewModels.CustomerShellViewModel)app.MainPage.BindingContext).FirstName);
                var customer = StaticData.Instance.ActiveCustomer;
                var stored = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(customer.BusObId, customer.BusObRecId);
                Assert.Equal(new[] { Settings.MobileDeviceRegistrationId, Settings.DeviceId },
                    new[] { "MobileDeviceRegistrationID", "MobileDeviceID" }.Select(stored.ReadFieldInformation));
            });
        }

        [Fact]
        public void CustomerLoginRefusesWrongPasswordAndUnknownEmail()
        {
            var app = AppHost.Start(SignedUp(customer: true));
            LogIn(app, "dana.fox@customer.example", "welcome1");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Username and/or Password incorrect"));
            AppHost.Tap("OK");
            LogIn(app, "nobody@customer.example", "Welcome1");
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any());
            Assert.IsType<Login>(AppHost.Run(() => app.MainPage));
        }

        [Fact]
        public void RememberedLoginStartsByItself()
        {
            var first = AppHost.Start(SignedUp(customer: true));
            AppHost.Run(() =>
            {
                var login = (LoginViewModel)first.MainPage.BindingContext;
                login.RememberPassword = true;
                login.AutoLogin = true;
            });
            LogIn(first, "pat.lee@customer.example", "Welcome1");
            AppHost.WaitFor(() => first.MainPage is AppShell);

            var next = AppHost.Start(CopyOf(AppHost.DeviceFolder));
            AppHost.WaitFor(() => next.MainPage is AppShell);
            AppHost.Run(() => Assert.Equal("pat.lee@customer.example", StaticData.Instance.ActiveCustomer.ReadFieldInformation("Email")));
        }

        [Fact]
        public void FailedOrUnrememberedLoginDoesNotStartByItself()
        {
            var first = AppHost.Start(SignedUp(customer: true));
            AppHost.Run(() =>
            {
                var login = (LoginViewModel)first.MainPage.BindingContext;
                login.RememberPassword = true;
                login.AutoLogin = true;
            });
            LogIn(first, "pat.lee@customer.example", "Welcome2");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Username and/or Password incorrect"));
            AppHost.Run(() => Assert.False(Settings.AutoLogin));

            var forgotten = AppHost.Start(SignedUp(customer: true));
            LogIn(forgotten, "pat.lee@customer.example", "Welcome1");
            AppHost.WaitFor(() => forgotten.MainPage is AppShell);
            var next = AppHost.Start(CopyOf(AppHost.DeviceFolder));
            AppHost.Run(() => Assert.Equal(("pat.lee@customer.example", ""), (((LoginViewModel)next.MainPage.BindingContext).Username, ((LoginViewModel)next.MainPage.BindingContext).Password)));
        }

        [Fact]
        public void CustomerResetsForgottenPassword()
        {
            var (email, busObId, recId) = NewCustomer();
            var app = AppHost.Start(SignedUp(customer: true));
            AppHost.Run(() =>
            {
                var login = (LoginViewModel)app.MainPage.BindingContext;
                login.CompanyCode = AppHost.CompanyCode;
                login.Username = email;
                login.PasswordReset.Execute(null);
            });
            Assert.IsType<PasswordReset>(AppHost.Run(() => app.MainPage));
            AppHost.Run(() => ((LoginViewModel)app.MainPage.BindingContext).Submit.Execute(null));
            AppHost.WaitFor(() => ((LoginViewModel)app.MainPage.BindingContext).Success);

            var password = AppHost.Run(() =>
            {
                var customer = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(busObId, recId);
                Assert.Equal("True", customer.ReadFieldInformation("MobilePasswordReset"));
                return customer.ReadFieldInformation("MobilePassword");
            });
            Assert.NotEqual("Welcome1", password);
            AppHost.Run(() => ((LoginViewModel)app.MainPage.BindingContext).Close.Execute(null));
            LogIn(app, email, password);
            AppHost.WaitFor(() => app.MainPage is AppShell);
        }

        [Fact]
        public void ResetOfUnknownEmailFails()
        {
            var app = AppHost.Start(SignedUp(customer: true));
            AppHost.Run(() =>
            {
                var login = (LoginViewModel)app.MainPage.BindingContext;
                login.CompanyCode = AppHost.CompanyCode;
                login.Username = "nobody@customer.example";
                login.PasswordReset.Execute(null);
                login.Submit.Execute(null);
            });
            AppHost.WaitFor(() => !((LoginViewModel)app.MainPage.BindingContext).SubmitVisible);
            AppHost.Run(() => Assert.Equal((true, false), (((LoginViewModel)app.MainPage.BindingContext).Failed, ((LoginViewModel)app.MainPage.BindingContext).Success)));
        }

        [Fact]
        public void PrivacyPolicyOpensAndCloses()
        {
            var app = AppHost.Start(SignedUp());
            AppHost.Run(() => ((LoginViewModel)app.MainPage.BindingContext).PrivacyPolicy.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("PrivacyPolicy: Workforce Mobility for Lannevia / Privacy Policy"));
            AppHost.Tap("OK");
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any());
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var app = AppHost.LoginCustomer("dana.fox@customer.example", "Welcome1");
            Menu(app, "Logout");
            AppHost.Tap("NO");
            AppHost.Run(() => Assert.True(app.MainPage is AppShell && StaticData.Instance.IsLoggedIn));
            Menu(app, "Logout");
            AppHost.Tap("OK");
            AppHost.WaitFor(() => app.MainPage is Login);
            AppHost.Run(() => Assert.Null(StaticData.Instance.ActiveCustomer));

            var technician = AppHost.LoginTechnician("srivera");
            FinishInstallation();
            Menu(technician, "Logout");
            AppHost.Tap("OK");
            AppHost.WaitFor(() => technician.MainPage is Login);
            LogIn(technician, "amorgan", Password);
            AppHost.WaitFor(() => technician.MainPage is AppShell);
            AppHost.Run(() => Assert.Equal("amorgan", Helpers.Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<UserV2>().Single().UserName));
        }

        [Fact]
        public void SystemResetDeletesLocalDataAndCredentials()
        {
            var app = AppHost.LoginTechnician("srivera");
            FinishInstallation();
            var database = Path.Combine(AppHost.DeviceFolder, "srivera_" + AppHost.CompanyCode + ".db3");
            Assert.True(File.Exists(database));
            var settings = OpenSettings(app);
            Tile(settings, "Dark Mode Off");
            AppHost.Run(() => Assert.Equal((OSAppTheme.Dark, "Dark"), (Application.Current.UserAppTheme, Settings.SelectUserAppThem)));
            Tile(settings, "System Reset");
            AppHost.Tap("NO");
            Assert.IsType<AppShell>(AppHost.Run(() => app.MainPage));
            Tile(settings, "System Reset");
            AppHost.Tap("YES");
            AppHost.WaitFor(() => app.MainPage is Login);
            Assert.False(File.Exists(database));
            AppHost.Run(() =>
            {
                Assert.Null(new Helpers.Sqlite.SqlPreSetup().GetAuthenticatedUserByUserName("srivera", AppHost.CompanyCode));
                Assert.Equal(("", "", ""), (Settings.UserUserName, Settings.UserCompanyCode, Settings.UserPassword));
            });
        }

        [Fact]
        public void AboutShowsVersions()
        {
            var app = AppHost.LoginCustomer("chris.diaz@customer.example", "Welcome1");
            Tile(OpenSettings(app), "About");
            AppHost.WaitFor(() => AppHost.Screen().Contains("About"));
            var texts = AppHost.Run(() => AppHost.Texts(PopupNavigation.Instance.PopupStack.Last()).ToList());
            Assert.Equal(new[] { "10.1.0", "10.1.0", "en-US" }, new[] { "API Version", "CSM Version", "CSM Culture" }.Select(label => texts[texts.IndexOf(label) + 2]));
            Assert.Contains("Customer Self Service", texts);
            Assert.Equal(AppHost.Run(() => Xamarin.Essentials.VersionTracking.CurrentVersion), texts[texts.IndexOf("App Version") + 2]);
        }

        [Fact]
        public void CustomerTogglesDarkMode()
        {
            var app = AppHost.LoginCustomer("dana.fox@customer.example", "Welcome1");
            var settings = OpenSettings(app);
            Tile(settings, "Dark Mode Off");
            AppHost.Run(() => Assert.Equal((OSAppTheme.Dark, "Dark"), (Application.Current.UserAppTheme, Settings.SelectUserAppThem)));
            AppHost.Run(() => Assert.Equal(Application.Current.Resources["ScreenBackgroundDark"], ((Shell)app.MainPage).CurrentPage.BackgroundColor));
            // Auto hands the theme back to the device, which is in light mode.
            Tile(settings, "Dark Mode On");
            AppHost.Run(() => Assert.Equal((OSAppTheme.Unspecified, OSAppTheme.Light, "Auto"), (Application.Current.UserAppTheme, Application.Current.RequestedTheme, Settings.SelectUserAppThem)));
            var autoPhone = Directory.CreateTempSubdirectory().FullName;
            CopyOf(AppHost.DeviceFolder)(autoPhone);
            Tile(settings, "Dark Mode Auto");
            AppHost.Run(() => Assert.Equal((OSAppTheme.Light, "Light"), (Application.Current.UserAppTheme, Settings.SelectUserAppThem)));
            AppHost.Run(() => Assert.Contains((List<DatabaseMaintenanceModel>)settings.TablesList, tile => tile.Tables == "Dark Mode Off"));

            // The choice outlasts a restart.
            Tile(settings, "Dark Mode Off");
            AppHost.Start(CopyOf(AppHost.DeviceFolder));
            AppHost.Run(() => Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme));
            // A stored Auto leaves the theme to the device after a restart too.
            AppHost.Start(CopyOf(autoPhone));
            AppHost.Run(() => Assert.Equal(OSAppTheme.Unspecified, Application.Current.UserAppTheme));
        }

        /// <summary>
        /// A device that has been through the intro, in technician or customer mode.
        /// </summary>
        private static Action<string> SignedUp(bool customer = false) => folder =>
            File.WriteAllText(Path.Combine(folder, "preferences.json"), "{\"SignUpCompleted\":true,\"WorkForceSelected\":" + (customer ? 1 : 0) + "}");

        /// <summary>
        /// The next start of the same phone: the new device folder gets the files of the old one.
        /// </summary>
        private static Action<string> CopyOf(string old) => folder =>
        {
            foreach (var file in Directory.GetFiles(old))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
        };

        /// <summary>
        /// Types the company code, user and password on the login page and taps LOGIN.
        /// </summary>
        private static void LogIn(App app, string user, string password) => AppHost.Run(() =>
        {
            var login = (LoginViewModel)app.MainPage.BindingContext;
            login.CompanyCode = AppHost.CompanyCode;
            login.Username = user;
            login.Password = password;
            login.Login.Execute(null);
        });

        /// <summary>
        /// Answers the first-login prompts: import the local copy, no initial download.
        /// </summary>
        private static void FinishInstallation()
        {
            AppHost.Tap("YES");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Initial download"), 60);
            AppHost.Tap("NO");
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any());
        }

        /// <summary>
        /// Taps an entry of the shell's flyout menu.
        /// </summary>
        private static void Menu(App app, string label) => AppHost.Run(() =>
        {
            dynamic shell = app.MainPage.BindingContext;
            shell.ItemTapped.Execute(((List<FlyoutView>)shell.ItemsListView).Single(item => item.Label == label));
        });

        private static dynamic OpenSettings(App app)
        {
            Menu(app, "Settings");
            return AppHost.Run(() => (object)((Shell)app.MainPage).CurrentPage.BindingContext);
        }

        private static void Tile(dynamic settings, string caption) => AppHost.Run(() =>
        {
            settings.ItemClicked.Execute(((List<DatabaseMaintenanceModel>)settings.TablesList).Single(tile => tile.Tables == caption));
        });

        /// <summary>
        /// Types into the entry with this placeholder on the page.
        /// </summary>
        private static void Type(string placeholder, string text) =>
            Find<CustomEntry>(Application.Current.MainPage).Single(entry => entry.PlaceHolder == placeholder).Text = text;

        private static IEnumerable<T> Find<T>(Element element) where T : Element
        {
            if (element is T found) yield return found;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var inner in Find<T>(child))
                    yield return inner;
        }

        /// <summary>
        /// A new self-service customer with the mobile password Welcome1, saved through the app's
        /// connector from a technician session: its e-mail, business object and record ids.
        /// </summary>
        private static (string, string, string) NewCustomer()
        {
            AppHost.LoginTechnician();
            var email = "lee." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@customer.example";
            return AppHost.Run(() =>
            {
                var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("CustomerInternal");
                var template = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectTemplateV1(LanneviaBusinessObjectApi.CreateTemplateRequest(summary.BusObId, true, true));
                var request = new SaveRequest { BusObId = summary.BusObId, Fields = template.Fields, Persist = true };
                foreach (var (name, value) in new[] { ("Email", email), ("FirstName", "Lee"), ("LastName", "Marsh"), ("MobilePassword", "Welcome1") })
                    request.SetFieldInformation(value, name, true);
                return (email, summary.BusObId, LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(request).BusObRecId);
            });
        }
    }
}
