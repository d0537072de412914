/*
 * Exercises the work order screens end to end by driving the running app through AppHost. Each
 * test first seeds work orders on the server through the app's connector and then lets the app log
 * in and download them. It then acts through the views' commands, popups and list rows. The
 * results are checked on the server by reading the records back. The `_seeded` map links each
 * test's titles to their rec ids and to the local field JSON taken right after the download.
 * `Stored` waits until that local JSON changes and the upload's activity popup has closed, so
 * `Login` must run before `Stored` or `Unchanged` is called for a title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.ViewModels;
using iService.Views.WorkOrder;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace iService.Tests
{
    /// <summary>
    /// Work orders: log, start, pend, complete, classify, reassign, change the customer, link a
    /// configuration item.
    /// </summary>
    public class WorkOrderTests
    {
        /// <summary>
        /// Business object id used both to save the seeded work orders and to read them back in
        /// `Server`.
        /// </summary>
        private const string WorkOrderBusObId = "4e3cd717bdcb85057800b17e25473c41b33524caf0";

        /// <summary>
        /// The work orders Login saved on the server, by title: rec id, and the fields of the
        /// local copy the download stored.
        /// </summary>
        private readonly Dictionary<string, (string RecId, string Fields)> _seeded = new Dictionary<string, (string, string)>();

        /// <summary>
        /// Builds a work order through the new-order form: title and description, a customer
        /// confirmed with YES, and a full classification. After saving, it finds the order in the
        /// list by title and reads its server record by the list item's rec id.
        /// </summary>
        [Fact]
        public void TechnicianLogsNewWorkOrder()
        {
            var (app, _) = Login();
            var vm = NewWorkOrder(app);
            var title = "Boiler " + Guid.NewGuid().ToString("N");
            AppHost.Run(() =>
            {
                vm.Title = title;
                vm.Description = "Leaking";
            });
            TapTaskBar(vm.TaskBarItems, "Customer");
            var customer = Popup<CustomerViewModel>();
            AppHost.Run(() => customer.CustomerTapped.Execute(null));
            Pick("Dana Fox");
            AppHost.Run(() => customer.Save.Execute(null));
            // YES answers the confirmation raised by the customer popup's Save. The popup itself
            // stays open until `ClosePopup`.
            AppHost.Tap("YES");
            ClosePopup();
            Classify(vm.TaskBarItems, "Phone", "High", "Building", "Heating", "CC-7");

            AppHost.Run(() => vm.Save.Execute(null));
            AppHost.Tap("OK");

            // The list shows the new order's title as its `Description`, so the wait lasts until
            // the saved order appears there.
            AppHost.WaitFor(() => Page()?.BindingContext is MainScreenViewModel list && list.ItemsListView?.Any(i => i.Description == title) == true);
            var stored = Server(AppHost.Run(() => ((MainScreenViewModel)Page().BindingContext).ItemsListView.Single(i => i.Description == title).BusObRecId));
            // Expected values and field names are paired by position. Swapping either array breaks
            // the comparison even when the server data is right.
            Assert.Equal(
                new[] { "New", "Leaking", "1cc3e89a46bb116ce045650619ea6b8c5cf5fe1ff7", "Facilities Management", "50fd6980842d5dd1a22e25988481b9b51c23d8ba3c", "Phone", "High", "Building", "Heating", "CC-7" },
                new[] { "Status", "Description", "OwnedByID", "Service", "CustomerID", "CallSource", "Priority", "Category", "SubCategory", "CostCenter" }.Select(stored.ReadFieldInformation));
        }

        /// <summary>
        /// Saving with only a title must name each missing field and leave the form on screen. The
        /// list data must not gain the order.
        /// </summary>
        [Fact]
        public void NewWorkOrderListsTheMissingFieldsAndIsNotSaved()
        {
            var (app, _) = Login();
            var vm = NewWorkOrder(app);
            var title = "Unsaved " + Guid.NewGuid().ToString("N");
            AppHost.Run(() => vm.Title = title);

            AppHost.Run(() => vm.Save.Execute(null));
            // The message lists the missing fields one per line in exactly this order. A different
            // order or set of fields fails the match.
            AppHost.WaitFor(() => AppHost.Screen().Contains("\nCustomer\nCall Source\nDescription\nPriority\nCostCenter"));
            AppHost.Tap("OK");

            // The form's view model must still be the page's binding context, which shows that
            // saving did not navigate away.
            Assert.Same(vm, AppHost.Run(() => Page().BindingContext));
            Assert.DoesNotContain(AppHost.Run(() => StaticData.Instance.UserSelectLanneviaObjects.GetObjectList(false)), i => i.Description == title);
        }

        /// <summary>
        /// Two New orders are seeded and only the second is started. This checks that the change
        /// reaches only the opened record.
        /// </summary>
        [Fact]
        public void TechnicianStartsWorkOrder()
        {
            var (app, titles) = Login("New", "New");
            var wo = Open(app, titles[1]);

            // `Offered` leaves the selector open, so it is closed before `TapStatus` opens it
            // again.
            Assert.Equal(new[] { "In progress" }, Offered(wo));
            ClosePopup();
            // The tap must change `SubPage` on the details view model, and
            // AppHost.RaisesOnUiThread checks this.
            AppHost.RaisesOnUiThread(wo, nameof(wo.SubPage), () => TapStatus(wo, "In progress"));

            // The selector's label "In progress" is stored on the server as "In Progress".
            Assert.Equal("In Progress", Stored(titles[1]).ReadFieldInformation("Status"));
            // This read only runs after `Stored` has waited for the upload of the other order, so
            // the untouched order is checked after that sync.
            Assert.Equal("New", Unchanged(titles[0]).ReadFieldInformation("Status"));
        }

        /// <summary>
        /// Pending needs a review date and a reason. The first Pend, made with only a date, must be
        /// refused with "Pending reason missing". The second Pend, made after a reason is picked,
        /// must store all three values.
        /// </summary>
        [Fact]
        public void TechnicianPendsWorkOrder()
        {
            var (app, titles) = Login("In Progress");
            var wo = Open(app, titles[0]);
            // Three days ahead satisfies the rule that the review date must be after today (see
            // the next test).
            var review = DateTime.Today.AddDays(3);

            TapStatus(wo, "Pending");
            // The Pend command is only used once the Pend subpage is shown and enabled.
            AppHost.WaitFor(() => wo.PendEnabled && wo.SubPage is WorkOrderPend);
            AppHost.Run(() => wo.Pend.Execute(null));
            TapDay(review);
            AppHost.WaitFor(() => AppHost.Screen().Contains("Pending reason missing"));
            AppHost.Tap("OK");
            AppHost.Run(() => wo.OpenPendingReason.Execute(null));
            Pick("Awaiting Parts");
            AppHost.Run(() => wo.Pend.Execute(null));
            TapDay(review);

            var stored = Stored(titles[0]);
            Assert.Equal("Pending", stored.ReadFieldInformation("Status"));
            Assert.Equal("Awaiting Parts", stored.ReadFieldInformation("PendingReason"));
            // The server's deadline must parse back to exactly midnight of the chosen day. A
            // stored time of day would fail this.
            Assert.Equal(review, DateTime.Parse(stored.ReadFieldInformation("ReviewByDeadline")));
        }

        /// <summary>
        /// Today as the review date must be rejected, and nothing may be sent.
        /// </summary>
        [Fact]
        public void PendingNeedsAReviewDateAfterToday()
        {
            var (app, titles) = Login("In Progress");
            var wo = Open(app, titles[0]);

            TapStatus(wo, "Pending");
            AppHost.Run(() => wo.Pend.Execute(null));
            TapDay(DateTime.Today);

            AppHost.WaitFor(() => AppHost.Screen().Contains("Date incorrect"));
            AppHost.Tap("OK");
            // The local status stays "PrePend", the state the form is in while the pend is being
            // prepared, and the server keeps "In Progress".
            Assert.Equal("PrePend", AppHost.Run(() => wo.Status));
            Assert.Equal("In Progress", Unchanged(titles[0]).ReadFieldInformation("Status"));
        }

        /// <summary>
        /// Completing needs a cause and a closure description. Re-opening the selector partway
        /// through must not lose either value, and once the order is complete no status is offered
        /// any more.
        /// </summary>
        [Fact]
        public void TechnicianCompletesWorkOrder()
        {
            var (app, titles) = Login("In Progress");
            var wo = Open(app, titles[0]);

            TapStatus(wo, "Completed");
            AppHost.WaitFor(() => wo.ResolveEnabled && wo.SubPage is WorkOrderResolve);
            AppHost.Run(() => wo.OpenResolutionCause.Execute(null));
            Pick("Malfunction");
            AppHost.Run(() => wo.ClosedDescription = "Valve replaced");
            // In progress only closes the selector while the work order is being completed.
            TapStatus(wo, "In progress");
            Assert.Equal(("PreResolve", "Malfunction", "Valve replaced"), AppHost.Run(() => (wo.Status, wo.CauseCode, wo.ClosedDescription)));
            AppHost.Run(() => wo.Resolve.Execute(null));

            var stored = Stored(titles[0]);
            Assert.Equal(new[] { "Work Complete", "Malfunction", "Valve replaced" },
                new[] { "Status", "CauseCode", "ClosedDescription" }.Select(stored.ReadFieldInformation));
            // `Offered` opens the selector here and leaves it open. An empty result means every
            // item is disabled.
            Assert.Empty(Offered(wo));
        }

        /// <summary>
        /// Resolve with no cause must be refused with the cause message. After a cause is picked,
        /// Resolve must be refused again for the missing closure description.
        /// </summary>
        [Fact]
        public void CompletingNeedsACauseAndAClosureDescription()
        {
            var (app, titles) = Login("In Progress");
            var wo = Open(app, titles[0]);

            TapStatus(wo, "Completed");
            AppHost.Run(() => wo.Resolve.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Select cause / Select cause."));
            AppHost.Tap("OK");
            AppHost.Run(() => wo.OpenResolutionCause.Execute(null));
            Pick("Malfunction");
            AppHost.Run(() => wo.Resolve.Execute(null));

            AppHost.WaitFor(() => AppHost.Screen().Contains("Closure description missing"));
            AppHost.Tap("OK");
            // The status stays at the local "PreResolve" stage, and the server copy is not
            // touched.
            Assert.Equal("PreResolve", AppHost.Run(() => wo.Status));
            Assert.Equal("In Progress", Unchanged(titles[0]).ReadFieldInformation("Status"));
        }

        /// <summary>
        /// Two orders are seeded. The second is used for a pick that is declined, and the first is
        /// then fully classified.
        /// </summary>
        [Fact]
        public void TechnicianChangesWorkOrderClassification()
        {
            var (app, titles) = Login("In Progress", "In Progress");
            var other = Open(app, titles[1]);

            // A pick that is declined and closed leaves the work order as it was, also when
            // another work order is classified next.
            TapTaskBar(AppHost.Run(() => other.TaskBarItems), "Classification");
            var declined = Popup<WorkOrderClassificationViewModel>();
            AppHost.Run(() => declined.OpenPriority.Execute(null));
            Pick("High");
            AppHost.Run(() => declined.Save.Execute(null));
            AppHost.Tap("NO");
            ClosePopup();
            // The closing of the popup is awaited before the priority is read, so the check sees
            // the state after the popup has gone.
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any());
            Assert.NotEqual("High", AppHost.Run(() => other.Priority));

            var wo = Open(app, titles[0]);
            Classify(AppHost.Run(() => wo.TaskBarItems), "Email", "Low", "Cleaning", "Spill", "CC-9");

            var stored = Stored(titles[0]);
            Assert.Equal(new[] { "Email", "Low", "Cleaning", "Spill", "CC-9" },
                new[] { "CallSource", "Priority", "Category", "SubCategory", "CostCenter" }.Select(stored.ReadFieldInformation));
            // The cost center given to the first order must not leak into the second.
            Assert.NotEqual("CC-9", Unchanged(titles[1]).ReadFieldInformation("CostCenter"));
        }

        /// <summary>
        /// An empty Service is seeded. The test checks that, with nothing picked above them,
        /// neither the category list nor the subcategory list opens.
        /// </summary>
        [Fact]
        public void CategoryAndSubcategoryWaitForTheirParent()
        {
            var (app, titles) = Login(new[] { "New" }, service: string.Empty);
            var wo = Open(app, titles[0]);

            TapTaskBar(AppHost.Run(() => wo.TaskBarItems), "Classification");
            var classification = Popup<WorkOrderClassificationViewModel>();
            AppHost.Run(() =>
            {
                classification.OpenCategory.Execute(null);
                classification.OpenSubCategory.Execute(null);
            });

            // A fixed sleep is used because the test checks that a popup does not appear, and
            // there is no event to wait for. The classification popup must still be on top
            // afterwards.
            System.Threading.Thread.Sleep(500);
            Assert.IsType<WorkOrderClassification>(AppHost.Run(() => PopupNavigation.Instance.PopupStack.Last()));
        }

        /// <summary>
        /// The owner popup picks a person and then a team. The change is confirmed at the
        /// owner-change prompt, and the server gets both names and both ids.
        /// </summary>
        [Fact]
        public void TechnicianReassignsWorkOrder()
        {
            var (app, titles) = Login("In Progress");
            var wo = Open(app, titles[0]);

            var user = OpenOwner(wo);
            AppHost.Run(() => user.UserTapped.Execute(null));
            Pick("Sam Rivera");
            Pick("2nd Level Support");
            AppHost.Run(() => user.Save.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Are you sure you want to change the owner?"));
            AppHost.Tap("YES");

            var stored = Stored(titles[0]);
            Assert.Equal(new[] { "Sam Rivera", "0250fd00aa0274b4a0f833d24d047318cb98dac364", "2nd Level Support", "76e3df9d14f0c4c9cdb276af2848a736f70cdd3349" },
                new[] { "OwnedBy", "OwnedByID", "OwnedByTeam", "OwnedByTeamID" }.Select(stored.ReadFieldInformation));
            // The details page shows the new owner's team through the `Email` property of the
            // matching `PersonSelector`.
            Assert.Equal("2nd Level Support", AppHost.Run(() => Elements(Page()).OfType<PersonSelector>().Single(p => p.FullName == "Sam Rivera").Email));
        }

        /// <summary>
        /// Answering NO at the owner-change prompt must leave both the view model and the server
        /// owner as seeded.
        /// </summary>
        [Fact]
        public void ReassignAnsweredNoKeepsTheOwner()
        {
            var (app, titles) = Login("In Progress");
            var wo = Open(app, titles[0]);

            var user = OpenOwner(wo);
            AppHost.Run(() => user.UserTapped.Execute(null));
            Pick("Jo Kim");
            AppHost.Run(() => user.Save.Execute(null));
            AppHost.Tap("NO");

            Assert.Equal("Alex Morgan", AppHost.Run(() => wo.OwnedBy));
            // The expected id is the one `Login` seeded from the active user's `RecordId`.
            Assert.Equal("1cc3e89a46bb116ce045650619ea6b8c5cf5fe1ff7", Unchanged(titles[0]).ReadFieldInformation("OwnedByID"));
        }

        [Fact]
        public void TechnicianChangesWorkOrderCustomer()
        {
            var (app, titles) = Login("In Progress");
            var wo = Open(app, titles[0]);

            TapTaskBar(AppHost.Run(() => wo.TaskBarItems), "Customer");
            var customer = Popup<CustomerViewModel>();
            AppHost.Run(() => customer.CustomerTapped.Execute(null));
            Pick("Chris Diaz");
            AppHost.Run(() => customer.Save.Execute(null));
            AppHost.Tap("YES");

            // The expected id differs from the `CustomerID` that `Login` seeds, so a passing check
            // proves the customer really changed.
            Assert.Equal("754e456f1cd358c920201ce3c2f87121cb8753da0d", Stored(titles[0]).ReadFieldInformation("CustomerID"));
        }

        /// <summary>
        /// The search is entered in lower case while the item's friendly name is expected in upper
        /// case, so the search must find it regardless of case.
        /// </summary>
        [Fact]
        public void TechnicianLinksConfigurationItem()
        {
            var (app, titles) = Login("In Progress");
            var wo = Open(app, titles[0]);

            var cmdb = OpenConfigItem(wo, "pc-0002");
            AppHost.WaitFor(() => cmdb.FriendlyName == "PC-0002");
            AppHost.Run(() => cmdb.Save.Execute(null));

            var stored = Stored(titles[0]);
            Assert.Equal(("23eef1b4fea700552981bd35045ae7aa206b5894c3", "PC-0002"), (stored.ReadFieldInformation("ConfigItemRecID"), stored.ReadFieldInformation("ConfigItemDisplayName")));
        }

        /// <summary>
        /// A search with no match must report it. Typing into the popup's single entry must not set
        /// `FriendlyName` by itself.
        /// </summary>
        [Fact]
        public void ConfigurationItemSearchWithoutMatchSaysSo()
        {
            var (app, titles) = Login("In Progress");
            var wo = Open(app, titles[0]);

            var cmdb = OpenConfigItem(wo, "PC-9999");

            AppHost.WaitFor(() => AppHost.Screen().Contains("No config items found"));
            AppHost.Tap("OK");
            // The friendly name can still be typed with no item.
            AppHost.Run(() => Elements(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomEntry>().Single().Text = "Spare");
            Assert.Null(AppHost.Run(() => cmdb.FriendlyName));
        }

        /// <summary>
        /// Seeds with a non-empty service. Only the classification parent test passes an empty one.
        /// </summary>
        private (App, string[]) Login(params string[] statuses) => Login(statuses, "Facilities Management");

        /// <summary>
        /// A technician logged in on a new device, with work orders of mine in these statuses saved
        /// on the server (through the app's connector) before the database import and the first
        /// download fetch them.
        /// </summary>
        private (App, string[]) Login(string[] statuses, string service)
        {
            // The active user is read after login so that the seeded orders are owned by that user
            // and their team.
            var app = AppHost.LoginTechnician();
            var me = AppHost.Run(() => StaticData.Instance.ActiveUser);
            var titles = statuses.Select(status =>
            {
                var title = "WO " + Guid.NewGuid().ToString("N");
                var values = new Dictionary<string, string>
                {
                    ["Title"] = title,
                    ["Description"] = "Radiator cold",
                    ["Status"] = status,
                    ["Service"] = service,
                    ["OwnedBy"] = me.ReadFieldInformation("FullName"),
                    ["OwnedByID"] = me.RecordId,
                    ["OwnedByTeam"] = me.ReadFieldInformation("DefaultTeamName"),
                    ["OwnedByTeamID"] = me.ReadFieldInformation("DefaultTeamID"),
                    ["CustomerID"] = "e37844d5086c65ca6eb68d405f7d19b8f79a650e35"
                };
                // Every field is flagged `Dirty` and the request sets `Persist`. The rec id comes
                // from the save response and is used for every later server read.
                var recId = LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest
                {
                    BusObId = WorkOrderBusObId,
                    Persist = true,
                    Fields = values.Select(v => new FieldTemplateItem { Name = v.Key, Value = v.Value, Dirty = true }).ToList()
                }).BusObRecId;
                // The local copy does not exist yet, so `Fields` is left null for now.
                _seeded[title] = (recId, null);
                return title;
            }).ToArray();
            // The two YES taps answer the app's prompts once seeding is done. This is why the
            // download that follows sees the seeded orders.
            AppHost.Tap("YES");
            AppHost.Tap("YES");
            // The wait ends when no popup remains, and it gets a longer limit of 120 for the
            // import and download.
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any(), 120);
            foreach (var title in titles)
            {
                // Takes the snapshot of the downloaded local JSON that `Stored` later compares
                // against. If no local row exists, the snapshot is null.
                _seeded[title] = (_seeded[title].RecId, AppHost.Run(() => LocalFields(_seeded[title].RecId)));
            }

            return (app, titles);
        }

        /// <summary>
        /// The work order list, from the shell's flyout.
        /// </summary>
        private static MainScreenViewModel WorkOrders(App app)
        {
            // The flyout's WorkOrder item is run through its command. The wait also requires the
            // app's selected object type to be a work order, so a list left over from another type
            // is not used.
            AppHost.Run(() => ((ShellViewModel)app.MainPage.BindingContext).WorkOrder.Command.Execute(null));
            AppHost.WaitFor(() => Page()?.BindingContext is MainScreenViewModel list && list.ItemsListView != null && StaticData.Instance.UserSelectLanneviaObjects is Models.LanneviaBusinessObjects.WorkOrder);
            return (MainScreenViewModel)AppHost.Run(() => Page().BindingContext);
        }

        /// <summary>
        /// The list's "New Work Order", once the form is set up.
        /// </summary>
        private static NewWorkOrderViewModel NewWorkOrder(App app)
        {
            var list = WorkOrders(app);
            // The "New Work Order" item is reached by its index (3) in the task bar, so no label
            // is passed.
            TapTaskBar(AppHost.Run(() => list.TaskBarItems), null, 3);
            // The form only counts as ready once its `SubPage` is set and no popup is covering it.
            AppHost.WaitFor(() => Page()?.BindingContext is NewWorkOrderViewModel form && form.SubPage != null && !PopupNavigation.Instance.PopupStack.Any());
            return (NewWorkOrderViewModel)AppHost.Run(() => Page().BindingContext);
        }

        /// <summary>
        /// Opens the work order with this title from my list.
        /// </summary>
        private static WorkOrderViewModel Open(App app, string title)
        {
            var list = WorkOrders(app);
            // `Single` throws if the title is missing from the list or appears twice. GUID titles
            // keep each one unique.
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemsListView.Single(i => i.Description == title)));
            AppHost.WaitFor(() => Page()?.BindingContext is WorkOrderViewModel);
            return (WorkOrderViewModel)AppHost.Run(() => Page().BindingContext);
        }

        /// <summary>
        /// The status icon: the labels of the statuses the selector then offers.
        /// </summary>
        private static string[] Offered(WorkOrderViewModel wo)
        {
            // Opens the status selector and leaves it open. Only enabled items count as offered.
            AppHost.Run(() => wo.StatusTapped.Execute(null));
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is WorkOrderStatusSelector);
            return AppHost.Run(() => StatusItems().Where(i => i.IsEnabled).Select(i => i.Label).ToArray());
        }

        /// <summary>
        /// The status icon, then the selector's item with this label (which must be offered).
        /// </summary>
        private static void TapStatus(WorkOrderViewModel wo, string label)
        {
            // `Offered` both opens the selector and checks that the label is available. The item
            // is then tapped through its first gesture recognizer.
            Assert.Contains(label, Offered(wo));
            AppHost.Run(() =>
            {
                var item = StatusItems().Single(i => i.Label == label);
                ((TapGestureRecognizer)item.GestureRecognizers[0]).SendTapped(item);
            });
            // Returns once no status selector remains on the popup stack.
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any(p => p is WorkOrderStatusSelector));
        }

        /// <summary>
        /// Reads only the topmost popup, so the selector must be the last one pushed.
        /// </summary>
        private static IEnumerable<StatusItem> StatusItems() => Elements(PopupNavigation.Instance.PopupStack.Last()).OfType<StatusItem>();

        /// <summary>
        /// The classification popup: source, priority, category and subcategory picked, cost center
        /// typed, SAVE confirmed.
        /// </summary>
        private static void Classify(StackLayout taskBar, string source, string priority, string category, string subCategory, string costCenter)
        {
            TapTaskBar(taskBar, "Classification");
            var classification = Popup<WorkOrderClassificationViewModel>();
            AppHost.Run(() => classification.OpenSource.Execute(null));
            Pick(source);
            AppHost.Run(() => classification.OpenPriority.Execute(null));
            Pick(priority);
            AppHost.Run(() => classification.OpenCategory.Execute(null));
            Pick(category);
            AppHost.Run(() => classification.OpenSubCategory.Execute(null));
            Pick(subCategory);
            AppHost.Run(() =>
            {
                classification.CostCenter = costCenter;
                classification.Save.Execute(null);
            });
            AppHost.Tap("YES");
        }

        /// <summary>
        /// The owner card of the details page.
        /// </summary>
        private static UserViewModel OpenOwner(WorkOrderViewModel wo)
        {
            // The details page's `User` command opens the owner popup, whose view model is
            // returned.
            AppHost.Run(() => wo.User.Execute(null));
            return Popup<UserViewModel>();
        }

        /// <summary>
        /// The taskbar's config item popup, searched for this text.
        /// </summary>
        private static CmdbPopUpViewModel OpenConfigItem(WorkOrderViewModel wo, string search)
        {
            // The search text is set before `Search` runs in the same call, so the search uses it.
            TapTaskBar(AppHost.Run(() => wo.TaskBarItems), "Config item");
            var cmdb = Popup<CmdbPopUpViewModel>();
            AppHost.Run(() =>
            {
                cmdb.SearchText = search;
                cmdb.Search.Execute(null);
            });
            return cmdb;
        }

        /// <summary>
        /// A negative index selects the item by label, and `Single` fails if the label is absent or
        /// repeated. Otherwise the child at that index is cast to `TaskBarItem`.
        /// </summary>
        private static void TapTaskBar(StackLayout taskBar, string label, int index = -1) => AppHost.Run(() =>
            (index < 0 ? taskBar.Children.OfType<TaskBarItem>().Single(i => i.Label == label) : (TaskBarItem)taskBar.Children[index]).TapCommand.Execute(null));

        /// <summary>
        /// A day tapped twice on the calendar popup.
        /// </summary>
        private static void TapDay(DateTime day)
        {
            // Waits for the calendar popup before setting a date. Each of the two passes sets
            // `SelectedDate` and then runs `DateCommand` for the day.
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.Popup.Calender);
            AppHost.Run(() =>
            {
                var calendar = Elements(PopupNavigation.Instance.PopupStack.Last()).OfType<XamForms.Controls.Calendar>().Single();
                for (var i = 0; i < 2; i++)
                {
                    calendar.SelectedDate = day;
                    calendar.DateCommand.Execute(day);
                }
            });
        }

        /// <summary>
        /// The view model of the topmost popup (or of a view in it), once there is one.
        /// </summary>
        private static T Popup<T>() where T : class
        {
            // `found` is assigned inside the predicate, so the value that ended the wait is the
            // one returned. It is the first element in the walk from the popup downward whose
            // binding context is a `T`.
            T found = null;
            AppHost.WaitFor(() => (found = Elements(PopupNavigation.Instance.PopupStack.LastOrDefault()).Select(e => e.BindingContext).OfType<T>().FirstOrDefault()) != null);
            return found;
        }

        /// <summary>
        /// Taps the row of the topmost popup's list that shows this text.
        /// </summary>
        private static void Pick(string text) => AppHost.WaitFor(() =>
        {
            // Looks at the first `ListView` in the topmost popup. The wait goes on while there is
            // no popup, no list or no items.
            var list = Elements(PopupNavigation.Instance.PopupStack.LastOrDefault()).OfType<ListView>().FirstOrDefault();
            var items = list?.ItemsSource?.Cast<object>().ToList();
            // A row matches if any public, non-indexed string property equals the text. For
            // example, an item whose `Name` is "High" matches Pick("High"), and the first matching
            // row wins.
            var index = items?.FindIndex(i => i.GetType().GetProperties().Any(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0 && (string)p.GetValue(i) == text)) ?? -1;
            if (index < 0) return false;
            list.NotifyRowTapped(index, null);
            return true;
        });

        /// <summary>
        /// Removes only the topmost popup.
        /// </summary>
        private static void ClosePopup() => AppHost.Run(() => PopupNavigation.Instance.PopAsync());

        /// <summary>
        /// The work order as the server holds it once the app has stored a change locally and
        /// finished uploading (the server is read only then: the app and this read share one
        /// token).
        /// </summary>
        private ReadResponse Stored(string title)
        {
            // The test must have changed the order locally. Otherwise the JSON never differs from
            // the snapshot and the wait runs until its limit.
            AppHost.WaitFor(() => LocalFields(_seeded[title].RecId) != _seeded[title].Fields && !PopupNavigation.Instance.PopupStack.Any(p => p is Views.Popup.ActivityPopup));
            return Server(_seeded[title].RecId);
        }

        /// <summary>
        /// Reads the first local `ReadResponse` row with this rec id, or null when there is none.
        /// </summary>
        private static string LocalFields(string recId) =>
            Helpers.Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().Where(r => r.BusObRecId == recId).FirstOrDefault()?.FieldsJson;

        /// <summary>
        /// The work order as the server holds it now.
        /// </summary>
        private ReadResponse Unchanged(string title) => Server(_seeded[title].RecId);

        /// <summary>
        /// A work order read back through the app's connector.
        /// </summary>
        private static ReadResponse Server(string recId) =>
            LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(WorkOrderBusObId, recId);

        /// <summary>
        /// Walks the tree depth first, starting with the element itself and then its logical
        /// children. A null element gives an empty sequence, so lookups on an empty popup stack
        /// find nothing.
        /// </summary>
        private static IEnumerable<Element> Elements(Element element) => element == null
            ? Enumerable.Empty<Element>()
            : new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Elements));

        /// <summary>
        /// Null when no shell is current, which the waits above treat as not ready yet.
        /// </summary>
        private static Page Page() => Shell.Current?.CurrentPage;
    }
}
