/*
 * Drives the customer side of the app end to end. Each test logs a customer in, seeds records on
 * the server through the connector's business object API, then works the shell flyout, lists,
 * popups and task bar items as a user would. It checks both what the screens show and what the
 * server stored. The helpers keep no state of their own: they read the live Shell.Current page and
 * the popup stack, so each step waits for the expected view model or popup before acting, and UI
 * work is run through AppHost.Run. Seeded texts get a random suffix so the prefix filters in Rows
 * pick out only this test's records among rows left on the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers.LanneviaConnector;
using iService.SelfService.Models.ViewModels;
using iService.Views;
using iService.Views.ConfigurationItem;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace iService.Tests
{
    /// <summary>
    /// Every test but the last begins with LoginCustomer, so none of them depends on screens left
    /// behind by another test.
    /// </summary>
    public class CustomerTests
    {
        /// <summary>
        /// Sign-in name of the default customer. It is also written as ApproverEmail on seeded
        /// approvals, which is what puts those approvals into this customer's Approvals list.
        /// </summary>
        private const string Pat = "pat.lee@customer.example";

        [Fact]
        public void CustomerViewsOpenAndClosedTicketsAndOpensOne()
        {
            var app = LoginCustomer();
            var me = CustomerRecId();
            var incident = Unique("Screen flickers");
            // Two open incidents and one resolved one. The asserts below expect the open list to
            // hold the first two and the closed list to hold only the resolved one.
            Create("Incident", ("ShortDescription", incident), ("Status", "New"), ("CustomerRecID", me));
            Create("Incident", ("ShortDescription", incident + " again"), ("Status", "In Progress"), ("CustomerRecID", me));
            Create("Incident", ("ShortDescription", incident + " fixed"), ("Status", "Resolved"), ("CustomerRecID", me));
            var order = Unique("Move desk");
            // The closed work order list is expected to show the Work Complete order and the open
            // list only the New one.
            Create("WorkOrder", ("Title", order), ("Status", "New"), ("CustomerID", me));
            Create("WorkOrder", ("Title", order + " done"), ("Status", "Work Complete"), ("CustomerID", me));
            var approval = Unique("New monitor");
            // Approvals are tied to the customer through ApproverEmail, not a customer record id.
            // Only the Waiting one should appear in the open list.
            Create("Approval", ("Details", approval), ("Status", "Waiting"), ("ApproverEmail", Pat));
            Create("Approval", ("Details", approval + " denied"), ("Status", "Denied"), ("ApproverEmail", Pat));

            // Rows sorts its result, so the bare text comes before the variant that extends it,
            // and the expected arrays are written in that order.
            Assert.Equal(new[] { incident, incident + " again" }, Rows(Open(app, "Incidents"), incident));
            // Passing true makes Open tap the list's TeamItemsText bar item and return the second
            // list it shows, which here holds the closed tickets.
            Assert.Equal(new[] { incident + " fixed" }, Rows(Open(app, "Incidents", true), incident));
            Assert.Equal(new[] { order }, Rows(Open(app, "Work order"), order));
            Assert.Equal(new[] { order + " done" }, Rows(Open(app, "Work order", true), order));
            Assert.Equal(new[] { approval + " denied" }, Rows(Open(app, "Approvals", true), approval));
            var list = Open(app, "Approvals");
            Assert.Equal(new[] { approval }, Rows(list, approval));

            // The ItemTapped command is given the row object itself. Wait then returns the
            // approval page's view model once no popup is up, and its Details must equal the
            // tapped row's description.
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemsListView.Single(i => i.Description == approval)));
            Assert.Equal(approval, Wait<CustomerApprovalViewModel>(vm => true).Details);
        }

        [Fact]
        public void ListsHoldOnlyTheCustomersOwnTicketsAndClosedOnesOfTheLastYear()
        {
            var app = LoginCustomer();
            // Record id of a second customer, used to seed tickets that must stay out of the
            // logged-in customer's lists.
            var chris = Find("Customer", "Email", "chris.diaz@customer.example").BusObRecId;
            // A timestamp two years back, formatted with en-US culture like the other seeded
            // dates. It places one closed incident outside the last-year window of the closed
            // list.
            var old = DateTime.Now.AddYears(-2).ToString(System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            var incident = Unique("Closed");
            Create("Incident", ("ShortDescription", incident + " mine"), ("Status", "Closed"), ("CustomerRecID", CustomerRecId()));
            // Closed but created two years ago, so the closed list below must not show it.
            Create("Incident", ("ShortDescription", incident + " old"), ("Status", "Closed"), ("CustomerRecID", CustomerRecId()), ("CreatedDateTime", old));
            Create("Incident", ("ShortDescription", incident + " other"), ("Status", "Closed"), ("CustomerRecID", chris));
            // Open incident of the other customer. With the customer's own tickets all closed, the
            // open list must come out empty for this prefix.
            Create("Incident", ("ShortDescription", incident + " other open"), ("Status", "New"), ("CustomerRecID", chris));
            var approval = Unique("Approve");
            Create("Approval", ("Details", approval + " mine"), ("Status", "Waiting"), ("ApproverEmail", Pat));
            // Waiting approval addressed to the other customer, which must not reach this
            // customer's approvals.
            Create("Approval", ("Details", approval + " other"), ("Status", "Waiting"), ("ApproverEmail", "chris.diaz@customer.example"));

            Assert.Equal(new[] { incident + " mine" }, Rows(Open(app, "Incidents", true), incident));
            // Also shows that the customer's own closed incidents never leak into the open list.
            Assert.Empty(Rows(Open(app, "Incidents"), incident));
            Assert.Equal(new[] { approval + " mine" }, Rows(Open(app, "Approvals"), approval));
        }

        [Fact]
        public void CustomerViewsTicketDetailsClassificationPendingAndClosure()
        {
            var app = LoginCustomer();
            var me = CustomerRecId();
            var incident = Unique("VPN drops");
            // Pending status with a reason and a description, so the Pending bar item on the
            // ticket page has texts to show.
            Create("Incident", ("ShortDescription", incident), ("Description", "Drops every hour."), ("Status", "Pending"), ("CustomerRecID", me),
                ("Service", "Email"), ("Category", "Access"), ("Subcategory", "VPN"), ("PendingReason", "Waiting for customer"), ("PendingDescription", "Send the log file."));
            var order = Unique("Fix door");
            Create("WorkOrder", ("Title", order), ("Status", "Closed"), ("CustomerID", me), ("Service", "Facilities Management"),
                ("SubCategory", "Doors"), ("CostCenter", "CC-42"), ("CauseCode", "Worn hinge"), ("ClosedDescription", "Hinge replaced."));

            // OpenRow returns once the shell page's view model is no longer the list, that is,
            // once the ticket page shows.
            OpenRow(Open(app, "Incidents"), incident);
            // Shown gathers the non-empty Text values of every element under the page, so this
            // finds the description wherever it is laid out.
            Assert.Contains("Drops every hour.", Shown(Top()));
            Bar("Classification");
            // Superset rather than Equal, because the popup also shows headings and labels besides
            // the field values.
            Assert.Superset(new HashSet<string> { "Email", "Access", "VPN" }, Shown(Top()));
            // Close uses the popup view model's Close command and waits for the stack to shrink,
            // so the next Bar call targets the ticket page again.
            Close();
            Bar("Pending");
            Assert.Superset(new HashSet<string> { "Waiting for customer", "Send the log file." }, Shown(Top()));
            Close();

            // The work order is Closed, so it is opened from the closed list.
            OpenRow(Open(app, "Work order", true), order);
            Bar("Classification");
            Assert.Superset(new HashSet<string> { "Facilities Management", "Doors", "CC-42" }, Shown(Top()));
            Close();
            // The Closed bar item shows the cause code and closing text entered on the server.
            Bar("Closed");
            Assert.Superset(new HashSet<string> { "Worn hinge", "Hinge replaced." }, Shown(Top()));
        }

        [Fact]
        public void CustomerLogsNewIncident()
        {
            var app = LoginCustomer();
            Open(app, "Incidents");
            Bar("New Incident");
            // The New Incident bar item leads to a form page. The wait lasts until its view model
            // has a SubPage, and only then are fields set.
            var incident = Wait<CustomerNewIncidentViewModel>(vm => vm.SubPage != null);
            var text = Unique("Printer jams");
            AppHost.Run(() =>
            {
                incident.ShortDescription = text;
                incident.Description = "Every second page jams.";
                // First save with only the texts filled. The message must list missing fields, and
                // Short Description must not be among them since it was set.
                incident.Save.Execute(null);
            });
            var missing = Message();
            Assert.Contains("Missing fields", missing);
            Assert.DoesNotContain("Short Description", missing);
            AppHost.Tap("OK");
            // OpenService opens a picker popup, and Pick taps the row whose properties include the
            // text Email.
            AppHost.Run(() => incident.OpenService.Execute(null));
            Pick("Email");
            // Second save, now with a service. It is wrapped in AppHost.RaisesOnUiThread watching
            // SaveVisible.
            AppHost.RaisesOnUiThread(incident, nameof(incident.SaveVisible), () => AppHost.Run(() => incident.Save.Execute(null)));
            var done = Message();

            // Find throws unless exactly one server record matches; the random suffix keeps the
            // match to this test's incident.
            var saved = Find("Incident", "ShortDescription", text);
            Assert.Contains($"Incident {saved.BusObPublicId} Successfully uploaded", done);
            Assert.Equal("Email", saved.ReadFieldInformation("Service"));
            Assert.Equal(CustomerRecId(), saved.ReadFieldInformation("CustomerRecID"));
            // Nothing in the form set a team. The server record is expected to carry the 1st Level
            // Support team.
            Assert.Equal("1st Level Support", saved.ReadFieldInformation("AssignedTeam"));
        }

        [Fact]
        public void CustomerRequestsNewWorkOrder()
        {
            var app = LoginCustomer();
            Open(app, "Work order");
            Bar("New WO");
            var order = Wait<CustomerNewWorkOrderViewModel>(vm => vm.SubPage != null);
            var title = Unique("Replace bulb");
            AppHost.Run(() =>
            {
                order.Title = title;
                order.Description = "The hall light is out.";
                order.Save.Execute(null);
            });
            // The first save lacks a category, so the message must name Category.
            Assert.Contains("Category", Message());
            AppHost.Tap("OK");
            // Only a subcategory is picked. The asserts below still expect the Facilities
            // Management service and the Facilities Dispatch owning team on the stored work order.
            AppHost.Run(() => order.OpenSubCategory.Execute(null));
            Pick("Broken light");
            AppHost.RaisesOnUiThread(order, nameof(order.SaveVisible), () => AppHost.Run(() => order.Save.Execute(null)));
            var done = Message();
            // The upload message is dismissed here, unlike in the incident test, because the form
            // is closed through its command afterwards.
            AppHost.Tap("OK");

            var saved = Find("WorkOrder", "Title", title);
            Assert.Contains($"Workorder {saved.BusObPublicId} Successfully uploaded", done);
            Assert.Equal("Facilities Management", saved.ReadFieldInformation("Service"));
            Assert.Equal("Facilities Dispatch", saved.ReadFieldInformation("OwnedByTeam"));
            // Closing the form goes back to the work order list, which must then contain the new
            // order.
            AppHost.Run(() => order.Close.Execute(null));
            Assert.Equal(new[] { title }, Rows(Wait<CustomerMainScreenViewModel>(vm => vm.ItemsListView != null), title));
        }

        [Fact]
        public void CustomerAddsJournalRequests()
        {
            var app = LoginCustomer();
            var incident = Unique("Laptop slow");
            // A resolved incident, which is why the Reopen request type is used on it.
            Create("Incident", ("ShortDescription", incident), ("Status", "Resolved"), ("CustomerRecID", CustomerRecId()));
            var order = Unique("Paint wall");
            Create("WorkOrder", ("Title", order), ("Status", "New"), ("CustomerID", CustomerRecId()));

            OpenRow(Open(app, "Incidents", true), incident);
            Bar("Journals");
            // The journal list popup is ready once its ItemsListView exists.
            var journals = WaitPopup<CustomerJournalListViewModel>(vm => vm.ItemsListView != null);
            // NewRequest taps Add Journal and returns the request form once its JournalTypeName is
            // set.
            var request = NewRequest(journals);
            // Saving with nothing filled is refused for the missing type; after a type is chosen,
            // it is refused again for missing details.
            AppHost.Run(() => request.SaveJournal.Execute(null));
            Assert.Contains("Please select request type", Message());
            AppHost.Tap("OK");
            AppHost.Run(() => request.OpenRequestType.Execute(null));
            Pick("Reopen Request");
            AppHost.Run(() => request.SaveJournal.Execute(null));
            Assert.Contains("Please complete details", Message());
            AppHost.Tap("OK");
            var reopen = Unique("It is slow again");
            AppHost.Run(() => request.Details = reopen);
            AppHost.Run(() => request.SaveJournal.Execute(null));
            // The ticket is new, so the list holds exactly the one journal just saved once the
            // save reaches it.
            AppHost.WaitFor(() => journals.ItemsListView.Count == 1);
            Assert.Equal(reopen, journals.ItemsListView[0].Details);
            // Closes the journal list popup so the next Open acts on the shell.
            Close();

            // The work order is New, so it is opened from the open list.
            OpenRow(Open(app, "Work order"), order);
            Bar("Journals");
            journals = WaitPopup<CustomerJournalListViewModel>(vm => vm.ItemsListView != null);
            request = NewRequest(journals);
            AppHost.Run(() => request.OpenRequestType.Execute(null));
            Pick("Withdraw Request");
            var withdraw = Unique("No longer needed");
            AppHost.Run(() => request.Details = withdraw);
            AppHost.Run(() => request.SaveJournal.Execute(null));
            AppHost.WaitFor(() => journals.ItemsListView.Count == 1);
            Assert.Equal(withdraw, journals.ItemsListView[0].Details);

            // The server must store each request under the type picked in the app.
            Assert.Equal("Reopen Request", Find("JournalCustomerRequest", "Details", reopen).ReadFieldInformation("RequestType"));
            Assert.Equal("Withdraw Request", Find("JournalCustomerRequest", "Details", withdraw).ReadFieldInformation("RequestType"));
        }

        [Fact]
        public void CustomerLinksConfigurationItem()
        {
            var app = LoginCustomer();
            var incident = Unique("Keyboard missing keys");
            Create("Incident", ("ShortDescription", incident), ("Status", "New"), ("CustomerRecID", CustomerRecId()));
            OpenRow(Open(app, "Incidents"), incident);
            Bar("Config item");
            // A condition of true takes the first config item popup that appears once no busy
            // popup is over it.
            var cmdb = WaitPopup<CustomerCmdbPopUpViewModel>(vm => true);
            AppHost.Run(() =>
            {
                // A search with no hits raises a message instead of a result list.
                cmdb.SearchText = "no-such-item";
                cmdb.Search.Execute(null);
            });
            Assert.Contains("No config items found", Message());
            AppHost.Tap("OK");
            AppHost.Run(() =>
            {
                // This text matches several items, so a result list popup opens on top of the
                // config item popup.
                cmdb.SearchText = "SN-";
                cmdb.Search.Execute(null);
            });
            var hits = WaitPopup<CMDBPopUpListViewModel>(vm => true);
            Assert.Contains(hits.ItemSource, c => c.FriendlyName == "PC-0002");
            var laptop = hits.ItemSource.First(c => c.FriendlyName == "LT-0001");
            AppHost.Run(() => hits.ItemTapped.Execute(laptop));
            // Tapping a hit closes the list and loads that item into the first popup's view model,
            // which shows up as its FriendlyName.
            AppHost.WaitFor(() => cmdb.FriendlyName == "LT-0001");
            // The first person card under the top element shows the VIP flag of the laptop's
            // person.
            Assert.Equal("YES", AppHost.Run(() => Under<PersonSelector>(Top()).First().VIP));
            // Finds the popup whose binding context is the config item view model, so later checks
            // look only inside that card.
            var card = AppHost.Run(() => PopupNavigation.Instance.PopupStack.Single(p => p.BindingContext == cmdb));
            // Both the owner's and the primary user's addresses must appear as labels in the card.
            AppHost.WaitFor(() => new[] { "pat.lee@customer.example", "amorgan@company.example" }.All(e => Steps.Find<Label>(card, l => l.Text == e) != null));

            // The person cards of an item found next that has no owner and no primary user show
            // none; the laptop is then found again and they show its people.
            var spare = Unique("SP");
            // A fresh active computer with no owner and no primary user, so its cards must read
            // N/A.
            Create("ConfigComputer", ("FriendlyName", spare), ("Status", "Active"));
            foreach (var search in new[] { spare, "LT-0001" })
            {
                AppHost.Run(() =>
                {
                    cmdb.SearchText = search;
                    cmdb.Search.Execute(null);
                });
                // Each exact name loads its item straight into the popup, with no result list.
                AppHost.WaitFor(() => cmdb.FriendlyName == search);
                // The names shown flip from N/A back to the laptop's people, which proves the
                // cards follow the item last found.
                Assert.Equal(search == spare ? new[] { "N/A", "N/A" } : new[] { "Pat Lee", "Alex Morgan" },
                    AppHost.Run(() => Under<PersonSelector>(card).Select(p => p.FullName).ToArray()));
            }
            // The save links the item last loaded, the laptop, to the incident.
            AppHost.Run(() => cmdb.Save.Execute(null));

            // The link is checked through the record id the hit list gave for the laptop. The
            // display name is checked afterwards.
            AppHost.WaitFor(() => Find("Incident", "ShortDescription", incident).ReadFieldInformation("ConfigItemRecID") == laptop.BusObRecId);
            Assert.Equal("LT-0001", Find("Incident", "ShortDescription", incident).ReadFieldInformation("ConfigItemDisplayName"));
        }

        [Fact]
        public void CustomerApprovesAbstainsAndDenies()
        {
            var app = LoginCustomer();
            var parent = Unique("Buy laptop");
            // The parent incident has an owning technician, whose address the information popup's
            // mail button uses.
            Create("Incident", ("ShortDescription", parent), ("Status", "New"), ("CustomerRecID", CustomerRecId()), ("OwnedByEmail", "srivera@company.example"));
            var parentRecord = Find("Incident", "ShortDescription", parent);
            var details = Unique("Approve purchase");
            // One approval for each decision, all Waiting, all due today at 13:01, each tied to
            // the parent through its record id and type id.
            foreach (var outcome in new[] { "Approved", "Abstained", "Denied" })
                Create("Approval", ("Details", details + " " + outcome), ("Status", "Waiting"), ("ApproverEmail", Pat),
                    ("ParentRecID", parentRecord.BusObRecId), ("ParentTypeID", parentRecord.BusObId),
                    ("Deadline", DateTime.Today.AddHours(13).AddMinutes(1).ToString(System.Globalization.CultureInfo.GetCultureInfo("en-US"))));
            var approvals = Open(app, "Approvals");
            var row = AppHost.Run(() => approvals.ItemsListView.Single(i => i.Description == details + " Approved"));
            // The list row splits the deadline into a dd/MM/yyyy date and an HH:mm time, for
            // example 13:01.
            Assert.Equal((DateTime.Today.ToString("dd/MM/yyyy"), "13:01"), (row.Date, row.Time));

            foreach (var (outcome, button) in new[] { ("Approved", "Approve"), ("Abstained", "Abstain"), ("Denied", "Deny") })
            {
                // Opened again from a fresh list on each pass, since a decided approval leaves the
                // open list.
                OpenRow(Open(app, "Approvals"), details + " " + outcome);
                var approval = Wait<CustomerApprovalViewModel>(vm => true);
                // On the approval page the deadline is formatted as time, two spaces, then the
                // date.
                Assert.Equal(DateTime.Today.AddHours(13).AddMinutes(1).ToString("HH:mm  dd/MM/yyyy"), approval.Deadline);
                Bar("Information");
                Assert.Contains(parent, Shown(Top()));
                // The first SVG button on the information popup starts an email. The wait below
                // looks for its launch, recorded by Steps with tab-separated parts: the owner's
                // address and a subject made of the parent's public id and short description.
                AppHost.Run(() => Under<CustomSvgImageButton>(Top()).First().TappedCommand.Execute(null));
                AppHost.WaitFor(() => Steps.Launches().Contains("Email\tto=srivera@company.example\tsubject=" + parentRecord.BusObPublicId + " " + parent));
                Close();
                // Closed reads true after the popup closes and false once the decision has been
                // uploaded and confirmed, as the two asserts expect.
                Assert.True(approval.Closed);
                Press(button);
                Assert.Contains($"Approval {approval.BusObPublicId} Successfully uploaded", Message());
                AppHost.Tap("OK");
                Assert.False(approval.Closed);
                // After a decision, the Comments editor is read-only.
                Assert.True(AppHost.Run(() => Under<CustomEditor>(Top()).Single(e => e.HeaderText == "Comments").IsReadOnly));
                var saved = Find("Approval", "Details", details + " " + outcome);
                Assert.Equal(outcome, saved.ReadFieldInformation("Status"));
                // The server records the logged-in customer's name as the one who acted.
                Assert.Equal("Pat Lee", saved.ReadFieldInformation("ActualApprovedBy"));
            }

            // No decided approval stays in the open list.
            Assert.Empty(Rows(Open(app, "Approvals"), details));
        }

        [Fact]
        public void CustomerViewsProfile()
        {
            // Logs in as the second customer, whose profile fields are checked below.
            var app = LoginCustomer("chris.diaz@customer.example");
            AppHost.Run(() =>
            {
                var shell = (CustomerShellViewModel)app.MainPage.BindingContext;
                // My profile is reached from the shell flyout, just as Open taps items.
                shell.ItemTapped.Execute(shell.ItemsListView.Single(i => i.Label == "My profile"));
            });
            Wait<CustomerMyProfileViewModel>(vm => true);
            Assert.Superset(new HashSet<string> { "Chris Diaz", "Sales", "Head Office", "+1 555 0301", "chris.diaz@customer.example", "11 Market Street", "Springfield 62701", "United States" },
                Shown(Top()));
        }

        [Fact]
        public void FeedbackAndSurveyPagesConstruct()
        {
            // No login here: AppHost.Start alone suffices to build these pages on the UI thread
            // and read their texts.
            AppHost.Start();
            Assert.Contains("SUBMIT", Shown(AppHost.Run(() => new Views.Feedback.CustomerFeedback())));
            Assert.Contains("SUBMIT", Shown(AppHost.Run(() => new Views.Customer_Survey.Survey())));
        }

        /// <summary>
        /// Logs a customer in from the login page switched to self service, and waits for the shell.
        /// </summary>
        private static App LoginCustomer(string email = Pat)
        {
            // All seeded customers share this password.
            var app = AppHost.LoginCustomer(email, "Welcome1");
            // The login counts as done only when the shell shows a list view model with its items
            // loaded.
            Wait<CustomerMainScreenViewModel>(vm => vm.ItemsListView != null);
            return app;
        }

        /// <summary>
        /// Appends the first 8 hex digits of a new GUID, for example "Screen flickers 3f2a9c1b".
        /// </summary>
        private static string Unique(string text) => text + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Taps the shell's flyout item with this label, and waits for the list it shows.
        /// </summary>
        private static CustomerMainScreenViewModel Open(App app, string label, bool closed = false)
        {
            AppHost.Run(() =>
            {
                // The shell's binding context holds the flyout items. Single throws if no label,
                // or more than one, matches.
                var shell = (CustomerShellViewModel)app.MainPage.BindingContext;
                shell.ItemTapped.Execute(shell.ItemsListView.Single(i => i.Label == label));
            });
            // Returns the first list once its items are loaded.
            var list = Wait<CustomerMainScreenViewModel>(vm => vm.ItemsListView != null);
            if (!closed) return list;
            // TeamItemsText is the label of the bar item that switches to the second list, used
            // here for closed tickets.
            Bar(list.TeamItemsText);
            // The new list must be a different view model instance. Otherwise the wait would
            // return at once with the old list.
            return Wait<CustomerMainScreenViewModel>(vm => vm.ItemsListView != null && vm != list);
        }

        /// <summary>
        /// Waits until no popup is up and the shell's page has a view model of this type that
        /// meets the condition.
        /// </summary>
        private static T Wait<T>(Func<T, bool> condition) where T : class
        {
            T found = null;
            // The assignment inside the predicate keeps the last view model read. Requiring an
            // empty popup stack keeps a page behind a dialog from counting.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0
                                  && (found = Shell.Current?.CurrentPage?.BindingContext as T) != null && condition(found));
            return found;
        }

        /// <summary>
        /// Taps Add Journal on the journal list, and waits for the new request's form.
        /// </summary>
        private static CustomerJournalRequestViewModel NewRequest(CustomerJournalListViewModel journals)
        {
            AppHost.Run(() => journals.NewJournal.Execute(null));
            // The form is ready once its journal type name is filled.
            return WaitPopup<CustomerJournalRequestViewModel>(vm => vm.JournalTypeName != null);
        }

        /// <summary>
        /// Waits until no busy popup is up and the topmost popup has a view model of this type that
        /// meets the condition.
        /// </summary>
        private static T WaitPopup<T>(Func<T, bool> condition) where T : class
        {
            T found = null;
            // A busy ActivityPopup anywhere on the stack blocks the wait. Only the topmost popup's
            // binding context is then tested.
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any(p => p is ActivityPopup)
                                  && (found = PopupNavigation.Instance.PopupStack.LastOrDefault()?.BindingContext as T) != null && condition(found));
            return found;
        }

        /// <summary>
        /// Taps the visible task bar item with this label on the topmost popup, else on the page.
        /// </summary>
        private static void Bar(string label) => AppHost.Run(() =>
            Under<TaskBarItem>(Top()).Single(i => i.Label == label && i.IsVisible).TapCommand.Execute(null));

        /// <summary>
        /// Clicks the button with this text on the topmost popup, else on the page.
        /// </summary>
        private static void Press(string text) => AppHost.Run(() =>
            ((IButtonController)Under<Button>(Top()).Single(b => b.Text == text)).SendClicked());

        /// <summary>
        /// Taps the row of the topmost popup's list that has a property with this text.
        /// </summary>
        private static void Pick(string text)
        {
            // Waits for the first list with an ItemsSource under the topmost popup or the page,
            // since pickers fill their lists after opening.
            AppHost.WaitFor(() => Under<ListView>(Top()).Any(l => l.ItemsSource != null));
            AppHost.Run(() =>
            {
                var list = Under<ListView>(Top()).First(l => l.ItemsSource != null);
                var items = list.ItemsSource.Cast<object>().ToList();
                // Reflection compares every parameterless property of each row with the text. A
                // row with a property equal to "Email" matches Pick("Email"), whatever the
                // property's name.
                var index = items.FindIndex(i => i.GetType().GetProperties().Any(p => p.GetIndexParameters().Length == 0 && Equals(p.GetValue(i), text)));
                // NotifyRowTapped raises the list's item tap for that row index, as a user's tap
                // would.
                list.NotifyRowTapped(index, null);
            });
        }

        /// <summary>
        /// Waits for a message dialog and gives its texts.
        /// </summary>
        private static string Message()
        {
            // A dialog counts as shown once any popup holds the text OK. The screen's texts are
            // then read together, so callers can check for any part of the message.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Any(p => AppHost.Texts(p).Contains("OK")));
            return AppHost.Run(AppHost.Screen);
        }

        /// <summary>
        /// The last popup on the stack is the topmost. With no popup up, the shell's current page
        /// is used.
        /// </summary>
        private static Element Top() =>
            (Element)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Shell.Current.CurrentPage;

        /// <summary>
        /// Walks the logical tree depth-first, yielding the element itself before its descendants,
        /// so First picks the one nearest the top of the tree.
        /// </summary>
        private static IEnumerable<T> Under<T>(Element element) where T : Element
        {
            if (element is T found) yield return found;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var item in Under<T>(child))
                    yield return item;
        }

        /// <summary>
        /// The active customer's record id, read on the UI thread, is what seeded tickets must
        /// carry to count as this customer's.
        /// </summary>
        private static string CustomerRecId() => AppHost.Run(() => Models.StaticData.Instance.ActiveCustomer.BusObRecId);

        /// <summary>
        /// The descriptions of the list's rows that start with this text.
        /// </summary>
        private static string[] Rows(CustomerMainScreenViewModel list, string start) =>
            list.ItemsListView.Select(i => i.Description).Where(d => d.StartsWith(start)).OrderBy(d => d).ToArray();

        /// <summary>
        /// Taps the list's row with this description, and waits for the ticket's page.
        /// </summary>
        private static void OpenRow(CustomerMainScreenViewModel list, string description)
        {
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemsListView.Single(i => i.Description == description)));
            // Any page view model other than the list counts as the ticket page.
            Wait<Models.ViewModels.ViewModelBase>(vm => !(vm is CustomerMainScreenViewModel));
        }

        /// <summary>
        /// Closes the topmost popup with its Close command.
        /// </summary>
        private static void Close()
        {
            // The count is taken first, so the wait ends once the top popup is gone even when
            // others remain below it.
            var count = AppHost.Run(() => PopupNavigation.Instance.PopupStack.Count);
            // The top element's binding context must be a ViewModelBase with a Close command.
            AppHost.Run(() => ((Models.ViewModels.ViewModelBase)Top().BindingContext).Close.Execute(null));
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Count < count);
        }

        /// <summary>
        /// The texts that the views under an element show.
        /// </summary>
        private static HashSet<string> Shown(Element element) => AppHost.Run(() => new HashSet<string>(
            Under<Element>(element).Select(e => e.GetType().GetProperty("Text")?.GetValue(e) as string).Where(t => !string.IsNullOrEmpty(t))));

        /// <summary>
        /// Saves a new record of this business object on the server through the app's connector.
        /// </summary>
        private static void Create(string busObName, params (string Name, string Value)[] fields)
        {
            // Business object names are turned into ids through the summary call before saving.
            var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(busObName);
            // Persist true and Dirty on each field make the save write every given field, creating
            // a new record.
            LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest
            {
                BusObId = summary.BusObId,
                Persist = true,
                Fields = fields.Select(f => new FieldTemplateItem { Name = f.Name, Value = f.Value, Dirty = true }).ToList()
            });
        }

        /// <summary>
        /// The server's one record of this business object whose field has this value, read through the
        /// app's connector.
        /// </summary>
        private static ReadResponse Find(string busObName, string field, string value)
        {
            // The schema turns the field name into its field id; Single throws if the name is
            // unknown.
            var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(busObName);
            var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId);
            // An ad hoc search with one equality filter, returning all fields so
            // ReadFieldInformation can read any of them.
            var found = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(new SearchResultsRequest
            {
                BusObId = summary.BusObId,
                IncludeAllFields = true,
                Filters = new List<FilterInfo> { new FilterInfo { FieldId = schema.FieldDefinitions.Single(f => f.Name == field).FieldId, Operator = "eq", Value = value } }
            });
            // Single throws when zero or several records match, so callers pass unique values.
            return found.BusinessObjects.Single();
        }
    }
}
