/*
 * Checks the task screens of the technician app: taking ownership, status changes, hold and close
 * with their reason and code pickers, reassignment, the parent incident's details, mail and phone
 * to owners, and the refusal messages. NewTask puts a parent incident and a task on the server
 * through the connector, Steps.Ready logs in on a new device with the database imported, and
 * Steps.Open refreshes a flyout list and opens a task by its title. Actions go through the status
 * selector and popup pickers, and Steps.Server polls the server until the record reaches the
 * expected state and no upload popup remains. Mail and phone launches are read back from
 * launches.txt in the device folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace iService.Tests
{
    public class TaskTests
    {
        /// <summary>
        /// Team id written with the team name 1st Level Support on every task NewTask creates.
        /// </summary>
        private const string FirstLevel = "c14f4ccf814be49631113cf864d527cdbff72a6a96";
        /// <summary>
        /// Owner id NewTask writes on each parent incident; also the owner of a colleague's task
        /// and the id a reassignment must set.
        /// </summary>
        private const string SamRivera = "0250fd00aa0274b4a0f833d24d047318cb98dac364";

        [Fact]
        public void TechnicianTakesOwnershipAndStartsTask()
        {
            var app = Steps.Ready();
            // Two unowned tasks: one for the team picker case, one for a technician without teams.
            var (title, recId) = NewTask(null, null);
            var (teamless, teamlessId) = NewTask(null, null);
            // Unowned tasks are reached through the team list, hence team set to true.
            var task = Steps.Open<TaskViewModel>(app, "Tasks", title, true);

            // Tapping the status of an unowned task asks first whether to take ownership.
            AppHost.Run(() => task.StatusTapped.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Take ownership"));
            AppHost.Tap("YES");
            // With teams on the user, taking ownership opens a team picker before the status is
            // set.
            Steps.Pick<LookupTableListItem>(team => team.LookupTableItem == "DEMO TEAM");
            Steps.TapStatus("Acknowledged");
            // Polls until the server shows Acknowledged and no upload popup is left.
            var saved = Steps.Server("Task", recId, r => r.ReadFieldInformation("Status") == "Acknowledged");
            Assert.Equal(AppHost.Run(() => StaticData.Instance.ActiveUser.RecordId), saved.ReadFieldInformation("AssignedToID"));
            Assert.Equal("DEMO TEAM", saved.ReadFieldInformation("AssignedTeam"));

            AppHost.Run(() => task.StatusTapped.Execute(null));
            // Checks that choosing In progress raises a SubPage change on the UI thread.
            AppHost.RaisesOnUiThread(task, nameof(task.SubPage), () => Steps.TapStatus("In progress"));
            // The selector's label is "In progress" while the server stores "In Progress".
            Steps.Server("Task", recId, r => r.ReadFieldInformation("Status") == "In Progress");

            // A technician in no team takes ownership; the task keeps its team.
            task = Steps.Open<TaskViewModel>(app, "Tasks", teamless, true);
            // With the cached user's teams cleared, no team picker is expected and the task keeps
            // its 1st Level Support team.
            AppHost.Run(() => StaticData.Instance.ActiveUser.Teams.Clear());
            AppHost.Run(() => task.StatusTapped.Execute(null));
            AppHost.Tap("YES");
            Steps.TapStatus("Acknowledged");
            var kept = Steps.Server("Task", teamlessId, r => r.ReadFieldInformation("Status") == "Acknowledged");
            // The owner must be the same user as on the first task.
            Assert.Equal((saved.ReadFieldInformation("AssignedToID"), "1st Level Support"), (kept.ReadFieldInformation("AssignedToID"), kept.ReadFieldInformation("AssignedTeam")));
        }

        [Fact]
        public void TechnicianPutsTaskOnHold()
        {
            var app = Steps.Ready();
            var me = AppHost.Run(() => StaticData.Instance.ActiveUser.RecordId);
            var (title, recId) = NewTask(me, "Alex Morgan", "In Progress");
            // A second owned task in the same state, so the list holds more than the one opened.
            NewTask(me, "Alex Morgan", "In Progress");
            // Owned tasks are found in the default list, so no team flag.
            var task = Steps.Open<TaskViewModel>(app, "Tasks", title);

            AppHost.Run(() => task.StatusTapped.Execute(null));
            Steps.TapStatus("On hold");
            // The hold controls are enabled once On hold is chosen.
            AppHost.WaitFor(() => task.HoldEnabled);
            AppHost.Run(() => task.OpenHoldReason.Execute(null));
            // Typing part of a reason narrows the list to it.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Any() && Steps.Find<CustomSearch>(PopupNavigation.Instance.PopupStack.Last()) != null);
            // Typing "parts" into the picker's search must narrow the list to exactly one reason.
            AppHost.Run(() => Steps.Find<CustomSearch>(PopupNavigation.Instance.PopupStack.Last()).Text = "parts");
            AppHost.WaitFor(() => Steps.Find<ListView>(PopupNavigation.Instance.PopupStack.Last()).ItemsSource.Cast<LookupTableListItem>()
                .Select(reason => reason.LookupTableItem).SequenceEqual(new[] { "Waiting for Parts" }));
            Steps.Pick<LookupTableListItem>(reason => reason.LookupTableItem == "Waiting for Parts");
            AppHost.Run(() => task.Hold.Execute(null));

            // The condition only waits for the status to leave In Progress, so a wrong status
            // fails the assert below rather than timing out.
            var saved = Steps.Server("Task", recId, r => r.ReadFieldInformation("Status") != "In Progress");
            Assert.Equal("On Hold", saved.ReadFieldInformation("Status"));
            Assert.Equal("Waiting for Parts", saved.ReadFieldInformation("HoldReason"));
            // The hold sub page is shown and all popups are closed before the task is resumed.
            AppHost.WaitFor(() => task.SubPage is Views.Tasks.TaskHold && !PopupNavigation.Instance.PopupStack.Any());
            AppHost.Run(() => task.StatusTapped.Execute(null));
            Steps.TapStatus("In progress");
            // Resuming must also clear the hold reason to an empty string.
            Steps.Server("Task", recId, r => r.ReadFieldInformation("Status") == "In Progress" && r.ReadFieldInformation("HoldReason") == string.Empty);
        }

        [Fact]
        public void TechnicianClosesTaskAndHandsOneBackToATeam()
        {
            var app = Steps.Ready();
            var me = AppHost.Run(() => StaticData.Instance.ActiveUser.RecordId);
            var (closeTitle, closeId) = NewTask(me, "Alex Morgan", "In Progress");
            var (handTitle, handId) = NewTask(me, "Alex Morgan", "In Progress");

            var task = Steps.Open<TaskViewModel>(app, "Tasks", closeTitle);
            // Close picks the code and fills the details before running the close command.
            Close(task, "Completed", "Fuser replaced");
            var closed = Steps.Server("Task", closeId, r => r.ReadFieldInformation("Status") == "Closed");
            Assert.Equal("Completed", closed.ReadFieldInformation("CloseCode"));
            Assert.Equal("Fuser replaced", closed.ReadFieldInformation("CompletionDetails"));

            task = Steps.Open<TaskViewModel>(app, "Tasks", handTitle);
            Close(task, "Reassigned", "Needs a second look");
            // The Reassigned code opens a team picker for the team the task goes back to.
            Steps.Pick<LookupTableListItem>(team => team.LookupTableItem == "2nd Level Support");
            // A hand-back resets the status to New, clears the owner and sets the chosen team's id
            // and name.
            var handed = Steps.Server("Task", handId, r => r.ReadFieldInformation("Status") == "New");
            Assert.Equal(string.Empty, handed.ReadFieldInformation("AssignedToID"));
            Assert.Equal("76e3df9d14f0c4c9cdb276af2848a736f70cdd3349", handed.ReadFieldInformation("AssignedTeamID"));
            Assert.Equal("2nd Level Support", handed.ReadFieldInformation("AssignedTeam"));
        }

        [Fact]
        public void TechnicianReassignsTaskAndContactsItsOwner()
        {
            var app = Steps.Ready();
            var me = AppHost.Run(() => StaticData.Instance.ActiveUser.RecordId);
            // Extra fields come ahead of NewTask's own list; TrackTime True is expected to show as
            // YES.
            var (title, recId) = NewTask(me, "Alex Morgan", "In Progress", ("Supplier", "Acme Parts"), ("Cost", "42.50"), ("TimeSpent", "1.5"),
                ("TrackTime", "True"));
            NewTask(me, "Alex Morgan");
            var task = Steps.Open<TaskViewModel>(app, "Tasks", title);

            // Information opens a popup whose texts are checked one by one.
            Steps.TapTaskBar(task, "Information");
            var popup = AppHost.Run(() => PopupNavigation.Instance.PopupStack.Last());
            foreach (var text in new[] { "Alex Morgan", "1st Level Support", "Acme Parts", "42.50", "1.5", "YES" })
                Assert.True(Steps.Shows(popup, text), text + " is not shown");

            // The first person selector on the popup; TapView also asserts it is enabled.
            Steps.TapView<PersonSelector>(p => true);
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Last() is Views.User.UserList);
            AppHost.Run(() =>
            {
                var users = (UserListViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
                // Choosing a user from the list reassigns the task to that user's id.
                users.ItemTapped.Execute(users.ItemSource.First(u => u.FullName == "Sam Rivera"));
            });
            var saved = Steps.Server("Task", recId, r => r.ReadFieldInformation("AssignedToID") == SamRivera);
            // The task's team follows the new owner, and the user list must be closed.
            Assert.Equal("Facilities Dispatch", saved.ReadFieldInformation("AssignedTeam"));
            Assert.DoesNotContain(AppHost.Run(() => PopupNavigation.Instance.PopupStack.ToList()), p => p is Views.User.UserList);

            AppHost.Run(() => task.OpenTaskMail.Execute(null));
            // Launch entries are tab-separated; the mail goes to the owner's address.
            AppHost.WaitFor(() => Steps.Launches().Contains("Email\tto=srivera@company.example"));
            AppHost.Run(() => task.OpenTaskPhone.Execute(null));
            // Answer is retried until the platform takes the number, after which the dialer launch
            // is logged.
            AppHost.WaitFor(() => Host.HostPlatform.Answer("+1 555 0101"));
            AppHost.WaitFor(() => Steps.Launches().Contains("PhoneDialer\tnumber=+1 555 0101"));
        }

        [Fact]
        public void TechnicianViewsTaskParentAndContactsItsOwner()
        {
            var app = Steps.Ready();
            var me = AppHost.Run(() => StaticData.Instance.ActiveUser.RecordId);
            var (title, recId) = NewTask(me, "Alex Morgan");
            // A second task of the same parent.
            var first = Steps.Server("Task", recId, r => true);
            var sibling = "Task " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The sibling copies the status, team, owner and every parent field, with its own
            // title.
            Steps.Save("Task", new[] { "Status", "AssignedTeam", "AssignedTeamID", "AssignedToID", "AssignedTo", "ParentRecID", "ParentTypeID", "ParentTypeName", "ParentPublicID" }
                .Select(n => (n, first.ReadFieldInformation(n))).Append(("Title", sibling)).ToArray());
            var task = Steps.Open<TaskViewModel>(app, "Tasks", title);

            Steps.TapTaskBar(task, "Parent");
            var popup = AppHost.Run(() => PopupNavigation.Instance.PopupStack.Last());
            // The Parent popup shows the incident's owner, team and short description.
            Assert.True(Steps.Shows(popup, "Sam Rivera") && Steps.Shows(popup, "Facilities Dispatch") && Steps.Shows(popup, "Parent of " + title));
            Assert.True(Steps.Shows(popup, "Parent Incident " + task.ParentPublicID));
            // The parent's description has no HTML: its plain text is shown.
            AppHost.Run(() => task.ShowHtml.Execute(null));
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Last() is Views.Popup.HtmlView);
            Assert.Equal("Printer jams on every page", AppHost.Run(() => ((HtmlWebViewSource)Steps.Find<WebView>(PopupNavigation.Instance.PopupStack.Last()).Source).Html));
            // Closes the HTML view so the task bar can be used again.
            AppHost.Run(() => PopupNavigation.Instance.PopAsync());

            AppHost.Run(() => task.OpenParentMail.Execute(null));
            // The subject is the parent's public id followed by its short description.
            AppHost.WaitFor(() => Steps.Launches().Contains("Email\tto=srivera@company.example\tsubject=" + task.ParentPublicID + " Parent of " + title));
            AppHost.Run(() => task.OpenParentPhone.Execute(null));
            AppHost.WaitFor(() => Host.HostPlatform.Answer("+1 555 0201"));
            AppHost.WaitFor(() => Steps.Launches().Contains("PhoneDialer\tnumber=+1 555 0201"));

            // All popups are closed before the sibling is opened.
            AppHost.Run(() => PopupNavigation.Instance.PopAllAsync());
            task = Steps.Open<TaskViewModel>(app, "Tasks", sibling);
            Steps.TapTaskBar(task, "Parent");
            // The sibling shows the same parent, found through the copied parent fields.
            Assert.True(Steps.Shows(AppHost.Run(() => PopupNavigation.Instance.PopupStack.Last()), "Parent of " + title));
        }

        [Fact]
        public void OnlyTheOwnerActsOnATaskAndHoldAndCloseNeedTheirFields()
        {
            var app = Steps.Ready();
            var me = AppHost.Run(() => StaticData.Instance.ActiveUser.RecordId);
            // Owned by someone else, so it is reached through the team list.
            var (colleagues, _) = NewTask(SamRivera, "Sam Rivera");
            var (mine, recId) = NewTask(me, "Alex Morgan", "In Progress");

            var task = Steps.Open<TaskViewModel>(app, "Tasks", colleagues, true);
            AppHost.Run(() => task.StatusTapped.Execute(null));
            // A status tap on another user's task is refused with a message.
            Steps.Dismiss("You cannot action this task");

            task = Steps.Open<TaskViewModel>(app, "Tasks", mine);
            AppHost.Run(() => task.StatusTapped.Execute(null));
            Steps.TapStatus("On hold");
            AppHost.WaitFor(() => task.HoldEnabled);
            // Hold without a reason is refused.
            AppHost.Run(() => task.Hold.Execute(null));
            Steps.Dismiss("Hold reason missing");

            AppHost.Run(() => task.StatusTapped.Execute(null));
            Steps.TapStatus("Closed");
            AppHost.WaitFor(() => task.CloseEnabled);
            // Close without a code is refused; after picking a code, an empty completion detail is
            // refused next.
            AppHost.Run(() => task.Closed.Execute(null));
            Steps.Dismiss("Closure code missing");
            AppHost.Run(() => task.OpenCloseCode.Execute(null));
            Steps.Pick<LookupTableListItem>(code => code.LookupTableItem == "Completed");
            AppHost.Run(() => task.Closed.Execute(null));
            Steps.Dismiss("Completion details empty");
            // None of the refused actions changed the server status.
            Assert.Equal("In Progress", Steps.Server("Task", recId, r => true).ReadFieldInformation("Status"));
        }

        [Fact]
        public void MailAndCallNeedTheOwnersDetails()
        {
            var app = Steps.Ready();
            var (unowned, _) = NewTask(null, null);
            // A random owner id that matches no user, so the owner's details cannot be found.
            var (stranger, _) = NewTask(Guid.NewGuid().ToString("N"), "Former colleague");

            var task = Steps.Open<TaskViewModel>(app, "Tasks", unowned, true);
            AppHost.Run(() => task.OpenTaskMail.Execute(null));
            // With no owner, mail and phone each show their own message.
            Steps.Dismiss("Owner details not available");
            AppHost.Run(() => task.OpenTaskPhone.Execute(null));
            Steps.Dismiss("Phone error");

            task = Steps.Open<TaskViewModel>(app, "Tasks", stranger, true);
            AppHost.Run(() => task.OpenTaskMail.Execute(null));
            Steps.Dismiss("Email failed");
            AppHost.Run(() => task.OpenTaskPhone.Execute(null));
            Steps.Dismiss("Calling failed");
            // No mail launch is logged by either refusal.
            Assert.DoesNotContain("Email", Steps.Launches());
        }

        private static void Close(TaskViewModel task, string code, string details)
        {
            // The status is set to Closed first; the code picker opens only once the close
            // controls are enabled.
            AppHost.Run(() => task.StatusTapped.Execute(null));
            Steps.TapStatus("Closed");
            AppHost.WaitFor(() => task.CloseEnabled);
            AppHost.Run(() => task.OpenCloseCode.Execute(null));
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Any());
            // The open popup must be the close code picker.
            Assert.True(Steps.Shows(AppHost.Run(() => PopupNavigation.Instance.PopupStack.Last()), "Close code"));
            Steps.Pick<LookupTableListItem>(item => item.LookupTableItem == code);
            AppHost.Run(() =>
            {
                // The details are set and the close run in one call on the app's thread.
                task.CompletionDetails = details;
                task.Closed.Execute(null);
            });
        }

        /// <summary>
        /// A task of the 1st Level Support team under a new incident of Sam Rivera's, owned by the
        /// given user (none when null); its title is new.
        /// </summary>
        private static (string Title, string RecId) NewTask(string ownerId, string owner, string status = "New", params (string, string)[] more)
        {
            // A new title on each call, also used in the parent's short description so the parent
            // can be checked.
            var title = "Task " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var incidentId = Steps.BusObId("Incident");
            // The parent incident is owned by the fixed owner id, with its mail address set for
            // the mail tests.
            var incident = Steps.Save("Incident", ("ShortDescription", "Parent of " + title), ("Description", "Printer jams on every page"),
                ("Status", "In Progress"), ("AssignedTo", "Sam Rivera"), ("AssignedToID", SamRivera), ("AssignedTeam", "Facilities Dispatch"),
                ("OwnedByEmail", "srivera@company.example"));
            // The more fields come first in the list; the parent fields link the task to the
            // incident just saved.
            var recId = Steps.Save("Task", more.Concat(new[]
            {
                ("Title", title), ("Description", "Replace the fuser"), ("Status", status), ("AssignedTeam", "1st Level Support"), ("AssignedTeamID", FirstLevel),
                ("AssignedToID", ownerId ?? string.Empty), ("AssignedTo", owner ?? string.Empty),
                ("ParentRecID", incident.BusObRecId), ("ParentTypeID", incidentId), ("ParentTypeName", "Incident"), ("ParentPublicID", incident.BusObPublicId)
            }).ToArray());
            // Returns the title for finding the task in lists and the record id for server reads.
            return (title, recId.BusObRecId);
        }
    }

    /// <summary>
    /// The steps the task, approval and configuration item tests share: a technician ready to work,
    /// records put on the server as another user of it would, and the taps on lists and pickers.
    /// </summary>
    internal static class Steps
    {
        /// <summary>
        /// amorgan logged in on a new device, with the database imported and no initial download.
        /// </summary>
        public static App Ready()
        {
            // Popups a failed test left open are not on the new device; an upload still running
            // is let finish first.
            Host.HostPlatform.Init();
            // Waits up to 100 rounds of 100 ms for any running upload popup to close.
            for (var i = 0; i < 100 && AppHost.Run(Uploading); i++) Task.Delay(100).Wait();
            // Popups left by a failed test are closed before the new login.
            AppHost.Run(() => PopupNavigation.Instance.PopAllAsync());
            var app = AppHost.LoginTechnician();
            AppHost.WaitFor(() => AppHost.Screen().Contains("Do you want to set up the local database now?"));
            AppHost.Tap("YES");
            // The database setup may take longer, so this prompt is waited on with a limit of 120.
            AppHost.WaitFor(() => AppHost.Screen().Contains("Do you want to download your items now?"), 120);
            AppHost.Tap("NO");
            // Declining the download leaves the setup popups to close before the app is used.
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any(), 60);
            return app;
        }

        /// <summary>
        /// Reads the id from the local Summary table, so the database must already be set up.
        /// </summary>
        public static string BusObId(string name) => SqlDbBase.Instance.DatabaseConnection.Table<Summary>().First(s => s.Name == name).BusObId;

        /// <summary>
        /// Creates a record on the server through the app's connector.
        /// </summary>
        public static SaveResponse Save(string name, params (string Name, string Value)[] fields) =>
            LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest
            {
                BusObId = BusObId(name),
                Fields = fields.Select(f => new FieldTemplateItem { Name = f.Name, Value = f.Value, Dirty = true }).ToList()
            });

        /// <summary>
        /// An activity popup on the stack is taken as an upload still running.
        /// </summary>
        private static bool Uploading() => PopupNavigation.Instance.PopupStack.OfType<Views.Popup.ActivityPopup>().Any();

        /// <summary>
        /// Waits until the server's record meets the condition and the app has done uploading, and
        /// gives the record.
        /// </summary>
        public static ReadResponse Server(string name, string recId, Func<ReadResponse, bool> condition)
        {
            // Polls for up to 30 seconds, once every 100 ms.
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                var record = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(BusObId(name), recId);
                // The record is returned only once the condition holds and no upload is running.
                if (record != null && condition(record) && !AppHost.Run(Uploading)) return record;
                // The timeout message carries the screen's text to show where the app stopped.
                if (DateTime.UtcNow > until) throw new TimeoutException("The server's record did not change: " + AppHost.Run(AppHost.Screen));
                Task.Delay(100).Wait();
            }
        }

        /// <summary>
        /// Opens a flyout list (the team list when asked), pulls it to refresh, and taps the row
        /// with the description or id; gives the view model of the page that opens.
        /// </summary>
        public static T Open<T>(App app, string menu, string description, bool team = false)
        {
            var shell = AppHost.Run(() => (ShellViewModel)app.MainPage.BindingContext);
            AppHost.Run(() => shell.ItemTapped.Execute(shell.ItemsListView.First(f => f.Label == menu)));
            // The list page is ready once its heading is set.
            AppHost.WaitFor(() => Shell.Current.CurrentPage?.BindingContext is MainScreenViewModel main && main.Heading != null);
            var list = AppHost.Run(() => (MainScreenViewModel)Shell.Current.CurrentPage.BindingContext);
            if (team)
            {
                // The task bar's second item is the team list.
                AppHost.Run(() => ((TaskBarItem)list.TaskBarItems.Children[1]).TapCommand.Execute(null));
                // The heading changes to the team items text when the team list is shown.
                AppHost.WaitFor(() => list.Heading == StaticData.Instance.UserSelectLanneviaObjects.TeamItemsText);
            }

            // The refresh pulls this test's new records from the server.
            AppHost.Run(() => list.RefreshCommand.Execute(null));
            // The refresh ends first: one still running would write into the next test's database.
            AppHost.WaitFor(() => !StaticData.Instance.ManualUpdateInProgress && !PopupNavigation.Instance.PopupStack.Any(p => p is Views.Popup.ActivityPopup), 60);
            // A row matches on its description or its public id.
            AppHost.WaitFor(() => list.ItemsListView?.Any(i => i.Description == description || i.BusObPublicId == description) == true, 60);
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemsListView.First(i => i.Description == description || i.BusObPublicId == description)));
            AppHost.WaitFor(() => Shell.Current.CurrentPage?.BindingContext is T);
            return AppHost.Run(() => (T)Shell.Current.CurrentPage.BindingContext);
        }

        /// <summary>
        /// Taps the row that matches in the topmost picker list.
        /// </summary>
        public static void Pick<T>(Func<T, bool> match)
        {
            // Waits for a popup that holds a list before tapping.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Any() && Find<ListView>(PopupNavigation.Instance.PopupStack.Last()) != null);
            AppHost.Run(() =>
            {
                var list = Find<ListView>(PopupNavigation.Instance.PopupStack.Last());
                var items = list.ItemsSource.Cast<object>().ToList();
                // Taps the row at the index of the first item of type T that matches.
                list.NotifyRowTapped(items.FindIndex(i => i is T item && match(item)), null);
            });
        }

        /// <summary>
        /// Taps the view that matches on the topmost popup; it must be enabled.
        /// </summary>
        public static void TapView<T>(Func<T, bool> match) where T : View
        {
            // Waits for the matching view on the topmost popup before tapping.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Any() && Find(PopupNavigation.Instance.PopupStack.Last(), match) != null);
            AppHost.Run(() =>
            {
                var view = Find(PopupNavigation.Instance.PopupStack.Last(), match);
                // The tap goes through the view's first gesture recognizer.
                Assert.True(view.IsEnabled, view + " cannot be tapped");
                ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);
            });
        }

        /// <summary>
        /// Taps the status with this label on the status selector.
        /// </summary>
        public static void TapStatus(string label) => TapView<StatusItem>(s => s.Label == label);

        /// <summary>
        /// Taps the button with this text on the page the shell shows.
        /// </summary>
        public static void TapButton(string text)
        {
            AppHost.WaitFor(() => Find<Button>(Shell.Current.CurrentPage, b => b.Text == text) != null);
            // Clicks through the button controller, as a user tap would.
            AppHost.Run(() => ((IButtonController)Find<Button>(Shell.Current.CurrentPage, b => b.Text == text)).SendClicked());
        }

        /// <summary>
        /// Taps the item with this label on the page's task bar.
        /// </summary>
        public static void TapTaskBar(object viewModel, string label)
        {
            // Popups before the tap, so the wait below can spot the new one.
            var before = AppHost.Run(() => PopupNavigation.Instance.PopupStack.ToList());
            AppHost.Run(() =>
            {
                // The task bar is read by reflection, so any view model with a TaskBarItems
                // property can be used.
                var bar = (StackLayout)viewModel.GetType().GetProperty("TaskBarItems").GetValue(viewModel);
                bar.Children.OfType<TaskBarItem>().First(i => i.Label == label).TapCommand.Execute(null);
            });
            // Returns once a popup not in the earlier snapshot is on the stack.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Except(before).Any());
        }

        /// <summary>
        /// Whether an element under this one shows the text (label, button, entry or editor).
        /// </summary>
        public static bool Shows(Element element, string text) => AppHost.Run(() => Find<Element>(element, e => e.GetType().GetProperty("Text")?.GetValue(e) as string == text) != null);

        /// <summary>
        /// Waits for the message with this text and taps its OK.
        /// </summary>
        public static void Dismiss(string text)
        {
            AppHost.WaitFor(() => AppHost.Screen().Contains(text));
            AppHost.Tap("OK");
            // Waits until the message has left the screen.
            AppHost.WaitFor(() => !AppHost.Screen().Contains(text));
        }

        /// <summary>
        /// Empty when no launch has been logged yet.
        /// </summary>
        public static string Launches() => File.Exists(Path.Combine(AppHost.DeviceFolder, "launches.txt")) ? File.ReadAllText(Path.Combine(AppHost.DeviceFolder, "launches.txt")) : string.Empty;

        public static T Find<T>(Element element, Func<T, bool> match = null) where T : Element
        {
            // Depth-first: the element itself is tested first, then each child in order; null when
            // nothing matches.
            if (element is T found && (match == null || match(found))) return found;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var inner = Find(child, match);
                if (inner != null) return inner;
            }

            return null;
        }
    }
}
