/*
 * End-to-end checks of approvals and configuration items, driven through the app's view models and
 * popups on the UI thread via AppHost.Run and checked against both server records (Steps.Server)
 * and the local SQLite rows. Each test starts the app with Steps.Ready, opens an entry from the
 * shell menu by label and public ID, acts on it, and then reads the saved record with a predicate
 * that picks the expected state. NewApproval creates fresh server records with a random suffix,
 * and the tests find their list rows by that unique text. Scan writes a QR picture into the device
 * folder before the app's scanner is opened.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.ViewModels;
using iService.Views.ConfigurationItem;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using ConfigurationItem = iService.Models.BusinessObjects.Major.ConfigurationItem;

namespace iService.Tests
{
    /// <summary>
    /// The facts share process-wide state: environment variables, the static database instance, the
    /// popup stack and the default thread culture. The assembly setting in AppHost runs them one at
    /// a time, which keeps them from disturbing each other.
    /// </summary>
    public class ApprovalAndConfigItemTests
    {
        /// <summary>
        /// Server record IDs of seeded items and of a user. They are used for server lookups and
        /// for a local row, and are matched exactly.
        /// </summary>
        private const string Laptop = "6bb8f77671b23f3a4e301593417bb802d76b10a5bd";
        private const string Printer = "ee59c9bbb8176ee96203f6449c7289ef067e39170b";
        private const string SamRivera = "0250fd00aa0274b4a0f833d24d047318cb98dac364";

        [Fact]
        public void TechnicianDecidesApprovalsAndViewsTheirParent()
        {
            var app = Steps.Ready();
            // The second approval reuses the first one's parent change request, so both must show
            // the same parent public ID.
            var (approve, approveId, parent) = NewApproval();
            var (deny, denyId, _) = NewApproval(parent);
            var parentId = parent.BusObPublicId;
            var me = AppHost.Run(() => StaticData.Instance.ActiveUser.RecordId);

            var shell = AppHost.Run(() => (ShellViewModel)app.MainPage.BindingContext);
            AppHost.Run(() => shell.ItemTapped.Execute(shell.ItemsListView.First(f => f.Label == "Approvals")));
            AppHost.WaitFor(() => Shell.Current.CurrentPage?.BindingContext is MainScreenViewModel main && main.Heading != null);
            var list = AppHost.Run(() => (MainScreenViewModel)Shell.Current.CurrentPage.BindingContext);
            // The approvals were saved after the app started, so the list is refreshed, and the
            // wait allows up to 60 seconds for the new row.
            AppHost.Run(() => list.RefreshCommand.Execute(null));
            AppHost.WaitFor(() => list.ItemsListView?.Any(i => i.Description == approve) == true, 60);
            var row = AppHost.Run(() => list.ItemsListView.First(i => i.Description == approve));
            // The row's date and time joined by a space must read as two-digit day and month, a
            // four-digit year and a 24-hour time.
            Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d$", row.Date + " " + row.Time);

            var approval = Steps.Open<ApprovalViewModel>(app, "Approvals", approve);
            // The deadline is shown time first, then two spaces, then the day-first date. It was
            // saved in en-US text, so this also checks that it was parsed back correctly.
            Assert.Equal(Deadline.ToString("HH:mm  dd/MM/yyyy"), approval.Deadline);
            Steps.TapTaskBar(approval, "Information");
            var popup = AppHost.Run(() => PopupNavigation.Instance.PopupStack.Last());
            // The information popup carries the parent's type and public ID, its owner and owning
            // team, its status and its short description.
            Assert.True(Steps.Shows(popup, "Parent ChangeRequest " + parentId) && Steps.Shows(popup, "Sam Rivera") && Steps.Shows(popup, "Facilities Dispatch"));
            Assert.True(Steps.Shows(popup, "Waiting for approval") && Steps.Shows(popup, "Parent of " + approve));
            var mail = AppHost.Run(() => Steps.Find<CustomSvgImageButton>(popup));
            AppHost.Run(() => mail.TappedCommand.Execute(null));
            // Launches are recorded as tab-separated fields. The subject is the parent's public
            // ID, then a space, then its short description.
            AppHost.WaitFor(() => Steps.Launches().Contains("Email\tto=srivera@company.example\tsubject=" + parentId + " Parent of " + approve));
            // The popup's other image button is the phone button. The dialer launch is expected
            // only after the host has answered the prompt for that number.
            AppHost.Run(() => Steps.Find<CustomSvgImageButton>(popup, b => b != mail).TappedCommand.Execute(null));
            AppHost.WaitFor(() => Host.HostPlatform.Answer("+1 555 0201"));
            AppHost.WaitFor(() => Steps.Launches().Contains("PhoneDialer\tnumber=+1 555 0201"));
            // Closes the information popup so that the comment editor and buttons on the page are
            // the ones acted on next.
            AppHost.Run(() => approval.Close.Execute(null));

            AppHost.Run(() => Steps.Find<CustomEditor>(Shell.Current.CurrentPage, e => e.HeaderText == "Comments").Text = "Budget agreed");
            Steps.TapButton("Approve");
            var approved = Steps.Server("Approval", approveId, r => r.ReadFieldInformation("Status") == "Approved");
            // The approver recorded on the server is the active user's record ID, not the name
            // shown in the app.
            Assert.Equal(me, approved.ReadFieldInformation("ActualApprovedByID"));
            Assert.Equal("Budget agreed", approved.ReadFieldInformation("ApproverComment"));
            Assert.NotEmpty(approved.ReadFieldInformation("WhenApprovedDenied"));
            // Once decided, the approval locks: Deny is disabled and the comments become
            // read-only.
            AppHost.WaitFor(() => !Steps.Find<Button>(Shell.Current.CurrentPage, b => b.Text == "Deny").IsEnabled);
            Assert.True(AppHost.Run(() => Steps.Find<CustomEditor>(Shell.Current.CurrentPage, e => e.HeaderText == "Comments").IsReadOnly));

            approval = Steps.Open<ApprovalViewModel>(app, "Approvals", deny);
            Steps.TapTaskBar(approval, "Information");
            Assert.True(Steps.Shows(AppHost.Run(() => PopupNavigation.Instance.PopupStack.Last()), "Parent ChangeRequest " + parentId));
            AppHost.Run(() => approval.Close.Execute(null));
            Steps.TapButton("Deny");
            // The deny path only needs the server status to change, so the returned record is not
            // kept.
            Steps.Server("Approval", denyId, r => r.ReadFieldInformation("Status") == "Denied");
        }

        [Fact]
        public void TechnicianChangesConfigItemStatus()
        {
            var app = Steps.Ready();
            // The current modification time is kept so a later save can be detected by its change.
            var before = Steps.Server("ConfigurationItem", Laptop, r => true).ReadFieldInformation("LastModifiedDateTime");
            // The list shows when the item was created, on a phone in another language too.
            var created = DateTime.Parse(Steps.Server("ConfigurationItem", Laptop, r => true).ReadFieldInformation("CreatedDateTime"), System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            var culture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            // The list must show the creation time in day-first form while the server text is
            // month-first. The default culture applies to every thread that has not set its own,
            // and the finally block restores it for the other tests.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-GB");
            try
            {
                var shell = AppHost.Run(() => (ShellViewModel)app.MainPage.BindingContext);
                AppHost.Run(() => shell.ItemTapped.Execute(shell.ItemsListView.First(f => f.Label == "Configuration items")));
                AppHost.WaitFor(() => (Shell.Current.CurrentPage?.BindingContext as MainScreenViewModel)?.ItemsListView?.Any(i => i.BusObPublicId == "LT-0001") == true);
                var row = AppHost.Run(() => ((MainScreenViewModel)Shell.Current.CurrentPage.BindingContext).ItemsListView.First(i => i.BusObPublicId == "LT-0001"));
                Assert.Equal(created.ToString("dd/MM/yyyy HH:mm"), row.Date + " " + row.Time);
            }
            finally
            {
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            }

            var item = Steps.Open<ConfigurationItemViewModel>(app, "Configuration items", "LT-0001");
            // The header is found as the stack whose first label holds the business object type
            // name.
            var header = AppHost.Run(() => Steps.Find<StackLayout>(Shell.Current.CurrentPage, s => s.Children.FirstOrDefault() is Label l && l.Text == "ConfigurationItem"));
            Assert.True(Steps.Shows(header, "LT-0001"));

            AppHost.Run(() => item.StatusTapped.Execute(null));
            Steps.TapStatus("Down");
            // The record counts as saved only once its modification time differs from the value
            // read before.
            var saved = Steps.Server("ConfigurationItem", Laptop, r => r.ReadFieldInformation("LastModifiedDateTime") != before);
            Assert.Equal("Down", saved.ReadFieldInformation("AssetStatus"));
            // Reopening the item shows the status as reloaded, not just the value held by the open
            // view model.
            Assert.Equal("Down", Steps.Open<ConfigurationItemViewModel>(app, "Configuration items", "LT-0001").AssetStatus);

            // A technician in no team takes ownership of an item nobody owns; it keeps its team.
            AppHost.Run(() =>
            {
                // Clears the printer's owner in the local database only, so the app sees an item
                // nobody owns.
                var printer = SqlDbBase.Instance.DatabaseConnection.Get<ConfigurationItem>(Printer);
                printer.AssignedToID = printer.AssignedTo = string.Empty;
                SqlDbBase.Instance.DatabaseConnection.Update(printer);
            });
            item = Steps.Open<ConfigurationItemViewModel>(app, "Configuration items", "PR-0003", true);
            // With the active user in no team, "YES" accepts taking ownership, and the saved item
            // must keep its existing team.
            AppHost.Run(() => StaticData.Instance.ActiveUser.Teams.Clear());
            AppHost.Run(() => item.StatusTapped.Execute(null));
            AppHost.Tap("YES");
            Steps.TapStatus("Down");
            Assert.Equal("Facilities Dispatch", Steps.Server("ConfigurationItem", Printer, r => r.ReadFieldInformation("AssetStatus") == "Down").ReadFieldInformation("AssignedTeam"));
        }

        [Fact]
        public void TechnicianFindsConfigItemsBySearchAndScanAndEditsOne()
        {
            var app = Steps.Ready();
            // Written before the item is opened so the scanner later finds this picture and
            // switches the popup to that item.
            Scan(AppHost.DeviceFolder, "PR-0003");
            var item = Steps.Open<ConfigurationItemViewModel>(app, "Configuration items", "LT-0001");
            Steps.TapTaskBar(item, "Edit");
            var cmdb = AppHost.Run(() => (CmdbPopUpViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext);

            AppHost.Run(() =>
            {
                cmdb.SearchText = "Facilities Dispatch";
                cmdb.Search.Execute(null);
            });
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Last() is CMDBPopUpList);
            AppHost.Run(() =>
            {
                var found = (CMDBPopUpListViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
                // A search by team name must return exactly these two items, sorted here because
                // the list order is not checked.
                Assert.Equal(new[] { "PC-0002", "PR-0003" }, found.ItemSource.Select(c => c.FriendlyName).OrderBy(n => n));
                var rows = Steps.Find<ListView>(PopupNavigation.Instance.PopupStack.Last()).TemplatedItems;
                // Templated rows line up with ItemSource by index, so each item's row is found by
                // its index, and its cached image must have a source.
                Assert.All(found.ItemSource, c => Assert.NotNull(Steps.Find<FFImageLoading.Forms.CachedImage>(((ViewCell)rows[found.ItemSource.IndexOf(c)]).View).Source));
                found.ItemTapped.Execute(found.ItemSource.First(c => c.FriendlyName == "PC-0002"));
            });
            // Picking an item closes the result list and loads that item into the edit popup.
            AppHost.WaitFor(() => cmdb.FriendlyName == "PC-0002" && PopupNavigation.Instance.PopupStack.Last().BindingContext == cmdb);

            AppHost.Run(() => cmdb.OpenBarCodeScanner.Execute(null));
            AppHost.WaitFor(() => cmdb.FriendlyName == "PR-0003" && PopupNavigation.Instance.PopupStack.Last().BindingContext == cmdb);
            AppHost.Run(() => cmdb.UserTapped.Execute(null));
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Last().BindingContext is UserListViewModel);
            AppHost.Run(() =>
            {
                var users = (UserListViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
                // The chosen owner is the active user, which is why the owner saved later is
                // compared with the active user's record ID.
                users.ItemTapped.Execute(users.ItemSource.First(u => u.FullName == "Alex Morgan"));
            });
            AppHost.Run(() => cmdb.CustomerTapped.Execute(null));
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Last().BindingContext is CustomerListViewModel);
            AppHost.Run(() =>
            {
                var customers = (CustomerListViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
                customers.ItemTapped.Execute(customers.ItemSource.First(c => c.FullName == "Chris Diaz"));
            });
            // Exactly one popup is bound to the edit view model, and its card shows the chosen
            // customer's and owner's email addresses.
            var card = AppHost.Run(() => PopupNavigation.Instance.PopupStack.Single(p => p.BindingContext == cmdb));
            Assert.True(Steps.Shows(card, "chris.diaz@customer.example") && Steps.Shows(card, "amorgan@company.example"));
            AppHost.Run(() => cmdb.StatusTapped.Execute(null));
            Steps.Pick<StatusListItem>(s => s.Status == "In Repair");
            // The name is unique so the server predicate can only match this save.
            var name = "Printer " + Guid.NewGuid().ToString("N").Substring(0, 8);
            AppHost.Run(() =>
            {
                cmdb.FriendlyName = name;
                cmdb.Save.Execute(null);
            });

            var saved = Steps.Server("ConfigurationItem", Printer, r => r.ReadFieldInformation("FriendlyName") == name);
            var me = AppHost.Run(() => StaticData.Instance.ActiveUser.RecordId);
            Assert.Equal(me, saved.ReadFieldInformation("OwnedByID"));
            // The chosen customer's record ID, compared as stored.
            Assert.Equal("754e456f1cd358c920201ce3c2f87121cb8753da0d", saved.ReadFieldInformation("PrimaryUserRecID"));
            Assert.Equal("In Repair", saved.ReadFieldInformation("AssetStatus"));
            var stored = AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Table<ConfigurationItem>().Single(c => c.BusObRecId == Printer));
            // The local row must mirror the save: the new name, the active user as assignee, the
            // customer's name and the new status.
            Assert.Equal((name, me, "Chris Diaz", "In Repair"), (stored.FriendlyName, stored.AssignedToID, stored.PrimaryUserName, stored.Status));
        }

        [Fact]
        public void TechnicianViewsMoreInformationOnConfigItem()
        {
            var app = Steps.Ready();
            var item = Steps.Open<ConfigurationItemViewModel>(app, "Configuration items", "LT-0001");
            Steps.TapTaskBar(item, "Information");
            var popup = AppHost.Run(() => PopupNavigation.Instance.PopupStack.Last());
            // The popup lists the owner's name and contacts, the type, the public and lower-case
            // IDs, the maker, the status and the serial number.
            foreach (var text in new[] { "Alex Morgan", "amorgan@company.example", "+1 555 0100", "Computer", "LT-0001", "Laptop", "lt-0001", "Dell", "Active", "SN-LT-0001" })
                Assert.True(Steps.Shows(popup, text), text + " is not shown");
        }

        [Fact]
        public void OnlyTheOwnerChangesAConfigItemAndASearchNeedsAMatch()
        {
            var app = Steps.Ready();
            // This item is owned by someone else, so a status change is refused with a message
            // that must be dismissed.
            var item = Steps.Open<ConfigurationItemViewModel>(app, "Configuration items", "PC-0002", true);
            AppHost.Run(() => item.StatusTapped.Execute(null));
            Steps.Dismiss("You cannot action this task");

            Steps.TapTaskBar(item, "Edit");
            var cmdb = AppHost.Run(() => (CmdbPopUpViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext);
            AppHost.Run(() =>
            {
                cmdb.SearchText = "XX-9999";
                cmdb.Search.Execute(null);
            });
            // A search with no match shows a message, then returns to the edit popup with the
            // current item unchanged.
            Steps.Dismiss("No config items found");
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Last().BindingContext == cmdb);
            Assert.Equal("PC-0002", cmdb.FriendlyName);
        }

        /// <summary>
        /// An approval for amorgan, waiting, under a new change request of Sam Rivera's; its details
        /// are new.
        /// </summary>
        private static readonly DateTime Deadline = DateTime.Today.AddDays(2).AddHours(15).AddMinutes(30);

        /// <summary>
        /// Saves a change request unless a parent is passed in. It then saves an approval that
        /// waits on the active user and links to that parent by record ID, type ID, type name and
        /// public ID. It returns the approval's unique details, its record ID and the parent's save
        /// response.
        /// </summary>
        private static (string Details, string RecId, SaveResponse Parent) NewApproval(SaveResponse parent = null)
        {
            // Eight random hex characters make the details unique, and the parent's short
            // description is derived from them.
            var details = "Approve change " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var me = AppHost.Run(() => StaticData.Instance.ActiveUser.RecordId);
            var change = parent ?? Steps.Save("ChangeRequest", ("Title", details), ("ShortDescription", "Parent of " + details), ("Description", "Swap the core switch"),
                ("Status", "Waiting for approval"), ("OwnedBy", "Sam Rivera"), ("OwnedByID", SamRivera), ("OwnedByTeam", "Facilities Dispatch"),
                ("OwnedByEmail", "srivera@company.example"));
            var approval = Steps.Save("Approval", ("Details", details), ("Status", "Waiting"), ("ApproverID", me), ("ApproverName", "Alex Morgan"),
                ("Deadline", Deadline.ToString(System.Globalization.CultureInfo.GetCultureInfo("en-US"))),
                ("ParentRecID", change.BusObRecId), ("ParentTypeID", Steps.BusObId("ChangeRequest")), ("ParentTypeName", "ChangeRequest"),
                ("ParentPublicID", change.BusObPublicId));
            return (details, approval.BusObRecId, change);
        }

        /// <summary>
        /// Puts a picture of a QR code with the text in the device's camera folder.
        /// </summary>
        private static void Scan(string folder, string text)
        {
            // ZXing renders a 200 by 200 QR code as raw pixel data with four bytes per pixel in
            // BGRA order, which matches the Bgra8888 bitmap below.
            var pixels = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions { Width = 200, Height = 200 }
            }.Write(text);
            using var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888));
            // The whole pixel buffer, width times height times four bytes, is copied straight into
            // the bitmap's memory.
            Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
            using var png = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100);
            Directory.CreateDirectory(Path.Combine(folder, "Camera"));
            // The PNG goes into a Camera folder under the device folder, which is created first if
            // it is missing.
            File.WriteAllBytes(Path.Combine(folder, "Camera", "scan.png"), png.ToArray());
        }
    }
}
