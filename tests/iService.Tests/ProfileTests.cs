/*
 * Drives the running app through AppHost to check the profile, password, avatar and event screens
 * for a technician and for a self-service customer, then confirms each change against the server
 * through the app's connector singletons and, for avatars, the local SQLite cache. Each test logs
 * in again through Technician or Customer, reaches a screen through Open, acts on view models and
 * dismisses dialogs by their text. UI and connector work is wrapped in AppHost.Run and waits use
 * AppHost.WaitFor. Password tests restore the default password in finally blocks so later logins
 * still work, and the offline cases create and delete a marker file named offline in the device
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.ViewCells;
using iService.Models.ViewModels;
using iService.SelfService.Models.ViewModels;
using iService.Views;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace iService.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void TechnicianViewsProfileAndStats()
        {
            // The page comes back from Open; its binding context is the profile view model that
            // the Stats step below drives.
            var page = Open<MyProfileViewModel>(Technician(false), "My profile");
            var vm = (MyProfileViewModel)page.BindingContext;
            // Texts gathers the strings the page shows; it runs inside Run so the visual tree is
            // read on the app's thread.
            var shown = AppHost.Run(() => AppHost.Texts(page).ToList());
            Assert.Contains("Alex Morgan", shown);
            Assert.Contains("amorgan@company.example", shown);
            // The team name is read from the active user record rather than written out, so the
            // check follows the server data.
            Assert.Contains(AppHost.Run(() => StaticData.Instance.ActiveUser.ReadFieldInformation("DefaultTeamName")), shown);

            // Stats changes what the same page shows, so the texts are gathered a second time
            // before the next checks.
            AppHost.Run(() => vm.Stats.Execute(null));
            shown = AppHost.Run(() => AppHost.Texts(page).ToList());
            Assert.Contains("Stats", shown);
            Assert.Contains("Total tasks completed", shown);
        }

        [Fact]
        public void TechnicianChangesAvatarFromCamera()
        {
            var vm = (MyProfileViewModel)Open<MyProfileViewModel>(Technician(false), "My profile").BindingContext;
            // Two pictures go into the Camera folder and the second gets the later write time (see
            // Picture), so the asserted name is the newest file there.
            Picture("Camera", 300, 200);
            var name = Picture("Camera", 600, 400);
            AppHost.Run(() => vm.ChangeAvatar.Execute(null));
            AppHost.Tap("Use camera");
            AppHost.Tap("OK");

            // The user record is read fresh from the server; its Avatar field must now hold the
            // new picture's file name.
            var server = AppHost.Run(() => LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3("amorgan"));
            Assert.Equal(name, server.ReadFieldInformation("Avatar"));
            Assert.Contains(Gallery("UserProfiles"), i => i.Name == name);
            // The cached user row is matched on the server RecordId, and its Avatar bytes must
            // equal what the gallery serves for that name.
            var stored = AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Table<UserV2>().Single(u => u.RecordId == server.RecordId).Avatar);
            Assert.Equal(AppHost.Run(() => LanneviaCoreApi.Instance.CoreGetGalleryImageV1(name)), stored);
            using var bitmap = SKBitmap.Decode(stored);
            // The source picture was 600 wide, so a width of 256 means the image is resized before
            // it is stored and uploaded.
            Assert.Equal(256, bitmap.Width);
        }

        [Fact]
        public void CustomerChangesAvatarFromFiles()
        {
            // The customer screen uses its own view model; here the avatar belongs to the customer
            // business object, not to a user record.
            var vm = (CustomerMyProfileViewModel)Open<CustomerMyProfileViewModel>(Customer("dana.fox@customer.example"), "My profile").BindingContext;
            Picture("Files", 100, 120);
            var name = Picture("Files", 200, 300);
            AppHost.Run(() => vm.ChangeAvatar.Execute(null));
            AppHost.Tap("Add files");
            AppHost.Tap("OK");

            var customer = AppHost.Run(() => StaticData.Instance.ActiveCustomer);
            // The customer record is re-read from the server by its business object id and record
            // id, not taken from the cached copy.
            var server = AppHost.Run(() => LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(customer.BusObId, customer.BusObRecId));
            Assert.Equal(name, server.ReadFieldInformation("Avatar"));
            Assert.Contains(Gallery("CustomerProfiles"), i => i.Name == name);
            // The customer avatar bytes held in StaticData must equal the gallery image with the
            // new name.
            Assert.Equal(AppHost.Run(() => LanneviaCoreApi.Instance.CoreGetGalleryImageV1(name)), AppHost.Run(() => StaticData.Instance.CustomerAvatar));
        }

        [Fact]
        public void CancelledPictureLeavesTheCustomerAvatar()
        {
            var vm = (CustomerMyProfileViewModel)Open<CustomerMyProfileViewModel>(Customer("chris.diaz@customer.example"), "My profile").BindingContext;
            // The avatar name as loaded at login, compared with the server value once the camera
            // step is left without a picture.
            var before = AppHost.Run(() => StaticData.Instance.ActiveCustomer.ReadFieldInformation("Avatar"));
            AppHost.Run(() => vm.ChangeAvatar.Execute(null));
            AppHost.Tap("Use camera");
            var launches = Path.Combine(AppHost.DeviceFolder, "launches.txt");
            // The platform writes each launch to launches.txt in the device folder; a MediaPicker
            // entry shows the camera was requested. No OK is tapped afterwards, unlike the avatar
            // tests.
            AppHost.WaitFor(() => File.Exists(launches) && File.ReadAllText(launches).Contains("MediaPicker"));
            // A fixed one-second pause lets the app react to the empty pick before the screen must
            // be back at AppShell.
            System.Threading.Thread.Sleep(1000);
            Assert.Equal("AppShell", AppHost.Run(AppHost.Screen));

            var customer = AppHost.Run(() => StaticData.Instance.ActiveCustomer);
            var server = AppHost.Run(() => LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(customer.BusObId, customer.BusObRecId));
            Assert.Equal(before, server.ReadFieldInformation("Avatar"));
        }

        [Fact]
        public void TechnicianChangesPassword()
        {
            var app = Technician(false);
            // A unique password on each run; for example "New#" plus the first 8 of the 32 hex
            // characters of an N-format Guid gives 12 characters.
            var password = "New#" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                // With refused left false, ChangePassword returns only the dialog header.
                Assert.Equal("Change successful", ChangePassword<MyProfileViewModel>(app, password, password));
                Assert.Equal(password, AppHost.Run(() => Helpers.Settings.UserPassword));
                // The user record that the device stores keeps no plain password.
                Assert.NotEqual(password, AppHost.Run(() => StaticData.Instance.ActiveUser.Password));
                // Accepts asks the server for a token with a separate connector instance, so this
                // checks the server, not the app's own session.
                Assert.True(Accepts("amorgan", password));
                Assert.False(Accepts("amorgan", "Demo#2025"));
            }
            finally
            {
                // Runs even after a failed assert, so the technician logs in with the default
                // password again in later tests.
                ChangePassword<MyProfileViewModel>(app, "Demo#2025", "Demo#2025");
            }

            // Proves the restore reached the server.
            Assert.True(Accepts("amorgan", "Demo#2025"));
        }

        [Fact]
        public void TechnicianPasswordIsCheckedBeforeSaving()
        {
            var app = Technician(false);
            // With refused set, the header and the message are returned joined by " / ".
            Assert.Equal("Password error / Password empty", ChangePassword<MyProfileViewModel>(app, "", "", true));
            // The two entries differ only in their last two digits, which are swapped.
            Assert.Equal("Password error / Password mismatch", ChangePassword<MyProfileViewModel>(app, "Abc#1234", "Abc#1243", true));
            // The offline marker file makes the save fail with a connection error; it is deleted
            // right after so later steps work online.
            File.WriteAllText(Path.Combine(AppHost.DeviceFolder, "offline"), "");
            Assert.Equal("Connection error / Can only change password", ChangePassword<MyProfileViewModel>(app, "Abc#1234", "Abc#1234", true));
            File.Delete(Path.Combine(AppHost.DeviceFolder, "offline"));
            // None of the three refused attempts changed the server password.
            Assert.True(Accepts("amorgan", "Demo#2025"));
        }

        [Fact]
        public void CustomerChangesPassword()
        {
            var app = Customer("chris.diaz@customer.example");
            var password = "Pw" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                Assert.Equal("Change successful", ChangePassword<CustomerMyProfileViewModel>(app, password, password));
                // MobilePassword reads the field from the server record of the active customer.
                Assert.Equal(password, MobilePassword());
                Assert.Equal(password, AppHost.Run(() => Helpers.Settings.CustomerPassword));
            }
            finally
            {
                // Welcome1 is the password Customer logs in with, so it is put back even after a
                // failure.
                ChangePassword<CustomerMyProfileViewModel>(app, "Welcome1", "Welcome1");
            }

            Assert.Equal("Welcome1", MobilePassword());
        }

        [Fact]
        public void CustomerPasswordIsCheckedBeforeSaving()
        {
            var app = Customer("chris.diaz@customer.example");
            // The customer checks run in order: new password empty, then confirmation empty, then
            // mismatch.
            Assert.Equal("Attention / New password empty", ChangePassword<CustomerMyProfileViewModel>(app, "", "Welcome2", true));
            Assert.Equal("Attention / Confirm password empty", ChangePassword<CustomerMyProfileViewModel>(app, "Welcome2", "", true));
            Assert.Equal("Attention / Password mismatch", ChangePassword<CustomerMyProfileViewModel>(app, "Welcome2", "Welcome3", true));
            // After all three refusals the server still holds the login password.
            Assert.Equal("Welcome1", MobilePassword());
        }

        [Fact]
        public void TechnicianEditsProfileDetails()
        {
            var app = Technician(false);
            var vm = EditProfile(app);
            // Random suffixes make the values new on each run, so the server check cannot pass on
            // data left by an earlier run.
            var specialty = "Printers " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var city = "Shelbyville " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Both properties are set on the app's thread; setting them is what turns SaveVisible
            // on.
            AppHost.Run(() =>
            {
                vm.Specialty = specialty;
                vm.City = city;
            });
            Assert.True(vm.SaveVisible);
            AppHost.Run(() => vm.Save.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Update successful"));
            AppHost.Tap("OK");
            // A successful save hides the save button again.
            Assert.False(vm.SaveVisible);

            var server = AppHost.Run(() => LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3("amorgan"));
            Assert.Equal((specialty, city), (server.ReadFieldInformation("Specialty"), server.ReadFieldInformation("City")));
            // Closing the edit page returns to a page that must show the new specialty once it
            // reloads.
            AppHost.Run(() => vm.Close.Execute(null));
            AppHost.WaitFor(() => AppHost.Texts(Shell.Current.CurrentPage).Contains(specialty));
        }

        [Fact]
        public void ProfileEditIsRefusedOffline()
        {
            var app = Technician(false);
            var vm = EditProfile(app);
            // The server's Office value before the edit, compared after the offline save is
            // refused.
            var before = AppHost.Run(() => LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3("amorgan").ReadFieldInformation("Office"));
            AppHost.Run(() => vm.Office = "Annex " + Guid.NewGuid().ToString("N"));
            File.WriteAllText(Path.Combine(AppHost.DeviceFolder, "offline"), "");
            AppHost.Run(() => vm.Save.Execute(null));
            // The offline marker makes the save be refused with this message.
            AppHost.WaitFor(() => AppHost.Screen().Contains("Connection error / Can only update user profile"));
            AppHost.Tap("OK");
            // The marker is removed before the server read below.
            File.Delete(Path.Combine(AppHost.DeviceFolder, "offline"));
            // The refused edit stays pending, so the save button remains shown.
            Assert.True(vm.SaveVisible);
            Assert.Equal(before, AppHost.Run(() => LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3("amorgan").ReadFieldInformation("Office")));
        }

        [Fact]
        public void TechnicianSeesEventsByDay()
        {
            // First the server gets the records (through the app's connector), then a new device downloads them.
            AppHost.LoginTechnician();
            // The mark ties this run's records together; Mine keeps only rows whose description
            // ends with it.
            var mark = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Today at 15:00; the time check on the tomorrow list expects "15:00" from this hour.
            var today = DateTime.Today.AddHours(15);
            AppHost.Run(() =>
            {
                var me = StaticData.Instance.ActiveUser.RecordId;
                // The five records cover each group: due today, three days overdue, no deadline, a
                // task due tomorrow and an approval due in five days.
                Save("Incident", ("AssignedToID", me), ("Status", "New"), ("ShortDescription", "today " + mark), ("SLAResolveByDeadline", Date(today)));
                Save("Incident", ("AssignedToID", me), ("Status", "New"), ("ShortDescription", "overdue " + mark), ("SLAResolveByDeadline", Date(today.AddDays(-3))));
                Save("Incident", ("AssignedToID", me), ("Status", "New"), ("ShortDescription", "undated " + mark), ("SLAResolveByDeadline", ""));
                Save("Task", ("AssignedToID", me), ("Status", "New"), ("Description", "tomorrow " + mark), ("DueDate", Date(today.AddDays(1))));
                Save("Approval", ("ApproverID", me), ("Status", "Waiting"), ("Details", "future " + mark), ("Deadline", Date(today.AddDays(5))));
            });

            // A new login with the first download, so the records saved above come down to the
            // device.
            var vm = (EventViewModel)Open<EventViewModel>(Technician(true), "Events").BindingContext;
            // The approval is the last group checked; waiting for it shows the lists are filled.
            AppHost.WaitFor(() => vm.FutureListView?.Any(e => e.Description?.EndsWith(mark) == true) == true);
            // For the overdue list, "overdue <mark>" and "undated <mark>" become "Incident
            // overdue" and "Incident undated", sorted and joined with ", ".
            string Mine(List<EventsModel> list) => string.Join(", ", list.Where(e => e.Description?.EndsWith(mark) == true).Select(e => e.EventType + " " + e.Description.Replace(" " + mark, "")).OrderBy(d => d));
            Assert.Equal("Incident today", Mine(vm.TodayListView));
            Assert.Equal("Task tomorrow", Mine(vm.TomorrowListView));
            Assert.Equal("Approval future", Mine(vm.FutureListView));
            // An incident with an empty deadline is listed as overdue, next to the one three days
            // late.
            Assert.Equal("Incident overdue, Incident undated", Mine(vm.OverDueListView));
            // The date is shown day first with four-digit year, taken from the record's DueDate.
            Assert.Equal(today.AddDays(1).ToString("dd/MM/yyyy"), vm.TomorrowListView.Single(e => e.Description?.EndsWith(mark) == true).Date);
            Assert.Equal("15:00", vm.TomorrowListView.Single(e => e.Description?.EndsWith(mark) == true).Time);

            // Tapping the tomorrow row must open the task page for it.
            AppHost.Run(() => vm.ItemTapped.Execute(vm.TomorrowListView.Single(e => e.Description?.EndsWith(mark) == true)));
            AppHost.WaitFor(() => Shell.Current.CurrentPage?.BindingContext is TaskViewModel);
        }

        [Fact]
        public void EmptyEventGroupsShowNoRecordsAndReloadOnPull()
        {
            // No download on this login; each group is expected to show only its placeholder row.
            var page = Open<EventViewModel>(Technician(false), "Events");
            var vm = (EventViewModel)page.BindingContext;
            AppHost.WaitFor(() => vm.OverDueListView != null && vm.FutureListView != null && vm.TomorrowListView != null && vm.TodayListView != null);
            // Assert.Single fails if a group holds anything beyond one "No Records" row.
            foreach (var list in new[] { vm.TodayListView, vm.TomorrowListView, vm.FutureListView, vm.OverDueListView })
                Assert.Equal("No Records", Assert.Single(list).EventType);

            // BeginRefresh on the first list found starts a pull to refresh.
            AppHost.Run(() => Lists(page).First().BeginRefresh());
            // The reload shows a new Event page, so the wait requires an Event page other than the
            // old one.
            AppHost.WaitFor(() => Shell.Current.CurrentPage is Views.Event.Event && Shell.Current.CurrentPage != page);
            // After the reload no list on the new page is left in its refreshing state.
            Assert.DoesNotContain(AppHost.Run(() => Lists(Shell.Current.CurrentPage).ToList()), l => l.IsRefreshing);
        }

        /// <summary>
        /// A technician logged in on a new device, the cache built (with or without the first download).
        /// </summary>
        private static App Technician(bool download)
        {
            // After login, the first YES sets up the local database and the second answer chooses
            // whether to download the items.
            var app = AppHost.LoginTechnician();
            AppHost.Tap("YES");
            AppHost.Tap(download ? "YES" : "NO");
            // Waits, with a limit of 120, until every setup popup is closed.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0, 120);
            return app;
        }

        /// <summary>
        /// A customer logged in to self-service from the login page with the MobilePassword of Customers.json.
        /// </summary>
        private static App Customer(string email) => AppHost.LoginCustomer(email, "Welcome1");


        /// <summary>
        /// Taps a flyout item of the shell and returns the page it shows.
        /// </summary>
        private static Page Open<T>(App app, string label)
        {
            AppHost.Run(() =>
            {
                // dynamic lets the helper read ItemsListView and ItemTapped without naming the
                // shell view model type.
                dynamic shell = app.MainPage.BindingContext;
                var items = (List<FlyoutView>)shell.ItemsListView;
                ((System.Windows.Input.ICommand)shell.ItemTapped).Execute(items.Single(i => i.Label == label));
            });
            // The flyout tap is done only once the shown page's view model has type T.
            AppHost.WaitFor(() => Shell.Current.CurrentPage?.BindingContext is T);
            return AppHost.Run(() => Shell.Current.CurrentPage);
        }

        /// <summary>
        /// My profile, then EDIT MY PROFILE: the edit page's view model.
        /// </summary>
        private static EditProfileViewModel EditProfile(App app)
        {
            var profile = (MyProfileViewModel)Open<MyProfileViewModel>(app, "My profile").BindingContext;
            // The profile's EditProfile command opens the edit page, whose view model is returned.
            AppHost.Run(() => profile.EditProfile.Execute(null));
            AppHost.WaitFor(() => Shell.Current.CurrentPage?.BindingContext is EditProfileViewModel);
            return AppHost.Run(() => (EditProfileViewModel)Shell.Current.CurrentPage.BindingContext);
        }

        /// <summary>
        /// My profile, then CHANGE PASSWORD with these entries and SAVE; returns the message shown (its header, or header
        /// and text when refused) after tapping it away.
        /// </summary>
        private static string ChangePassword<T>(App app, string password, string confirm, bool refused = false)
        {
            // dynamic lets both profile view models be driven, as each exposes a ChangePassword
            // command.
            dynamic profile = Open<T>(app, "My profile").BindingContext;
            AppHost.Run(() => ((System.Windows.Input.ICommand)profile.ChangePassword).Execute(null));
            AppHost.WaitFor(() => Shell.Current.CurrentPage is Views.Profile.ChangePassword);
            AppHost.Run(() =>
            {
                // The change-password page's view model is read at runtime; both entries are set
                // before Save runs.
                dynamic vm = Shell.Current.CurrentPage.BindingContext;
                vm.NewPassword = password;
                vm.ConfirmPassword = confirm;
                ((System.Windows.Input.ICommand)vm.Save).Execute(null);
            });
            // Waits, with a limit of 60, for the OK dialog that reports the outcome.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Any(p => p is Views.Dialogs.OkDialog), 60);
            // Texts of the topmost OK dialog: index 0 is the header, index 1 the message.
            var texts = AppHost.Run(() => AppHost.Texts(PopupNavigation.Instance.PopupStack.Last(p => p is Views.Dialogs.OkDialog)).ToList());
            AppHost.Tap("OK");
            // The popup stack is empty before returning, so the next call starts on a clean
            // screen.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0);
            return refused ? texts[0] + " / " + texts[1] : texts[0];
        }

        /// <summary>
        /// The lists under an element.
        /// </summary>
        private static IEnumerable<ListView> Lists(Element element) =>
            (element is ListView list ? new[] { list } : Enumerable.Empty<ListView>())
                .Concat(((IElementController)element).LogicalChildren.SelectMany(Lists));

        /// <summary>
        /// Whether the server gives a token for this login and password.
        /// </summary>
        private static bool Accepts(string user, string password) => AppHost.Run(() =>
        {
            // The new connector copies the endpoint and client id of the app's session but carries
            // the given login and password.
            var session = LanneviaServiceApi.Instance;
            // A non-null token means the server accepted the login.
            return new LanneviaServiceApi { ServiceApi = session.ServiceApi, ClientId = session.ClientId, UserName = user, Password = password }.GetServiceToken(false) != null;
        });

        /// <summary>
        /// The active customer's MobilePassword as the server holds it.
        /// </summary>
        private static string MobilePassword() => AppHost.Run(() =>
        {
            var customer = StaticData.Instance.ActiveCustomer;
            // Read from the server each time, not from the cached customer.
            return LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(customer.BusObId, customer.BusObRecId).ReadFieldInformation("MobilePassword");
        });

        /// <summary>
        /// The images of a folder of the server's gallery.
        /// </summary>
        private static List<ManagerItem> Gallery(string folder) =>
            AppHost.Run(() => LanneviaCoreApi.Instance.CoreGetGalleryImagesScopeV1("Global", false).Root.ChildFolders.Single(f => f.Name == folder).ChildItems);

        /// <summary>
        /// Puts a new picture (a PNG of this size) in a folder of the device, and returns its name.
        /// </summary>
        private static string Picture(string folder, int width, int height)
        {
            // A Guid in the name makes each picture new in the device folder and in the server
            // gallery.
            var name = "avatar-" + Guid.NewGuid().ToString("N") + ".png";
            var path = Directory.CreateDirectory(Path.Combine(AppHost.DeviceFolder, folder)).FullName;
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(SKColors.Teal);
            File.WriteAllBytes(Path.Combine(path, name), bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            // The write time is now plus the number of files in the folder in seconds: the first
            // file in an empty folder gets +1 s, the next +2 s, so the latest call is the newest
            // file.
            File.SetLastWriteTimeUtc(Path.Combine(path, name), DateTime.UtcNow.AddSeconds(Directory.GetFiles(path).Length));
            return name;
        }

        /// <summary>
        /// Creates a record of this business object on the server with these fields.
        /// </summary>
        private static void Save(string busOb, params (string Name, string Value)[] fields)
        {
            // The business object id is looked up by name on the server; each field is marked
            // Dirty so the save sends it, and Persist is set.
            var request = new SaveRequest
            {
                BusObId = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(busOb).BusObId,
                Fields = fields.Select(f => new FieldTemplateItem { Name = f.Name, Value = f.Value, Dirty = true }).ToList(),
                Persist = true
            };
            // Comparing HasError with true lets a null flag count as success.
            Assert.False(LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(request).HasError == true);
        }

        /// <summary>
        /// en-US formatting gives the server one date format, month first with an AM/PM time,
        /// whatever the test machine's culture.
        /// </summary>
        private static string Date(DateTime date) => date.ToString(CultureInfo.GetCultureInfo("en-US"));
    }
}
