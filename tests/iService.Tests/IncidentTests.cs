/*
 * Exercises the technician side of the app against the server. Each test logs a technician in on a
 * fresh device through Ready, seeds incidents on the server with ServiceDeskIncident or logs them
 * in the app with Log, then drives status changes, ownership, reassignment, classification,
 * customer, attachment and configuration item popups. Records are tracked by short description:
 * Local finds the device's copy, Server reads the server record by that copy's ids, and Stored
 * polls until a field holds a value and no popup remains. UI helpers search the popup stack from
 * the top down before the shell page. The last test covers the upload queue through an offline
 * spell and an unreachable endpoint.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Views.Incidents;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace iService.Tests
{
    /// <summary>
    /// The technician's work lists and incidents, and a change made offline.
    /// </summary>
    public class IncidentTests
    {
        /// <summary>
        /// Compared with AssignedToID on incidents logged or taken by the default technician, and
        /// written into that field when a seeded incident must already be assigned.
        /// </summary>
        private const string Morgan = "1cc3e89a46bb116ce045650619ea6b8c5cf5fe1ff7";

        [Fact]
        public void ListsOwnAndTeamItemsFromTheFlyoutAndOpensOne()
        {
            Ready();
            // Seeded with a creation time of today at 13:01, so the team list's time column can be
            // checked.
            var unowned = ServiceDeskIncident(("CreatedDateTime", DateTime.Today.AddHours(13).AddMinutes(1).ToString(CultureInfo.GetCultureInfo("en-US"))));
            // For each flyout menu, the heading the list shows first and the heading of the team
            // list its bar item switches to.
            foreach (var (menu, mine, team) in new[]
            {
                ("Approvals", "My approvals", "Teams approvals"),
                ("Tasks", "My tasks", "Team task"),
                ("Work order", "My work orders", "Teams work orders"),
                ("Configuration items", "My configs", "Team config items"),
                ("Incidents", "My incidents", "Teams incidents")
            })
            {
                Flyout(menu);
                // List waits for the heading, which proves each menu opens on the technician's own
                // items.
                List(mine);
                TapItem(team);
                List(team);
            }

            var incidents = List("Teams incidents");
            // The incident was seeded after the first download, so a sync is needed before it can
            // show.
            Refresh(incidents);
            AppHost.WaitFor(() => incidents.ItemsListView.Any(i => i.Description == unowned));
            // The row's time comes from CreatedDateTime, as HH:mm.
            Assert.Equal("13:01", incidents.ItemsListView.Single(i => i.Description == unowned).Time);
            TapItem("My incidents");
            // The seeded incident has no assignee, so it must stay out of the technician's own
            // list.
            Assert.DoesNotContain(List("My incidents").ItemsListView, i => i.Description == unowned);

            Flyout("Configuration items");
            // Only the laptop belongs to this technician.
            Assert.Equal(new[] { "LT-0001" }, List("My configs").ItemsListView.Select(i => i.BusObPublicId));
            TapItem("Team config items");
            var cis = List("Team config items");
            // Subset checks that all three seeded items are among the team's config items, which
            // may hold others as well.
            Assert.Subset(cis.ItemsListView.Select(i => i.BusObPublicId).ToHashSet(), new HashSet<string> { "LT-0001", "PC-0002", "PR-0003" });
            AppHost.Run(() => cis.ItemTapped.Execute(cis.ItemsListView.Single(i => i.BusObPublicId == "PC-0002")));
            // Tapping a config item opens a page whose view model shows that item.
            Assert.Equal("PC-0002", Page<ConfigurationItemViewModel>().FriendlyName);

            Flyout("Incidents");
            TapItem("Teams incidents");
            // Open fails unless the team list still lists the incident and its page opens.
            Open(unowned);
        }

        [Fact]
        public void LogsNewIncidents()
        {
            Ready();
            TapItem("New incident");
            var form = Page<NewIncidentViewModel>();
            // Saving an empty form must report missing fields, the requestor among them.
            AppHost.Run(() => form.Save.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Missing fields") && AppHost.Screen().Contains("Requestor"));
            AppHost.Tap("OK");

            // Pictures added one after another in one visit to the attachments all go up with the incident.
            TapItem("Attachments");
            // The attachments popup is found anywhere on the stack through its view model.
            AppHost.WaitFor(() => Popup<AttachmentNewItemsViewModel>() != null);
            foreach (var (name, width) in new[] { ("gauge.png", 120), ("valve.png", 80) })
            {
                // Each loop writes a picture of its own width into the Camera folder before Use
                // camera is tapped, so each tap picks up a different image.
                TicketActionTests.WriteImage("Camera", name, width, 60);
                AppHost.Run(() => Popup<AttachmentNewItemsViewModel>().OpenAttachment.Execute(null));
                AppHost.Tap("Use camera");
                AppHost.WaitFor(() => AppHost.Screen().Contains("Attachment added / Attachment added to the list"));
                AppHost.Tap("OK");
            }
            // CloseTop closes the attachments popup. The pictures stay with the form until it is
            // saved.
            CloseTop();
            var first = NewIncident("Lee");
            TapItem("New incident");
            // The second incident is logged after the first, with no attachments added.
            var second = NewIncident("Diaz");

            var list = List("My incidents");
            AppHost.WaitFor(() => list.ItemsListView.Count(i => i.Description == first || i.Description == second) == 2);
            // Attachments upload after the incident appears in the list, so the count is polled
            // before the names are compared.
            AppHost.WaitFor(() => AttachmentNames(Server(first)).Count() == 2);
            Assert.Equal(new[] { "gauge.png", "valve.png" }, AppHost.Run(() => AttachmentNames(Server(first))));
            foreach (var (text, customer) in new[] { (first, "Lee"), (second, "Diaz") })
            {
                // The local copy's record id must consist of 42 lowercase hex digits.
                Assert.Matches("^[0-9a-f]{42}$", AppHost.Run(() => Local(text)).BusObRecId);
                var stored = AppHost.Run(() => Server(text));
                Assert.Equal(text + " in room 101", stored.ReadFieldInformation("Description"));
                Assert.Equal(Morgan, stored.ReadFieldInformation("AssignedToID"));
                Assert.Equal(customer, AppHost.Run(() => CustomerOf(stored)).LastName);
                Assert.Equal("Phone", stored.ReadFieldInformation("CallSource"));
                Assert.Equal("Laptop repair", stored.ReadFieldInformation("Subcategory"));
                // Priority is not set in the form. It must still come back non-empty after saving.
                Assert.NotEmpty(stored.ReadFieldInformation("Priority"));
            }

            // Every upload went through, so the local upload queue is empty.
            Assert.Empty(AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjectUploadModel>().ToList()));
        }

        [Fact]
        public void TakesOwnershipAndMovesIncidentsThroughTheirStatuses()
        {
            Ready();
            var unowned = ServiceDeskIncident();
            var teamless = ServiceDeskIncident();
            // Logged in the app, so it already belongs to this technician.
            var own = Log();

            TapItem("Teams incidents");
            Refresh(List("Teams incidents"));
            var incident = Open(unowned);
            // On an incident nobody owns, the status icon first asks whether to take ownership.
            AppHost.Run(() => incident.StatusTapped.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Take ownership"));
            AppHost.Tap("YES");
            // Taking ownership asks for a team, and the server must then hold the picked team.
            Pick<LookupTableListItem>(t => t.LookupTableItem == "DEMO TEAM");
            // Choose waits for the status selector that follows the team pick.
            Choose("Accept on site", unowned, "Accept on Site");
            Move(incident, "Drive to site", unowned, "Drive to Site");
            Move(incident, "Arrive on site", unowned, "Arrive on Site");
            Move(incident, "In progress", unowned, "In Progress");
            var taken = AppHost.Run(() => Server(unowned));
            Assert.Equal(Morgan, taken.ReadFieldInformation("AssignedToID"));
            Assert.Equal("DEMO TEAM", taken.ReadFieldInformation("AssignedTeam"));

            Flyout("Incidents");
            incident = Open(own);
            StatusSelector(incident);
            // For a new incident the technician owns, only the two accept statuses can be tapped
            // in the selector.
            Assert.Equal(new[] { "Accept on site", "Accept remote" }, AppHost.Run(() => Enabled(PopupNavigation.Instance.PopupStack.Last()).ToArray()));
            Choose("Accept remote", own, "Accept Remote");
            Move(incident, "In progress", own, "In Progress");

            // A technician in no team takes ownership; the incident keeps its team.
            Flyout("Incidents");
            TapItem("Teams incidents");
            incident = Open(teamless);
            // Emptying the user's teams on the UI thread makes the next ownership take no team
            // pick, so Choose follows YES directly.
            AppHost.Run(() => StaticData.Instance.ActiveUser.Teams.Clear());
            AppHost.Run(() => incident.StatusTapped.Execute(null));
            AppHost.Tap("YES");
            Choose("Accept on site", teamless, "Accept on Site");
            taken = AppHost.Run(() => Server(teamless));
            // The incident keeps the team it was seeded with.
            Assert.Equal((Morgan, "1st Level Support"), (taken.ReadFieldInformation("AssignedToID"), taken.ReadFieldInformation("AssignedTeam")));
        }

        [Fact]
        public void PendsAnIncident()
        {
            Ready();
            var text = Log();
            var incident = InProgress(text);
            StatusSelector(incident);
            // Tapping Pending must raise SubPage on the UI thread, which swaps in the pend form.
            AppHost.RaisesOnUiThread(incident, nameof(incident.SubPage), () => TapItem("Pending"));
            AppHost.WaitFor(() => incident.PendEnabled && !PopupNavigation.Instance.PopupStack.Any());
            AppHost.Run(() => incident.Pend.Execute(null));
            // First attempt: a date three days ahead but no reason, which is refused.
            PickDate(DateTime.Today.AddDays(3));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Pending reason missing"));
            AppHost.Tap("OK");
            AppHost.Run(() => incident.OpenPendingReason.Execute(null));
            Pick<LookupTableListItem>(r => r.LookupTableItem == "Awaiting Parts");
            AppHost.Run(() => incident.PendingDescription = "Waiting for a new fuser");

            AppHost.Run(() => incident.Pend.Execute(null));
            // Today is refused as a review date, while three days ahead is accepted below.
            PickDate(DateTime.Today);
            AppHost.WaitFor(() => AppHost.Screen().Contains("Date incorrect"));
            AppHost.Tap("OK");
            AppHost.Run(() => incident.Pend.Execute(null));
            PickDate(DateTime.Today.AddDays(3));

            var stored = Stored(text, "Status", "Pending");
            Assert.Equal("Awaiting Parts", stored.ReadFieldInformation("PendingReason"));
            Assert.Equal("Waiting for a new fuser", stored.ReadFieldInformation("PendingDescription"));
            // Only the date part of the stored deadline is compared, since the time stored with it
            // is not fixed.
            Assert.Equal(DateTime.Today.AddDays(3), DateTime.Parse(stored.ReadFieldInformation("ReviewByDeadline")).Date);
        }

        [Fact]
        public void ResolvesAnIncident()
        {
            Ready();
            var text = Log();
            // InProgress brings the incident to In Progress, then Resolving opens the resolve
            // form.
            var incident = Resolving(InProgress(text));
            // The resolve checks come in order: a cause first, then a closure description.
            AppHost.Run(() => incident.Resolve.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Select cause / Select cause."));
            AppHost.Tap("OK");
            AppHost.Run(() => incident.OpenResolutionCause.Execute(null));
            Pick<LookupTableListItem>(r => r.LookupTableItem == "Hardware Failure");

            AppHost.Run(() => incident.Resolve.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Closure description missing"));
            AppHost.Tap("OK");
            AppHost.Run(() =>
            {
                incident.Billable = true;
                incident.CloseDescription = "Replaced the fuser";
                incident.Resolve.Execute(null);
            });

            var stored = Stored(text, "Status", "Resolved");
            Assert.Equal("Hardware Failure", stored.ReadFieldInformation("Cause"));
            Assert.Equal("Replaced the fuser", stored.ReadFieldInformation("CloseDescription"));
            // The server returns the flag as the text True.
            Assert.Equal("True", stored.ReadFieldInformation("Billable"));
        }

        [Fact]
        public void IncidentWithOpenTasksIsNotResolved()
        {
            Ready();
            // Seeded already In Progress and assigned to this technician, with HasNoOpenTasks
            // False, so resolving must be refused.
            var text = ServiceDeskIncident(("AssignedTo", "Alex Morgan"), ("AssignedToID", Morgan), ("Status", "In Progress"), ("HasNoOpenTasks", "False"));
            // A sync brings the seeded incident into the list shown.
            Refresh(Page<MainScreenViewModel>());
            var incident = Resolving(Open(text));
            AppHost.Run(() =>
            {
                incident.Cause = "Unknown";
                incident.CloseDescription = "Done";
                incident.Resolve.Execute(null);
            });

            AppHost.WaitFor(() => AppHost.Screen().Contains("Tasks incomplete"));
            AppHost.Tap("OK");
            // The device's copy stays at PreResolve and nothing reaches the server.
            Assert.Equal("PreResolve", AppHost.Run(() => incident.Status));
            Assert.Equal("In Progress", AppHost.Run(() => Server(text)).ReadFieldInformation("Status"));
        }

        [Fact]
        public void ReassignsAnIncidentToAnotherUserAndTeam()
        {
            // Logged in as another technician, whose name must stay as owner when the change is
            // declined.
            Ready("srivera");
            var text = Log();
            var incident = Open(text);

            AppHost.Run(() => incident.User.Execute(null));
            AppHost.WaitFor(() => Popup<UserViewModel>() != null);
            AppHost.Run(() => Popup<UserViewModel>().UserTapped.Execute(null));
            AppHost.WaitFor(() => Popup<UserListViewModel>() != null);
            AppHost.Run(() =>
            {
                Popup<UserListViewModel>().SearchText = "Kim";
                Popup<UserListViewModel>().Search.Execute(null);
            });
            // Picking the user opens a team list, from which the team is picked.
            Pick<UserInfo>(u => u.LastName == "Kim");
            Pick<Team>(t => t.TeamName == "2nd Level Support");
            AppHost.Tap("SAVE");
            // Declining the confirmation leaves the user popup open and the owner unchanged.
            AppHost.Tap("NO");
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.User.User);
            Assert.Equal("Sam Rivera", AppHost.Run(() => incident.OwnedBy));
            AppHost.Tap("SAVE");
            // The second SAVE, confirmed, uploads the new assignee and team.
            AppHost.Tap("YES");
            AppHost.WaitFor(() => Server(text)?.ReadFieldInformation("AssignedTo") == "Jo Kim" && PopupNavigation.Instance.PopupStack.Last() is Views.User.User);
            AppHost.Run(() => Popup<UserViewModel>().Close.Execute(null));
            Assert.Equal("2nd Level Support", AppHost.Run(() => Server(text)).ReadFieldInformation("AssignedTeam"));

            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any());
            AppHost.Run(() => incident.StatusTapped.Execute(null));
            // The incident now belongs to someone else, so its status can no longer be changed.
            AppHost.WaitFor(() => AppHost.Screen().Contains("You cannot action this task"));
            AppHost.Tap("OK");

            Flyout("Incidents");
            // No longer in this technician's own list, though the team list still shows it after a
            // sync.
            Assert.DoesNotContain(List("My incidents").ItemsListView, i => i.Description == text);
            TapItem("Teams incidents");
            Refresh(List("Teams incidents"));
            Open(text);
        }

        [Fact]
        public void ChangesTheCustomerOfAnIncident()
        {
            Ready();
            var text = Log();
            Open(text);

            TapItem("Customer");
            AppHost.Run(() => Popup<CustomerViewModel>().CustomerTapped.Execute(null));
            AppHost.WaitFor(() => Popup<CustomerListViewModel>() != null);
            // Closing the customer list without picking a customer leaves the customer popup's
            // save hidden.
            AppHost.Run(() => Popup<CustomerListViewModel>().Close.Execute(null));
            AppHost.WaitFor(() => Popup<CustomerListViewModel>() == null);
            Assert.False(AppHost.Run(() => Popup<CustomerViewModel>().SaveVisible));

            // Searches for Sales and picks the customer whose last name is Diaz.
            ChooseCustomer("Sales", "Diaz");
            AppHost.WaitFor(() => Server(text) is ReadResponse stored && CustomerOf(stored).LastName == "Diaz");
            CloseTop();
        }

        [Fact]
        public void ChangesTheClassificationOfAnIncident()
        {
            Ready();
            // Seeded with a service already set, so its category picker can open; this
            // classification is later closed without saving.
            var declined = ServiceDeskIncident(("AssignedTo", "Alex Morgan"), ("AssignedToID", Morgan), ("CallSource", "Portal"),
                ("Service", "Email"), ("ServiceID", "868703025a88d53398fc15ca068e6d2b1082cce653"), ("IncidentType", "Incident"));
            var text = ServiceDeskIncident(("AssignedTo", "Alex Morgan"), ("AssignedToID", Morgan), ("CallSource", "Portal"));
            Refresh(Page<MainScreenViewModel>());

            // A classification closed without YES leaves its incident as it was, also when
            // another incident is classified next. A category can be picked for a service that
            // has no priority yet.
            Open(declined);
            TapItem("Classification");
            AppHost.Run(() => Popup<IncidentClassificationViewModel>().OpenCategory.Execute(null));
            Pick<LookupTableListItem>(i => i.LookupTableItem == "Mailbox");
            // Back to the classification popup alone, with the picked category shown, though
            // nothing is saved.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1 && Popup<IncidentClassificationViewModel>()?.Category == "Mailbox");
            // Closing without saving must leave the server record as it was.
            CloseTop();
            Flyout("Incidents");
            Open(text);

            TapItem("Classification");
            AppHost.Run(() => Popup<IncidentClassificationViewModel>().OpenCategory.Execute(null));
            // This incident has no service yet, so opening the category brings up no picker and
            // the classification popup stays the only popup.
            Assert.Single(PopupNavigation.Instance.PopupStack);
            Classify("Email", "Email", "Mailbox", "Mailbox full");

            var stored = Stored(text, "Subcategory", "Mailbox full");
            Assert.Equal("Email", stored.ReadFieldInformation("Service"));
            Assert.Equal("Mailbox", stored.ReadFieldInformation("Category"));
            Assert.Equal("Incident", stored.ReadFieldInformation("IncidentType"));
            // The call source picked in the classification replaces Portal.
            Assert.Equal("Email", stored.ReadFieldInformation("CallSource"));
            // The SLA id is set from the new classification.
            Assert.Equal("174c4768052021262063733724d7a7099a84983af4", stored.ReadFieldInformation("SLAID"));
            Assert.NotEmpty(stored.ReadFieldInformation("Priority"));
            // The declined classification must not have reached the other incident.
            Assert.NotEqual("Mailbox full", AppHost.Run(() => Server(declined)).ReadFieldInformation("Subcategory"));
        }

        [Fact]
        public void LinksAConfigurationItemToAnIncident()
        {
            Ready();
            var text = Log();
            Open(text);

            TapItem("Config item");
            AppHost.WaitFor(() => Popup<CmdbPopUpViewModel>() != null);
            // A name with no match raises a message and then returns to the config item popup.
            SearchConfigItem("ZZ-9999");
            AppHost.WaitFor(() => AppHost.Screen().Contains("No config items found"));
            AppHost.Tap("OK");
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.ConfigurationItem.CMDBPopUp);
            SearchConfigItem("PR-0003");
            // An exact name loads the item straight into the popup, with no result list, so the
            // stack holds one popup.
            AppHost.WaitFor(() => Popup<CmdbPopUpViewModel>().FriendlyName == "PR-0003" && PopupNavigation.Instance.PopupStack.Count == 1);
            AppHost.Run(() => Popup<CmdbPopUpViewModel>().Save.Execute(null));

            // The printer's record id and type id come from the device's config item table.
            var printer = AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Table<ConfigurationItem>().ToList().Single(c => c.FriendlyName == "PR-0003"));
            AppHost.WaitFor(() => Server(text)?.ReadFieldInformation("ConfigItemRecID") == printer.BusObRecId && PopupNavigation.Instance.PopupStack.Last() is Views.ConfigurationItem.CMDBPopUp);
            var linked = AppHost.Run(() => Server(text));
            // Display name, type and type id are all written to the incident with the link.
            Assert.Equal(("PR-0003", "Printer", printer.ConfigurationItemTypeID),
                (linked.ReadFieldInformation("ConfigItemDisplayName"), linked.ReadFieldInformation("ConfigItemType"), linked.ReadFieldInformation("ConfigItemTypeID")));
            AppHost.Run(() => Popup<CmdbPopUpViewModel>().Close.Execute(null));
        }

        [Fact]
        public void ChangeMadeOfflineIsUploadedAtTheNextSync()
        {
            Ready();
            var text = Log();
            var incident = Open(text);
            // While this empty file exists in the device folder, the status change below is stored
            // locally instead of uploaded, as the message and queue checks show.
            var offline = Path.Combine(AppHost.DeviceFolder, "offline");
            File.WriteAllText(offline, string.Empty);
            StatusSelector(incident);
            TapItem("Accept remote");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Has been stored and will be uploaded"));
            AppHost.Tap("OK");
            var queued = AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjectUploadModel>().ToList());
            // Exactly one queued record, carrying the new status.
            Assert.Equal("Accept Remote", Assert.Single(queued).ReadFieldInformation("Status"));

            Flyout("Incidents");
            // A sync while offline leaves the change queued and the server still at New.
            Refresh(List("My incidents"));
            Assert.Single(AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjectUploadModel>().ToList()));
            File.Delete(offline);
            Assert.Equal("New", AppHost.Run(() => Server(text)).ReadFieldInformation("Status"));

            // Back online while the server can't be reached: the change stays queued.
            var endPoint = LanneviaServiceApi.Instance.EndPoint;
            // A wrong endpoint path makes the next sync fail with a general error message.
            LanneviaServiceApi.Instance.EndPoint = endPoint + "missing/";
            var list = List("My incidents");
            AppHost.Run(() => list.RefreshCommand.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("general error"));
            AppHost.Tap("OK");
            // The sync must finish and every popup close before the endpoint is restored,
            // otherwise later requests could still use the wrong path.
            AppHost.WaitFor(() => !StaticData.Instance.ManualUpdateInProgress && !PopupNavigation.Instance.PopupStack.Any());
            LanneviaServiceApi.Instance.EndPoint = endPoint;
            // The failed upload leaves the change queued.
            Assert.Single(AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjectUploadModel>().ToList()));

            Refresh(List("My incidents"));
            // With the server reachable, the sync uploads the change and empties the queue.
            Stored(text, "Status", "Accept Remote");
            Assert.Empty(AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjectUploadModel>().ToList()));
        }

        /// <summary>
        /// A technician logged in on a new device, the first download done and the incident list shown (with the
        /// team's items, as the download leaves it).
        /// </summary>
        private static void Ready(string user = "amorgan")
        {
            // Clears popups left by an earlier test without animation, blocking until they are
            // gone.
            PopupNavigation.Instance.PopAllAsync(false).Wait();
            AppHost.LoginTechnician(user);
            // The two YES taps answer the prompts after login for a new device and its first
            // download.
            AppHost.Tap("YES");
            AppHost.Tap("YES");
            // The first download can take a while, so this wait gets a limit of 120 instead of the
            // default.
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any(), 120);
        }

        /// <summary>
        /// Logs a new incident for Pat Lee from the list's taskbar; returns its short description.
        /// </summary>
        private static string Log()
        {
            TapItem("New incident");
            return NewIncident("Lee");
        }

        /// <summary>
        /// Fills in and saves the new-incident form shown: customer, classification and texts; returns the
        /// short description.
        /// </summary>
        private static string NewIncident(string customer)
        {
            var form = Page<NewIncidentViewModel>();
            var text = "Printer jam " + Guid.NewGuid().ToString("N").Substring(0, 8);
            TapItem("Customer");
            // Searches by last name and picks by the same name.
            ChooseCustomer(customer, customer);
            // Closes the customer popup after its save.
            CloseTop();
            TapItem("Classification");
            // Every incident logged this way gets the same source, service, category and
            // subcategory, which LogsNewIncidents checks on the server.
            Classify("Phone", "Desktop Support", "Hardware", "Laptop repair");
            AppHost.Run(() =>
            {
                form.ShortDescription = text;
                form.Description = text + " in room 101";
                form.Save.Execute(null);
            });
            // Waits for the upload message, so the incident exists on the server when this
            // returns.
            AppHost.WaitFor(() => AppHost.Screen().Contains("Has been successfully uploaded"));
            AppHost.Tap("OK");
            return text;
        }

        /// <summary>
        /// The names of the record's attachments on the server, in order.
        /// </summary>
        private static IEnumerable<string> AttachmentNames(ReadResponse record) =>
            LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectAttachmentsV1(new AttachmentsRequest { BusObId = record.BusObId, BusObRecId = record.BusObRecId })
                .Attachments.Select(a => a.DisplayText).OrderBy(n => n).ToList();

        /// <summary>
        /// An incident of the 1st Level Support team, nobody's unless the fields say so, saved on the server
        /// through the app's connector as the service desk would log it; returns its short description.
        /// </summary>
        private static string ServiceDeskIncident(params (string Name, string Value)[] fields)
        {
            var text = "Heating off " + Guid.NewGuid().ToString("N").Substring(0, 8);
            AppHost.Run(() =>
            {
                // Starts from the incident template stored on the device, so all template fields
                // go into the save.
                var template = SqlDbBase.Instance.DatabaseConnection.Table<TemplateResponse>().ToList().Single(t => t.BusObName == "Incident");
                var request = new SaveRequest { BusObId = template.BusObId, Fields = template.Fields, Persist = true };
                request.SetFieldInformation(text, "ShortDescription");
                request.SetFieldInformation("New", "Status");
                request.SetFieldInformation("1st Level Support", "AssignedTeam");
                // The team id is written together with the team name.
                request.SetFieldInformation("c14f4ccf814be49631113cf864d527cdbff72a6a96", "AssignedTeamID");
                request.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo("en-US")), "CreatedDateTime");
                // Caller fields are set last and override the defaults above; for example, Status
                // In Progress replaces New.
                foreach (var field in fields) request.SetFieldInformation(field.Value, field.Name);
                LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(request);
            });
            return text;
        }

        /// <summary>
        /// On the customer popup: taps the card, searches the customer list and picks the customer, then
        /// saves and confirms.
        /// </summary>
        private static void ChooseCustomer(string search, string lastName)
        {
            AppHost.Run(() => Popup<CustomerViewModel>().CustomerTapped.Execute(null));
            AppHost.WaitFor(() => Popup<CustomerListViewModel>() != null);
            AppHost.Run(() =>
            {
                Popup<CustomerListViewModel>().SearchText = search;
                Popup<CustomerListViewModel>().Search.Execute(null);
            });
            // Pick waits for a list row with this last name, so it also covers the time the search
            // takes.
            Pick<Customer>(c => c.LastName == lastName);
            AppHost.Tap("SAVE");
            AppHost.Tap("YES");
        }

        /// <summary>
        /// On the classification popup: picks source, service, category and subcategory, then saves,
        /// confirms and closes it.
        /// </summary>
        private static void Classify(string source, string service, string category, string subcategory)
        {
            // Pickers run in this order because a category cannot be picked before a service is
            // set.
            var pickers = new (Func<IncidentClassificationViewModel, System.Windows.Input.ICommand>, string)[]
            {
                (c => c.OpenSource, source), (c => c.OpenService, service), (c => c.OpenCategory, category), (c => c.OpenSubCategory, subcategory)
            };
            foreach (var (picker, value) in pickers)
            {
                AppHost.Run(() => picker(Popup<IncidentClassificationViewModel>()).Execute(null));
                // Each value is picked from the lookup list that the matching command opens.
                Pick<LookupTableListItem>(i => i.LookupTableItem == value);
            }

            AppHost.Run(() => Popup<IncidentClassificationViewModel>().Save.Execute(null));
            // YES confirms the save, and CloseTop then closes the classification popup.
            AppHost.Tap("YES");
            CloseTop();
        }

        private static void SearchConfigItem(string text)
        {
            AppHost.Run(() =>
            {
                Popup<CmdbPopUpViewModel>().SearchText = text;
                Popup<CmdbPopUpViewModel>().Search.Execute(null);
            });
        }

        /// <summary>
        /// Opens the incident and moves it to In Progress, accepted remotely.
        /// </summary>
        private static IncidentViewModel InProgress(string text)
        {
            var incident = Open(text);
            // A new incident moves from Accept Remote to In Progress; each step waits for the
            // server.
            Move(incident, "Accept remote", text, "Accept Remote");
            Move(incident, "In progress", text, "In Progress");
            return incident;
        }

        /// <summary>
        /// Chooses Resolved in the status selector and waits for the resolve form.
        /// </summary>
        private static IncidentViewModel Resolving(IncidentViewModel incident)
        {
            StatusSelector(incident);
            TapItem("Resolved");
            // The resolve form is ready once ResolveEnabled is true and no popup remains.
            AppHost.WaitFor(() => incident.ResolveEnabled && !PopupNavigation.Instance.PopupStack.Any());
            return incident;
        }

        /// <summary>
        /// Taps the status icon, then this status, and waits for the server to hold the status.
        /// </summary>
        private static void Move(IncidentViewModel incident, string label, string text, string status)
        {
            StatusSelector(incident);
            Choose(label, text, status);
        }

        private static void StatusSelector(IncidentViewModel incident)
        {
            AppHost.Run(() => incident.StatusTapped.Execute(null));
            // The selector is a popup, so the wait lasts until it sits on top.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is IncidentStatusSelector);
        }

        /// <summary>
        /// Taps this status in the selector once it shows, and waits for the server to hold the status.
        /// </summary>
        private static void Choose(string label, string text, string status)
        {
            // Waits in case the selector opens only after an earlier dialog closes, as after
            // taking ownership.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is IncidentStatusSelector);
            TapItem(label);
            // Returns only once the server holds the new status and the app has closed every
            // popup.
            Stored(text, "Status", status);
        }

        /// <summary>
        /// The labels of the status items a user can tap under this element.
        /// </summary>
        private static IEnumerable<string> Enabled(Element element)
        {
            // Walks the tree depth-first and yields only enabled status items, in layout order.
            if (element is StatusItem item && item.IsEnabled) yield return item.Label;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var label in Enabled(child))
                    yield return label;
        }

        /// <summary>
        /// Taps the date on the calendar popup twice, as the calendar asks.
        /// </summary>
        private static void PickDate(DateTime date)
        {
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Popup.Calender);
            AppHost.Run(() =>
            {
                // The first calendar in the calendar popup's tree.
                var calendar = Find<XamForms.Controls.Calendar>(PopupNavigation.Instance.PopupStack.Last(), c => true);
                for (var tap = 0; tap < 2; tap++)
                {
                    calendar.SelectedDate = date;
                    calendar.DateCommand.Execute(date);
                }
            });
        }

        /// <summary>
        /// The local copy of the incident with this short description (call it on the UI thread).
        /// </summary>
        private static ReadResponse Local(string text) =>
            SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().ToList().Single(r => r.ReadFieldInformation("ShortDescription") == text);

        /// <summary>
        /// The server's record of the incident, read through the app's connector (on the UI thread, as Local);
        /// null while an upload of the app renews the token.
        /// </summary>
        private static ReadResponse Server(string text)
        {
            var row = Local(text);
            // The server is asked for the record with the local copy's ids, so Server needs the
            // incident to be on the device first.
            return LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(row.BusObId, row.BusObRecId);
        }

        /// <summary>
        /// Waits for the server to hold this value and the app to finish uploading; returns the record.
        /// </summary>
        private static ReadResponse Stored(string text, string field, string value)
        {
            // The null check covers a missing server result, and the empty popup stack waits out
            // the upload's own dialogs.
            AppHost.WaitFor(() => Server(text)?.ReadFieldInformation(field) == value && !PopupNavigation.Instance.PopupStack.Any());
            return AppHost.Run(() => Server(text));
        }

        /// <summary>
        /// The local customer record of the incident's requestor (call it on the UI thread, as Local).
        /// </summary>
        private static Customer CustomerOf(ReadResponse incident) =>
            SqlDbBase.Instance.DatabaseConnection.Table<Customer>().ToList().Single(c => c.BusObRecId == incident.ReadFieldInformation("CustomerRecID"));

        /// <summary>
        /// Opens the incident with this short description from the list shown.
        /// </summary>
        private static IncidentViewModel Open(string text)
        {
            var list = Page<MainScreenViewModel>();
            // Waits until the list has a row with this description, since lists fill after syncs.
            AppHost.WaitFor(() => list.ItemsListView?.Any(i => i.Description == text) == true);
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemsListView.Single(i => i.Description == text)));
            // Waits for the incident page bound to this description, so the page of an incident
            // opened earlier is not returned.
            AppHost.WaitFor(() => (Shell.Current.CurrentPage.BindingContext as IncidentViewModel)?.ShortDescription == text);
            return Page<IncidentViewModel>();
        }

        private static void Flyout(string label)
        {
            AppHost.Run(() =>
            {
                // Technician flyout items sit on the shell's own binding context.
                var shell = (ShellViewModel)Shell.Current.BindingContext;
                shell.ItemTapped.Execute(shell.ItemsListView.Single(f => f.Label == label));
            });
        }

        /// <summary>
        /// Waits for the main screen to show the list with this heading.
        /// </summary>
        private static MainScreenViewModel List(string heading)
        {
            // Waits on the heading, since the same view model type serves every list.
            AppHost.WaitFor(() => (Shell.Current.CurrentPage.BindingContext as MainScreenViewModel)?.Heading == heading);
            return Page<MainScreenViewModel>();
        }

        /// <summary>
        /// Pulls the list down to sync, and waits for the sync to end.
        /// </summary>
        private static void Refresh(MainScreenViewModel list)
        {
            AppHost.Run(() => list.RefreshCommand.Execute(null));
            // The sync has ended when the update flag is cleared and its popups are closed.
            AppHost.WaitFor(() => !StaticData.Instance.ManualUpdateInProgress && !PopupNavigation.Instance.PopupStack.Any());
        }

        /// <summary>
        /// Waits for the shell to show a page whose view model is a T, and returns that view model.
        /// </summary>
        private static T Page<T>() where T : class
        {
            AppHost.WaitFor(() => Shell.Current?.CurrentPage?.BindingContext is T);
            return AppHost.Run(() => (T)Shell.Current.CurrentPage.BindingContext);
        }

        /// <summary>
        /// The view model of this type on the popup stack, the topmost first; null when none shows one.
        /// </summary>
        private static T Popup<T>() where T : class
        {
            // Searches the popups from the top down, looking in each popup's tree for an element
            // bound to a T.
            return PopupNavigation.Instance.PopupStack.Reverse().Select(p => Find<Element>(p, e => e.BindingContext is T)?.BindingContext as T)
                .FirstOrDefault(vm => vm != null);
        }

        private static TElement Find<TElement>(Element element, Func<TElement, bool> match) where TElement : Element
        {
            // Depth-first, the element itself before its children; returns null when nothing
            // matches.
            if (element is TElement found && match(found)) return found;
            return ((IElementController)element).LogicalChildren.Select(child => Find(child, match)).FirstOrDefault(inner => inner != null);
        }

        /// <summary>
        /// Taps the enabled taskbar or status item with this label on the topmost popup that has one, else on
        /// the page.
        /// </summary>
        private static void TapItem(string label)
        {
            AppHost.WaitFor(() =>
            {
                // Matches a task bar item or a status item by label.
                Func<View, bool> match = v => (v as TaskBarItem)?.Label == label || (v as StatusItem)?.Label == label;
                // Searches popups from the top down, then falls back to the shell page.
                var item = PopupNavigation.Instance.PopupStack.Reverse().Select(p => Find(p, match)).FirstOrDefault(v => v != null)
                           ?? Find(Shell.Current.CurrentPage, match);
                if (item == null) return false;
                // A disabled item fails the test at once instead of waiting.
                Assert.True(item.IsEnabled, label + " is not enabled");
                // Fires the item's first tap recognizer, as a user's tap would.
                item.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(item);
                return true;
            });
        }

        /// <summary>
        /// Taps the first matching row of a list on the topmost popup.
        /// </summary>
        private static void Pick<T>(Func<T, bool> match)
        {
            AppHost.WaitFor(() =>
            {
                var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
                // Only the topmost popup is searched, and the list must already hold a matching
                // row, so the wait also covers loading and search results.
                var list = top == null ? null : Find<ListView>(top, l => l.ItemsSource?.OfType<T>().Any(match) == true);
                var rows = list?.ItemsSource.Cast<object>().ToList();
                // Taps by the row's index within the full item list.
                list?.NotifyRowTapped(rows.IndexOf(rows.OfType<T>().First(match)), null);
                return list != null;
            });
        }

        /// <summary>
        /// Closes the picker popup on top once the dialogs and progress above it are gone.
        /// </summary>
        private static void CloseTop()
        {
            // Waits until the top popup is a BasePopUpPage, a picker popup and not a dialog or
            // progress popup.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Popup.BasePopUpPage);
            AppHost.Run(() => ((Views.Popup.BasePopUpPage)PopupNavigation.Instance.PopupStack.Last()).Close.Execute(null));
        }
    }
}
