using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.ViewModels;
using iService.Views.Journals;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace iService.Tests
{
    public class TicketActionTests
    {
        private const string IncidentBusObId = "e37d90c54a8efe23574c82368e467eb384c514720b";
        private const string PatLee = "e37844d5086c65ca6eb68d405f7d19b8f79a650e35";
        private readonly ITestOutputHelper _out;
        public TicketActionTests(ITestOutputHelper output) { _out = output; }

        [Fact]
        public void TechnicianReadsSearchesAndOpensJournals()
        {
            Login();
            var incident = CreateIncident("Journals " + Guid.NewGuid().ToString("N").Substring(0, 6));
            AddJournal(incident, "b1ad75e1d8eb3b31c2feecca3e08d196e58cc42b92", "Journal - Note", "Called the customer and left a voicemail.");
            AddJournal(incident, "52b060ef0dc2ed2c18d2280da8ca59e69409af764e", "Journal - Remote Support History", "Remote session", "chat text");
            var vm = OpenIncident(incident);

            AppHost.Run(() => TaskBar(vm, "Journals").Execute(null));
            var list = AppHost.Run(() => (JournalListViewModel)Top<JournalsList>().BindingContext);
            AppHost.WaitFor(() => list.ItemsListView?.Count == 2 && !PopupNavigation.Instance.PopupStack.Any(p => p is iService.Views.Popup.ActivityPopup));
            _out.WriteLine(AppHost.Run(AppHost.Screen));

            AppHost.Run(() => { list.SearchText = "VOICEMAIL"; list.Search.Execute(null); });
            AppHost.WaitFor(() => list.ItemsListView.Count == 1);
            AppHost.Run(() => { list.SearchText = "remote"; list.Search.Execute(null); });
            AppHost.WaitFor(() => list.ItemsListView.Count == 1 && list.ItemsListView[0].JournalType == "Journal - Remote Support History");
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemsListView[0]));
            AppHost.WaitFor(() => Top<Journals>() != null);
            _out.WriteLine(AppHost.Run(AppHost.Screen));
        }

        [Fact]
        public void TechnicianAddsJournalNote()
        {
            Login();
            var incident = CreateIncident("Journal note " + Guid.NewGuid().ToString("N").Substring(0, 6));
            var vm = OpenIncident(incident);
            AppHost.Run(() => TaskBar(vm, "Journals").Execute(null));
            var list = AppHost.Run(() => (JournalListViewModel)Top<JournalsList>().BindingContext);
            AppHost.WaitFor(() => list.ItemsListView != null && !PopupNavigation.Instance.PopupStack.Any(p => p is iService.Views.Popup.ActivityPopup));

            AppHost.Run(() => list.NewJournal.Execute(null));
            AppHost.WaitFor(() => Top<NewJournalNote>() != null);
            var note = AppHost.Run(() => (NewJournalNoteViewModel)Top<NewJournalNote>().BindingContext);
            AppHost.Run(() => note.OpenQuickJournal.Execute(null));
            Pick("Left voicemail");
            AppHost.Run(() => note.Save.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Please select priority."));
            _out.WriteLine(AppHost.Run(AppHost.Screen));
            AppHost.Tap("OK");
            AppHost.Run(() => note.OpenPriority.Execute(null));
            Pick("High");
            AppHost.Run(() => note.Save.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("uploaded"), 60);
            _out.WriteLine(AppHost.Run(AppHost.Screen));
            AppHost.Tap("OK");
            AppHost.WaitFor(() => Top<NewJournalNote>() == null && list.ItemsListView.Count == 1);
            _out.WriteLine(string.Join(" | ", AppHost.Run(() => list.ItemsListView.Select(j => j.BusObRecId + " " + j.JournalType + " " + j.Details + " " + j.CreatedBy))));
        }

        [Fact]
        public void TechnicianRunsOneStep()
        {
            Login();
            var incident = CreateIncident("One-step " + Guid.NewGuid().ToString("N").Substring(0, 6));
            var vm = OpenIncident(incident);
            AppHost.Run(() => TaskBar(vm, "One-steps").Execute(null));
            AppHost.WaitFor(() => Top<iService.Views.OneSteps.OneStepList>() != null);
            var list = AppHost.Run(() => (OneStepListViewModel)Top<iService.Views.OneSteps.OneStepList>().BindingContext);
            AppHost.WaitFor(() => list.ItemSource != null);
            _out.WriteLine(string.Join(",", AppHost.Run(() => list.ItemSource.Select(i => i.Label))));
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemSource.Single(i => i.Label == "Status")));
            _out.WriteLine(string.Join(",", AppHost.Run(() => list.ItemSource.Select(i => i.Label))));
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemSource.Single(i => i.Label == "Drive to Site")));
            AppHost.WaitFor(() => AppHost.Screen().Contains("One-steps completed"));
            _out.WriteLine(AppHost.Run(AppHost.Screen));
            var server = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(IncidentBusObId, incident.BusObRecId);
            _out.WriteLine(server.ReadFieldInformation("Status"));
        }

        [Fact]
        public void TechnicianDownloadsAndOpensAttachment()
        {
            Login();
            var incident = CreateIncident("Attachments " + Guid.NewGuid().ToString("N").Substring(0, 6));
            LanneviaBusinessObjectApi.Instance.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(new byte[] { 1, 2, 3 }, "meter.txt", IncidentBusObId, incident.BusObRecId, 0, 3);
            LanneviaBusinessObjectApi.Instance.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(new byte[] { 4, 5 }, "invoice.pdf", IncidentBusObId, incident.BusObRecId, 0, 2);
            var vm = OpenIncident(incident);
            AppHost.Run(() => TaskBar(vm, "Attachments").Execute(null));
            AppHost.WaitFor(() => Top<iService.Views.Popup.BasePopUpPage>() != null);
            var attachments = AppHost.Run(() => (AttachmentViewModel)Top<iService.Views.Popup.BasePopUpPage>().SubPage.BindingContext);
            AppHost.WaitFor(() => attachments.ItemSource?.Count == 2 && !PopupNavigation.Instance.PopupStack.Any(p => p is iService.Views.Popup.ActivityPopup));
            AppHost.Run(() => attachments.OpenSelectedItem.Execute(attachments.ItemSource.Single(a => a.DisplayText == "invoice.pdf")));
            AppHost.Tap("YES");
            AppHost.WaitFor(() => File.Exists(Path.Combine(AppHost.DeviceFolder, "launches.txt")));
            _out.WriteLine(File.ReadAllText(Path.Combine(AppHost.DeviceFolder, "launches.txt")));
        }

        [Fact]
        public void TechnicianAddsPhotoAndFile()
        {
            Login();
            var incident = CreateIncident("Add attachment " + Guid.NewGuid().ToString("N").Substring(0, 6));
            var vm = OpenIncident(incident);
            AppHost.Run(() => TaskBar(vm, "Attachments").Execute(null));
            AppHost.WaitFor(() => Top<iService.Views.Popup.BasePopUpPage>() != null);
            var attachments = AppHost.Run(() => (AttachmentViewModel)Top<iService.Views.Popup.BasePopUpPage>().SubPage.BindingContext);
            AppHost.WaitFor(() => attachments.ItemSource != null && !PopupNavigation.Instance.PopupStack.Any(p => p is iService.Views.Popup.ActivityPopup));
            WriteImage("Camera", "photo.png", 640, 480);
            AppHost.Run(() => attachments.OpenAttachment.Execute(null));
            AppHost.Tap("Use camera");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Attachment uploaded"), 60);
            _out.WriteLine(AppHost.Run(AppHost.Screen));
            AppHost.Tap("OK");
            WriteImage("Files", "plan.png", 300, 200);
            AppHost.Run(() => attachments.OpenAttachment.Execute(null));
            AppHost.Tap("Add files");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Attachment uploaded"), 60);
            AppHost.Tap("OK");
            var list = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectAttachmentsV1(new AttachmentsRequest { BusObId = IncidentBusObId, BusObRecId = incident.BusObRecId });
            foreach (var a in list.Attachments)
            {
                var bytes = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectAttachmentByAttachmentIdV1(a.AttachmentId, IncidentBusObId, incident.BusObRecId);
                using var codec = SkiaSharp.SKCodec.Create(new MemoryStream(bytes));
                _out.WriteLine(a.DisplayText + " " + codec.EncodedFormat + " " + codec.Info.Width + "x" + codec.Info.Height);
            }
        }

        [Fact]
        public void TechnicianCapturesSignature()
        {
            Login();
            var incident = CreateIncident("Signature " + Guid.NewGuid().ToString("N").Substring(0, 6));
            var vm = OpenIncident(incident);
            AppHost.Run(() => vm.StatusTapped.Execute(null));
            AppHost.WaitFor(() => Top<iService.Views.Incidents.IncidentStatusSelector>() != null);
            AppHost.Run(() => TapGesture(Find<StatusItem>(Top<iService.Views.Incidents.IncidentStatusSelector>()).Single(i => i.Label == "Pending")));
            AppHost.WaitFor(() => Top<iService.Views.Incidents.IncidentStatusSelector>() == null);
            TapButton("Signature");
            AppHost.WaitFor(() => Top<iService.Views.Popup.SignaturePopup>() != null);
            var signature = AppHost.Run(() => (SignaturePopupViewModel)Top<iService.Views.Popup.SignaturePopup>().BindingContext);
            AppHost.Run(() => signature.Save.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Please place your signature on the form."));
            AppHost.Tap("OK");
            AppHost.Run(() =>
            {
                Find<SignaturePad.Forms.SignaturePadView>(Top<iService.Views.Popup.SignaturePopup>()).Single().StrokeCompletedCommand.Execute(null);
                signature.FullName = "Pat Lee";
                signature.Designation = "Manager";
                signature.Save.Execute(null);
            });
            AppHost.WaitFor(() => AppHost.Screen().Contains("Attachment uploaded"), 60);
            _out.WriteLine(AppHost.Run(AppHost.Screen));
            var list = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectAttachmentsV1(new AttachmentsRequest { BusObId = IncidentBusObId, BusObRecId = incident.BusObRecId });
            _out.WriteLine(string.Join(",", list.Attachments.Select(a => a.DisplayText)));
        }

        [Fact]
        public void TechnicianContactsCustomer()
        {
            Login();
            var incident = CreateIncident("Contact " + Guid.NewGuid().ToString("N").Substring(0, 6));
            var vm = OpenIncident(incident);
            AppHost.Run(() => TaskBar(vm, "Customer").Execute(null));
            AppHost.WaitFor(() => Top<iService.Views.Popup.BasePopUpPage>() != null);
            var customer = AppHost.Run(() => (CustomerViewModel)Top<iService.Views.Popup.BasePopUpPage>().SubPage.BindingContext);
            AnswerActionSheet("+1 555 0300");
            AppHost.Run(() => customer.OpenMail.Execute(null));
            AppHost.Run(() => customer.OpenPhone.Execute(null));
            AppHost.Run(() => customer.OpenLocation.Execute(null));
            AppHost.WaitFor(() => Launches().Count() == 3);
            _out.WriteLine(string.Join("\n", Launches()));
        }

        [Fact]
        public void TechnicianContactsOwner()
        {
            Login();
            var incident = CreateIncident("Owner " + Guid.NewGuid().ToString("N").Substring(0, 6));
            var vm = OpenIncident(incident);
            AppHost.Run(() => vm.User.Execute(null));
            AppHost.WaitFor(() => Top<iService.Views.User.User>() != null);
            var user = AppHost.Run(() => (UserViewModel)Top<iService.Views.User.User>().BindingContext);
            AnswerActionSheet("+1 555 0100");
            AppHost.Run(() => user.OpenMail.Execute(null));
            AppHost.Run(() => user.OpenPhone.Execute(null));
            AppHost.WaitFor(() => Launches().Count() == 2);
            _out.WriteLine(string.Join("\n", Launches()));
        }

        [Fact]
        public void TechnicianViewsDescriptionAsHtml()
        {
            Login();
            var incident = CreateIncident("Html " + Guid.NewGuid().ToString("N").Substring(0, 6));
            var vm = OpenIncident(incident);
            AppHost.Run(() => TapGesture(Find<View>(Find<CustomEditor>(Shell.Current.CurrentPage).Single(e => (string)e.HtmlCommandParameter == "Description")).First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())));
            AppHost.WaitFor(() => Top<iService.Views.Popup.HtmlView>() != null);
            _out.WriteLine(AppHost.Run(() => ((HtmlWebViewSource)Find<WebView>(Top<iService.Views.Popup.HtmlView>()).Single().Source).Html));
            _out.WriteLine(AppHost.Run(AppHost.Screen));
        }

        /// <summary>
        /// Taps the button with this text on the shell's current page.
        /// </summary>
        private static void TapButton(string text)
        {
            AppHost.WaitFor(() => Find<Button>(Shell.Current.CurrentPage).Any(b => b.Text == text));
            AppHost.Run(() => ((IButtonController)Find<Button>(Shell.Current.CurrentPage).First(b => b.Text == text)).SendClicked());
        }

        private static void TapGesture(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);

        /// <summary>
        /// Answers the next action sheet the app shows with this choice; the phone shows action
        /// sheets of a page its platform has enabled.
        /// </summary>
        private static void AnswerActionSheet(string choice)
        {
            AppHost.Run(() => Application.Current.MainPage.IsPlatformEnabled = true);
            var owner = new object();
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(owner, Page.ActionSheetSignalName, (page, sheet) =>
            {
                MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(owner, Page.ActionSheetSignalName);
                sheet.SetResult(choice);
            });
        }

        private static IEnumerable<string> Launches()
        {
            var path = Path.Combine(AppHost.DeviceFolder, "launches.txt");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        private static void WriteImage(string folder, string name, int width, int height)
        {
            Directory.CreateDirectory(Path.Combine(AppHost.DeviceFolder, folder));
            using var bitmap = new SkiaSharp.SKBitmap(width, height);
            bitmap.Erase(SkiaSharp.SKColors.CornflowerBlue);
            using var data = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(Path.Combine(AppHost.DeviceFolder, folder, name), data.ToArray());
        }

        /// <summary>
        /// Taps the row with this text in the pick list on top.
        /// </summary>
        private static void Pick(string text)
        {
            AppHost.WaitFor(() => Top<iService.Views.Popup.BasePopUpPage>()?.SubPage is iService.Views.Popup.ListViewPage);
            AppHost.Run(() =>
            {
                var listView = Find<ListView>(Top<iService.Views.Popup.BasePopUpPage>()).First();
                var items = listView.ItemsSource.Cast<LookupTableListItem>().ToList();
                listView.NotifyRowTapped(items.FindIndex(i => i.LookupTableItem == text), null);
            });
        }

        private static IEnumerable<T> Find<T>(Element element)
        {
            if (element is T found) yield return found;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var item in Find<T>(child))
                    yield return item;
        }

        private static void Login()
        {
            iService.Host.HostPlatform.Init();
            AppHost.Run(() => { PopupNavigation.Instance.PopAllAsync(); });
            AppHost.LoginTechnician();
            AppHost.Tap("YES");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Initial download"), 300);
            AppHost.Tap("NO");
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any(), 300);
        }

        private static SaveResponse CreateIncident(string shortDescription, string customer = PatLee)
        {
            var user = StaticData.Instance.ActiveUser;
            var fields = new Dictionary<string, string>
            {
                ["ShortDescription"] = shortDescription,
                ["Description"] = "Line one" + Environment.NewLine + "Line two",
                ["Status"] = "Assigned",
                ["Priority"] = "3",
                ["AssignedTo"] = user.ReadFieldInformation("FullName"),
                ["AssignedToID"] = user.RecordId,
                ["AssignedTeam"] = user.Teams[0].TeamName,
                ["AssignedTeamID"] = user.Teams[0].TeamId,
                ["CustomerRecID"] = customer,
                ["CustomerTypeID"] = "7c0ded0c5abac4e4bdfb216c8b40edc6bc80f63ff2"
            };
            return LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest
            {
                BusObId = IncidentBusObId,
                Fields = fields.Select(f => new FieldTemplateItem { Name = f.Key, Value = f.Value, Dirty = true }).ToList(),
                Persist = true
            });
        }

        private static void AddJournal(SaveResponse incident, string busObId, string type, string details, string chat = null)
        {
            LanneviaBusinessObjectApi.Instance.BusinessObjectSaveRelatedBusinessObjectV1(new RelatedSaveRequest
            {
                ParentBusObId = IncidentBusObId,
                ParentBusObRecId = incident.BusObRecId,
                RelationshipId = "2e621e16d90c14b78f32ddb0da0d9bd8",
                BusObId = busObId,
                Fields = new List<FieldTemplateItem>
                {
                    new FieldTemplateItem { Name = "JournalTypeName", Value = type, Dirty = true },
                    new FieldTemplateItem { Name = "Details", Value = details, Dirty = true },
                    new FieldTemplateItem { Name = "ChatConversation", Value = chat, Dirty = true },
                    new FieldTemplateItem { Name = "CreatedBy", Value = "Pat Lee", Dirty = true }
                },
                Persist = true
            });
        }

        /// <summary>
        /// Refreshes the main screen and opens the incident from its list.
        /// </summary>
        private static IncidentViewModel OpenIncident(SaveResponse incident)
        {
            var main = AppHost.Run(() => (MainScreenViewModel)Shell.Current.CurrentPage.BindingContext);
            AppHost.Run(() => main.RefreshCommand.Execute(null));
            AppHost.WaitFor(() => main.ItemsListView?.Any(i => i.BusObRecId == incident.BusObRecId) == true && !PopupNavigation.Instance.PopupStack.Any(), 60);
            AppHost.Run(() => main.ItemTapped.Execute(main.ItemsListView.First(i => i.BusObRecId == incident.BusObRecId)));
            return AppHost.Run(() => (IncidentViewModel)Shell.Current.CurrentPage.BindingContext);
        }

        private static System.Windows.Input.ICommand TaskBar(ViewModelBase vm, string label) =>
            ((StackLayout)vm.GetType().GetProperty("TaskBarItems").GetValue(vm)).Children.OfType<TaskBarItem>().Single(i => i.Label == label).TapCommand;

        private static T Top<T>() where T : PopupPage => PopupNavigation.Instance.PopupStack.OfType<T>().LastOrDefault();
    }
}
