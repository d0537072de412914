/*
 * Drives the app end to end against a running server. Each test starts a fresh device through
 * AppHost, logs a user in, seeds records on the server with Save, then steers the app through
 * view-model commands and button taps. It checks both the local SQLite tables (Rows) and the
 * server copy (Read). The private helpers share one flow: ImportedTechnician answers the two
 * first-run questions, ChangeStatusOffline queues a change while a file named offline sits in the
 * device folder, and RunTile confirms a Settings tile. Database and view-model access goes through
 * AppHost.Run on the UI thread, while server calls are made directly from the test thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Views;
using Xamarin.Forms;
using Xunit;

namespace iService.Tests
{
    /// <summary>
    /// The local database and its synchronisation: the first import, pull to refresh, the push
    /// sync and the Settings page's maintenance commands.
    /// </summary>
    public class SyncTests
    {
        [Fact]
        public void FirstLoginImportsTheDataAndDownloadsMyWorkItems()
        {
            // LoginTechnician starts a device whose preferences mark sign-up as completed, so
            // login leads straight to the import question.
            var app = AppHost.LoginTechnician();
            AppHost.WaitFor(() => AppHost.Screen().Contains("New installation"));
            // Mine appends a fresh GUID to each description, so these records cannot clash with
            // ones left on the server by earlier runs.
            var open = new[] { Save("Incident", Mine("Printer jammed", "New")), Save("Incident", Mine("Screen flickers", "In Progress")) };
            var resolved = Save("Incident", Mine("Mouse fixed", "Resolved"));

            // The first YES answers the new installation question and the second answers the
            // initial download question; each wait allows 120 seconds because both steps call the
            // server.
            AppHost.Tap("YES");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Initial download"), 120);
            AppHost.Tap("YES");
            // Screen returns only the page type name when no popup is open, so equality with
            // AppShell means every popup, the busy spinner included, has closed.
            AppHost.WaitFor(() => AppHost.Screen() == "AppShell", 120);

            Assert.True(StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized);
            // A Pending incident status shows that the lookup tables were imported along with the
            // work items.
            Assert.Contains(Rows<IncidentStatus>(), s => s.Status == "Pending");
            var stored = Rows<ReadResponse>().Select(r => r.BusObRecId).ToList();
            // Subset lets the table hold other items as well; the check is only that both new open
            // incidents arrived.
            Assert.Subset(stored.ToHashSet(), open.ToHashSet());
            Assert.DoesNotContain(resolved, stored);
            // The list the main screen shows is read on the UI thread and must contain the same
            // two incidents.
            Assert.Subset(AppHost.Run(() => List(app)).ToHashSet(), open.ToHashSet());
        }

        [Fact]
        public void DecliningTheImportGoesBackToLogin()
        {
            var app = AppHost.LoginTechnician();
            AppHost.WaitFor(() => AppHost.Screen().Contains("New installation"));
            // Answering NO returns the user to the login page and leaves the database
            // uninitialised.
            AppHost.Tap("NO");
            AppHost.WaitFor(() => app.MainPage is Login);
            Assert.False(StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized);
        }

        /// <summary>
        /// A login after the app was updated (the stored version is older) rebuilds the database.
        /// </summary>
        [Fact]
        public void LoginAfterAnAppUpdateRebuildsTheDatabase()
        {
            var app = ImportedTechnician().App;
            var user = StaticData.Instance.ActiveAuthenticatedUser;
            // The version is written back through SqlPreSetup so that it survives the logout and
            // is read again at the next login.
            user.Version = "0.9.0";
            AppHost.Run(() => new SqlPreSetup().StoreOrUpdateAuthenticatedUser(user));
            // Logging out through the flyout asks for confirmation, hence the OK tap.
            Flyout(app, "Logout");
            AppHost.Tap("OK");
            AppHost.WaitFor(() => app.MainPage is Login);

            AppHost.Run(() =>
            {
                // The login view model is driven directly, as LoginTechnician does, because
                // AppHost.Start would create a new device folder instead of reusing this database.
                var login = (LoginViewModel)app.MainPage.BindingContext;
                login.CompanyCode = AppHost.CompanyCode;
                login.Username = "amorgan";
                login.Password = "Demo#2025";
                login.Login.Execute(null);
            });
            // The update question comes before the initial download question, and the rebuild only
            // finishes once both are answered YES.
            AppHost.WaitFor(() => AppHost.Screen().Contains("Application update"), 120);
            AppHost.Tap("YES");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Initial download"), 120);
            AppHost.Tap("YES");
            AppHost.WaitFor(() => AppHost.Screen() == "AppShell", 120);
            // After the rebuild the stored user carries the running app version that
            // Xamarin.Essentials VersionTracking reports.
            Assert.Equal(Xamarin.Essentials.VersionTracking.CurrentVersion, StaticData.Instance.ActiveAuthenticatedUser.Version);
        }

        /// <summary>
        /// A status change made offline is queued; pulling the list uploads it and brings down an
        /// incident the server got meanwhile.
        /// </summary>
        [Fact]
        public void PullToRefreshUploadsOfflineChangesAndDownloadsNewItems()
        {
            var (app, incidents) = ImportedTechnician("Router down", "Fan noisy");
            var changed = incidents[0];
            ChangeStatusOffline(app, changed, "Drive to Site");
            // This incident exists only on the server after the import, so only the refresh can
            // bring it into the device list.
            var added = Save("Incident", Mine("Badge reader broken", "Assigned"));

            // RefreshCommand is the pull-to-refresh command, executed on the UI thread as a
            // gesture would be.
            AppHost.Run(() => MainScreen(app).RefreshCommand.Execute(null));
            // The wait needs both the new item and no popup left, so the upload and the download
            // have both finished before the checks.
            AppHost.WaitFor(() => List(app).Contains(added) && AppHost.Screen() == "AppShell", 60);

            // The server copy holds the status set offline, which shows the queued change was
            // sent.
            Assert.Equal("Drive to Site", Read("Incident", changed).ReadFieldInformation("Status"));
            // An empty upload table shows that sent rows leave the queue.
            Assert.Empty(Rows<BusinessObjectUploadModel>());
        }

        [Fact]
        public void PullToRefreshWaitsForTheNetworkAndForARunningUpdate()
        {
            var (app, incidents) = ImportedTechnician("Scanner offline");
            var changed = incidents[0];
            ChangeStatusOffline(app, changed, "Arrive on Site");

            // With the offline file present the refresh must give up without sending, so the
            // single queued row is still there afterwards.
            File.WriteAllText(Path.Combine(AppHost.DeviceFolder, "offline"), string.Empty);
            AppHost.Run(() => MainScreen(app).RefreshCommand.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen() == "AppShell");
            Assert.Single(Rows<BusinessObjectUploadModel>());

            File.Delete(Path.Combine(AppHost.DeviceFolder, "offline"));
            // Back online, the automatic update flag is set by hand so the next refresh meets a
            // running update and shows the Update in progress message instead of syncing.
            StaticData.Instance.AutomaticUpdateInProgress = true;
            try
            {
                AppHost.Run(() => MainScreen(app).RefreshCommand.Execute(null));
                AppHost.WaitFor(() => AppHost.Screen().Contains("Update in progress"));
                AppHost.Tap("OK");
            }
            finally
            {
                // StaticData is process-wide, so the flag is reset in finally; otherwise it would
                // stay set for every later test in the process.
                StaticData.Instance.AutomaticUpdateInProgress = false;
            }

            // Neither refusal sent the change: one row is still queued and the server still has
            // the status New that the incident was created with.
            Assert.Single(Rows<BusinessObjectUploadModel>());
            Assert.Equal("New", Read("Incident", changed).ReadFieldInformation("Status"));
        }

        /// <summary>
        /// The host registers the device as a phone head does at each start; a push then syncs the
        /// technician's incidents and tasks.
        /// </summary>
        [Fact]
        public void PushSyncsTheTechniciansWorkItems()
        {
            var app = ImportedTechnician().App;
            var device = Guid.NewGuid().ToString();
            // Registering the same device id twice with different tokens checks that the second
            // call replaces the first rather than adding a registration.
            AppHost.Run(() => new Helpers.PushNotificationUpdate().SendRegistrationToServer(device, "token-1", "fcm"));
            AppHost.Run(() => new Helpers.PushNotificationUpdate().SendRegistrationToServer(device, "token-2", "fcm"));
            // WaitFor polls until the app has stored this device id, since the registration may
            // finish after SendRegistrationToServer returns.
            AppHost.WaitFor(() => Helpers.Settings.DeviceId == device);
            // The notification hub is queried by the device id tag for at most 10 results; Single
            // fails if both tokens left a registration.
            var registrations = new Microsoft.Azure.NotificationHubs.NotificationHubClient(AppConstants.ManagingConnectionString, AppConstants.NotificationHubName)
                .GetRegistrationsByTagAsync(device, 10).Result;
            Assert.Equal("token-2", ((Microsoft.Azure.NotificationHubs.FcmRegistrationDescription)registrations.Single()).FcmRegistrationId);
            Assert.Equal(registrations.Single().RegistrationId, Helpers.Settings.MobileDeviceRegistrationId);

            var incident = Save("Incident", Mine("Projector flickers", "New"));
            // The task is assigned to the active user's record id, like incidents built by Mine,
            // and gets a GUID in its title to stay unique.
            var task = Save("Task", new Dictionary<string, string> { ["Title"] = "Swap toner " + Guid.NewGuid(), ["Status"] = "New", ["AssignedToID"] = StaticData.Instance.ActiveUser.RecordId });
            // ProcessPush is called directly in place of receiving a notification.
            AppHost.Run(() => new Helpers.PushNotificationUpdate().ProcessPush());
            AppHost.WaitFor(() => List(app).Contains(incident), 60);
            // The task is checked in the cached ReadResponse rows rather than in the main screen
            // list.
            Assert.Contains(task, Rows<ReadResponse>().Select(r => r.BusObRecId));
        }

        [Fact]
        public void PushRefreshesTheCustomersList()
        {
            // Record id of the customer whose login is used below; the new incident is tied to
            // that customer through CustomerRecID.
            const string lee = "e37844d5086c65ca6eb68d405f7d19b8f79a650e35";
            var app = AppHost.LoginCustomer("pat.lee@customer.example", "Welcome1");
            // In self-service mode the current shell page is bound to CustomerMainScreenViewModel,
            // kept here so its list can be read later.
            var screen = AppHost.Run(() => (SelfService.Models.ViewModels.CustomerMainScreenViewModel)((Shell)app.MainPage).CurrentPage.BindingContext);
            // The list is null until its first load, so the test waits for it before creating the
            // incident that the push must bring.
            AppHost.WaitFor(() => screen.ItemsListView != null && AppHost.Screen() == "AppShell");
            var incident = Save("Incident", new Dictionary<string, string> { ["ShortDescription"] = "VPN drops " + Guid.NewGuid(), ["Status"] = "New", ["CustomerRecID"] = lee });

            AppHost.Run(() => new Helpers.PushNotificationUpdate().ProcessPush());
            AppHost.WaitFor(() => screen.ItemsListView.Any(i => i.BusObRecId == incident), 60);
        }

        [Fact]
        public void PushRegistrationNeedsAKnownPlatform()
        {
            AppHost.LoginTechnician();
            var device = Guid.NewGuid().ToString();
            // Unlike fcm above, the wns platform string is expected to be refused.
            AppHost.Run(() => new Helpers.PushNotificationUpdate().SendRegistrationToServer(device, "token", "wns"));
            // A refused registration leaves nothing to poll for, so the test sleeps half a second
            // to let an accepted call show up before the checks.
            System.Threading.Thread.Sleep(500);
            Assert.NotEqual(device, Helpers.Settings.DeviceId);
            Assert.Empty(new Microsoft.Azure.NotificationHubs.NotificationHubClient(AppConstants.ManagingConnectionString, AppConstants.NotificationHubName)
                .GetRegistrationsByTagAsync(device, 10).Result);
        }

        /// <summary>
        /// Lookup rows lost locally come back from the server; the retired service the embedded
        /// data holds is dropped, as only active services are fetched.
        /// </summary>
        [Fact]
        public void UpdateDatabaseReloadsTheLookupTables()
        {
            var app = ImportedTechnician().App;
            // Deleting every work order status locally gives the update something to restore.
            AppHost.Run(() => SqlDbBase.Instance.DeleteAllItems<WorkOrderStatus>());
            // Fax comes from the embedded data, which is what the later DoesNotContain measures
            // against.
            Assert.Contains(Rows<Services>(), s => s.Service == "Fax");

            RunTile(app, "Update database", "Update database completed");

            Assert.Contains(Rows<WorkOrderStatus>(), s => s.Status == "Work Complete");
            Assert.Contains(Rows<Services>(), s => s.Service == "Desktop Support");
            Assert.DoesNotContain(Rows<Services>(), s => s.Service == "Fax");
            // The WorkOrder entry shows that the business object summaries are also reloaded.
            Assert.Contains(Rows<Summary>(), s => s.Name == "WorkOrder");
        }

        [Fact]
        public void UpdateUsersReloadsUsersAndTeams()
        {
            var app = ImportedTechnician().App;
            // Record id of a user who belongs to two teams on the server; it is also the key of
            // that user's UserInfo row.
            const string rivera = "0250fd00aa0274b4a0f833d24d047318cb98dac364";
            AppHost.Run(() =>
            {
                // The user row, that user's memberships and the whole Team table are removed, so
                // the update must bring all three back.
                SqlDbBase.Instance.DatabaseConnection.Delete<UserInfo>(rivera);
                SqlDbBase.Instance.DatabaseConnection.Table<UserTeamMemberShipModel>().Delete(x => x.RecordId == rivera);
                SqlDbBase.Instance.DeleteAllItems<Team>();
            });

            RunTile(app, "Update Users", "Updating user info completed");

            var sam = Rows<UserInfo>().Single(u => u.BusObRecId == rivera);
            // The tuple compares the restored name, phone, default team name and default team id
            // in one assertion.
            Assert.Equal(("Sam Rivera", "+1 555 0201", "Facilities Dispatch", "fe6a735cf0172e6249bb447f0ce3396dddb7b63e59"), (sam.FullName, sam.CellPhone, sam.DefaultTeamName, sam.DefaultTeamID));
            // Memberships are ordered by name so the check does not depend on the order rows are
            // stored in.
            Assert.Equal(new[] { "2nd Level Support", "Facilities Dispatch" }, Rows<UserTeamMemberShipModel>().Where(m => m.RecordId == rivera).Select(m => m.TeamName).OrderBy(n => n));
            Assert.Contains(Rows<Team>(), t => t.TeamName == "DEMO TEAM");

            // A user changed on the server comes down at each update, the second change too.
            const string kim = "86b28e682ebb0be74526284e2164293a713dcd75a4";
            foreach (var email in new[] { "jo.kim@branch.example", "jkim@company.example" })
            {
                // Only the Email field is marked dirty, and Persist makes the server store the
                // change.
                LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest
                {
                    BusObId = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("UserInfo").BusObId,
                    BusObRecId = kim,
                    Fields = new List<FieldTemplateItem> { new FieldTemplateItem { Name = "Email", Value = email, Dirty = true } },
                    Persist = true
                });
                RunTile(app, "Update Users", "Updating user info completed");
                Assert.Equal(email, Rows<UserInfo>().Single(u => u.BusObRecId == kim).Email);
            }
        }

        [Fact]
        public void UpdateCustomersDownloadsNewAndMissingCustomers()
        {
            var app = ImportedTechnician().App;
            const string fox = "50fd6980842d5dd1a22e25988481b9b51c23d8ba3c";
            // A short GUID fragment makes the new customer's name, and so its email, unique for
            // each run.
            var name = "Robin " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var added = Save("CustomerInternal", new Dictionary<string, string> { ["FirstName"] = "Robin", ["FullName"] = name, ["Email"] = name + "@customer.example" });
            // One existing customer is deleted locally, so the update must fetch both a new record
            // and a missing one.
            AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Delete<Customer>(fox));

            RunTile(app, "Update Customers", "Updating customers completed");

            Assert.Equal(name, Rows<Customer>().Single(c => c.BusObRecId == added).FullName);
            Assert.Equal("dana.fox@customer.example", Rows<Customer>().Single(c => c.BusObRecId == fox).Email);
        }

        [Fact]
        public void UpdateConfigurationItemsDownloadsNewAndMissingItems()
        {
            var app = ImportedTechnician().App;
            var name = "LT-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The item is created on the server as a ConfigComputer but is expected in the local
            // ConfigurationItem table under its friendly name.
            var added = Save("ConfigComputer", new Dictionary<string, string> { ["FriendlyName"] = name, ["Status"] = "Active" });
            // The printer is found by friendly name in the imported rows; Single fails if the
            // import held none or more than one.
            var printer = Rows<ConfigurationItem>().Single(c => c.FriendlyName == "PR-0003").BusObRecId;
            AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Delete<ConfigurationItem>(printer));

            RunTile(app, "Update Configuration Items", "Update config items completed");

            Assert.Equal(name, Rows<ConfigurationItem>().Single(c => c.BusObRecId == added).FriendlyName);
            Assert.Contains(Rows<ConfigurationItem>(), c => c.BusObRecId == printer);
        }

        /// <summary>
        /// Cleared queued changes never reach the server.
        /// </summary>
        [Fact]
        public void ClearUploadTableDropsQueuedChanges()
        {
            var (app, incidents) = ImportedTechnician("Phone dead");
            var changed = incidents[0];
            ChangeStatusOffline(app, changed, "Accept Remote");

            // Clearing the upload table discards the queued status change before anything has been
            // sent.
            RunTile(app, "Clear Upload Table", "Reset completed");
            Assert.Empty(Rows<BusinessObjectUploadModel>());

            // RunTile leaves Settings as the current page, so the flyout returns to the incident
            // list before its refresh command is used.
            Flyout(app, "Incidents");
            AppHost.Run(() => MainScreen(app).RefreshCommand.Execute(null));
            // The manual update flag must be clear as well as the screen bare, so the refresh has
            // fully finished before the server is read.
            AppHost.WaitFor(() => !StaticData.Instance.ManualUpdateInProgress && AppHost.Screen() == "AppShell", 60);
            Assert.Equal("New", Read("Incident", changed).ReadFieldInformation("Status"));
        }

        [Fact]
        public void ClearWorkItemsEmptiesTheCachedItems()
        {
            var app = ImportedTechnician("Keyboard sticky", "Monitor dim").App;
            // The two new incidents make sure the cached table holds rows before the reset.
            Assert.NotEmpty(Rows<ReadResponse>());

            RunTile(app, "Clear Work Items Table", "Reset completed");

            Assert.Empty(Rows<ReadResponse>());
            // Related records cached with the work items are emptied by the same reset.
            Assert.Empty(Rows<RelatedBusinessResponse>());
        }

        /// <summary>
        /// Updates need the network, and a declined confirmation changes nothing.
        /// </summary>
        [Fact]
        public void SettingsCommandsRefuseOfflineAndWhenDeclined()
        {
            var app = ImportedTechnician("Laptop slow").App;
            var settings = OpenSettings(app);
            // The offline file is written after Settings opens, so only the tile command meets the
            // missing connection.
            File.WriteAllText(Path.Combine(AppHost.DeviceFolder, "offline"), string.Empty);
            AppHost.Run(() => settings.ItemClicked.Execute(settings.TablesList.Single(t => t.Tables == "Update database")));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Cannot update no connection"));
            AppHost.Tap("OK");

            // The offline file stays in place here; declining the clear with NO must leave the
            // cached work items untouched.
            AppHost.Run(() => settings.ItemClicked.Execute(settings.TablesList.Single(t => t.Tables == "Clear Work Items Table")));
            AppHost.Tap("NO");
            AppHost.WaitFor(() => AppHost.Screen() == "AppShell");
            Assert.NotEmpty(Rows<ReadResponse>());
        }

        /// <summary>
        /// A technician logged in on a new device who answered YES to the import and the first
        /// download, after the server got these incidents for him.
        /// </summary>
        private static (App App, string[] Incidents) ImportedTechnician(params string[] shortDescriptions)
        {
            var app = AppHost.LoginTechnician();
            AppHost.WaitFor(() => AppHost.Screen().Contains("New installation"));
            // Mine reads the logged-in ActiveUser, so the incidents are saved only after login,
            // and before the YES answers so the first download includes them.
            var incidents = shortDescriptions.Select(d => Save("Incident", Mine(d, "New"))).ToArray();
            AppHost.Tap("YES");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Initial download"), 120);
            AppHost.Tap("YES");
            AppHost.WaitFor(() => AppHost.Screen() == "AppShell", 120);
            // The rec ids keep the order of the descriptions, so callers can index them.
            return (app, incidents);
        }

        /// <summary>
        /// Opens the incident from the list and moves it to the status while the device is
        /// offline; then the device is back online on the incident list.
        /// </summary>
        private static void ChangeStatusOffline(App app, string recId, string status)
        {
            // While the offline file exists the status change is queued locally instead of being
            // sent.
            File.WriteAllText(Path.Combine(AppHost.DeviceFolder, "offline"), string.Empty);
            // Tapping the item opens the incident page; Single fails if the incident is missing
            // from the list or listed twice.
            AppHost.Run(() => MainScreen(app).ItemTapped.Execute(MainScreen(app).ItemsListView.Single(i => i.BusObRecId == recId)));
            // Setting Status on the incident view model stores the change, and the confirmation
            // popup below shows it was queued.
            AppHost.Run(() => ((IncidentViewModel)((Shell)app.MainPage).CurrentPage.BindingContext).Status = status);
            AppHost.WaitFor(() => AppHost.Screen().Contains("Has been stored and will be uploaded"));
            AppHost.Tap("OK");
            // The device goes back online only after the OK, so nothing could have uploaded the
            // change during the edit.
            File.Delete(Path.Combine(AppHost.DeviceFolder, "offline"));
            Flyout(app, "Incidents");
            // The list must be loaded again before callers look items up in it.
            AppHost.WaitFor(() => MainScreen(app).ItemsListView != null);
        }

        /// <summary>
        /// Taps the Settings tile (reached through the flyout), answers YES and closes the
        /// completion message.
        /// </summary>
        private static void RunTile(App app, string tile, string completed)
        {
            var settings = OpenSettings(app);
            // Tiles are matched by their Tables text; Single fails if the label is unknown.
            AppHost.Run(() => settings.ItemClicked.Execute(settings.TablesList.Single(t => t.Tables == tile)));
            AppHost.Tap("YES");
            AppHost.WaitFor(() => AppHost.Screen().Contains(completed), 120);
            AppHost.Tap("OK");
            // Waiting for the bare shell leaves no popup for the next Tap to find by mistake.
            AppHost.WaitFor(() => AppHost.Screen() == "AppShell");
        }

        /// <summary>
        /// The cast fails if the flyout item opened a page bound to another view model.
        /// </summary>
        private static SettingsViewModel OpenSettings(App app) => (SettingsViewModel)Flyout(app, "Settings");

        /// <summary>
        /// Taps the flyout item with this label; returns the view model of the page it opens.
        /// </summary>
        private static object Flyout(App app, string label)
        {
            AppHost.Run(() =>
            {
                var shell = (ShellViewModel)app.MainPage.BindingContext;
                // Flyout items are matched by label; Single throws if none or several share it.
                shell.ItemTapped.Execute(shell.ItemsListView.Single(f => f.Label == label));
            });
            // The new page's view model is read in a separate UI-thread call after the tap.
            return AppHost.Run(() => ((Shell)app.MainPage).CurrentPage.BindingContext);
        }

        /// <summary>
        /// Valid only while the incident list is the current shell page; on any other page the cast
        /// fails.
        /// </summary>
        private static MainScreenViewModel MainScreen(App app) => (MainScreenViewModel)((Shell)app.MainPage).CurrentPage.BindingContext;

        /// <summary>
        /// The rec ids the main screen lists (read on the UI thread).
        /// </summary>
        private static List<string> List(App app) => MainScreen(app).ItemsListView?.Select(i => i.BusObRecId).ToList() ?? new List<string>();

        /// <summary>
        /// Reads the whole local table on the UI thread into a list, so assertions work on a
        /// snapshot.
        /// </summary>
        private static List<T> Rows<T>() where T : new() => AppHost.Run(() => SqlDbBase.Instance.GetTable<T>().ToList());

        /// <summary>
        /// Fields of a new incident assigned to the logged-in technician.
        /// </summary>
        private static Dictionary<string, string> Mine(string shortDescription, string status) => new Dictionary<string, string>
        {
            ["ShortDescription"] = shortDescription + " " + Guid.NewGuid(),
            ["Status"] = status,
            ["AssignedToID"] = StaticData.Instance.ActiveUser.RecordId
        };

        /// <summary>
        /// A new record saved on the server through the app's connector; returns its rec id.
        /// </summary>
        private static string Save(string busObName, Dictionary<string, string> fields)
        {
            // The business object id is looked up by name on each call; all fields go out marked
            // dirty with Persist set, and the returned rec id identifies the record in later
            // checks.
            return LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest
            {
                BusObId = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(busObName).BusObId,
                Fields = fields.Select(f => new FieldTemplateItem { Name = f.Key, Value = f.Value, Dirty = true }).ToList(),
                Persist = true
            }).BusObRecId;
        }

        /// <summary>
        /// The record as the server holds it, read through the app's connector.
        /// </summary>
        private static ReadResponse Read(string busObName, string recId) =>
            LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(
                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(busObName).BusObId, recId);
    }
}
