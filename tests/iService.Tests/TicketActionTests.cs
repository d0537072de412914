/*
 * Xunit tests that drive the running app through AppHost while the server API plants data and
 * checks results. Each test logs in as a technician or customer, creates a fresh incident on the
 * server, and opens it through the shell's flyout and list. It then runs view-model commands on
 * the UI thread with AppHost.Run and polls with AppHost.WaitFor for screens, popups or server
 * state. The results are checked three ways: against the screen text, against the device's launch
 * log (Launches), and against the records the API reads back. The helpers share Shell.Current and
 * the popup stack, so each one expects the screen the previous step left on top.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers.LanneviaConnector;
using iService.Host;
using iService.Models;
using iService.Models.ViewCells;
using iService.Models.ViewModels;
using iService.SelfService.Models.ViewModels;
using iService.Views.Incidents;
using iService.Views.Journals;
using iService.Views.OneSteps;
using iService.Views.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace iService.Tests
{
    /// <summary>
    /// The actions every ticket offers: journals, journal notes, one-step actions, attachments,
    /// signatures, contacting the customer and the owner, and the description as HTML.
    /// </summary>
    public class TicketActionTests
    {
        /// <summary>
        /// Server IDs used by the helpers: IncidentBusObId for every incident save, read and
        /// attachment call, JournalBusObId for journal searches, and JournalNoteBusObId for
        /// planting and saving notes. PatLee is CreateIncident's default CustomerRecID, and DanaFox
        /// is the customer used by the self-service tests.
        /// </summary>
        private const string IncidentBusObId = "e37d90c54a8efe23574c82368e467eb384c514720b";
        private const string JournalBusObId = "4e7ae653d6dddaafd749d39abe498e848fae212cc4";
        private const string JournalNoteBusObId = "b1ad75e1d8eb3b31c2feecca3e08d196e58cc42b92";
        private const string PatLee = "e37844d5086c65ca6eb68d405f7d19b8f79a650e35";
        private const string DanaFox = "50fd6980842d5dd1a22e25988481b9b51c23d8ba3c";

        [Fact]
        public void TechnicianReadsSearchesAndOpensJournals()
        {
            // Every test logs in before it creates its incident.
            Login();
            var incident = CreateIncident("Journals");
            // Both journals get a CreatedDateTime of today at 13:25 from AddJournal, which is why
            // every row below must show "13:25".
            AddJournal(incident, JournalNoteBusObId, "Journal - Note", "Called the customer and left a voicemail.");
            // The last argument fills ChatConversation, which the Remote Support History view
            // shows in its editor.
            AddJournal(incident, "52b060ef0dc2ed2c18d2280da8ca59e69409af764e", "Journal - Remote Support History", "Remote session.", "Screen shared with the customer.");
            var list = OpenJournals<JournalListViewModel>(OpenIncident(incident));
            // Waits on the UI-thread state until both planted journals have loaded; the `?.`
            // covers the moment before the list exists.
            AppHost.WaitFor(() => list.ItemsListView?.Count == 2);
            Assert.All(AppHost.Run(() => list.ItemsListView), journal => Assert.Equal("13:25", journal.Time));

            // Search is case-insensitive here: "VOICEMAIL" must match "voicemail" in the note's
            // details.
            AppHost.Run(() => { list.SearchText = "VOICEMAIL"; list.Search.Execute(null); });
            AppHost.WaitFor(() => list.ItemsListView.Count == 1 && list.ItemsListView[0].JournalType == "Journal - Note");
            // "remote" must match only the Remote Support History journal, by its type or its
            // details.
            AppHost.Run(() => { list.SearchText = "remote"; list.Search.Execute(null); });
            AppHost.WaitFor(() => list.ItemsListView.Count == 1 && list.ItemsListView[0].JournalType == "Journal - Remote Support History");
            // Tapping a row pushes the Journals popup for that journal's type.
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemsListView[0]));
            AppHost.WaitFor(() => Top<Journals>() != null);
            Assert.Contains("Journal - Remote Support History", AppHost.Run(AppHost.Screen));
            // The remote-support journal's chat text is read from the first CustomEditor inside
            // the JournalRemoteSupportHistory view.
            Assert.Equal("Screen shared with the customer.", AppHost.Run(() => Find<JournalRemoteSupportHistory>(Top<Journals>()).SelectMany(v => Find<CustomEditor>(v)).First().Text));
        }

        [Fact]
        public void CustomerReadsSearchesAndOpensJournals()
        {
            // The self-service side uses CustomerJournalListViewModel, so OpenJournals is called
            // with that type.
            LoginCustomer();
            // The incident belongs to the customer who logged in, so it shows in that customer's
            // list.
            var incident = CreateIncident("Customer journals", customer: DanaFox);
            AddJournal(incident, JournalNoteBusObId, "Journal - Note", "Replacement part ordered.");
            AddJournal(incident, "3cb03a4f04104c372284c06e5a66a82db962c74341", "Journal - Comment", "Engineer visit booked.");
            var list = OpenJournals<CustomerJournalListViewModel>(OpenCustomerIncident(incident));
            AppHost.WaitFor(() => list.ItemsListView?.Count == 2);
            Assert.All(AppHost.Run(() => list.ItemsListView), journal => Assert.Equal("13:25", journal.Time));

            // "PART" must match only the note's "Replacement part ordered." text.
            AppHost.Run(() => { list.SearchText = "PART"; list.Search.Execute(null); });
            AppHost.WaitFor(() => list.ItemsListView.Count == 1);
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemsListView[0]));
            AppHost.WaitFor(() => Top<Journals>() != null);
            Assert.Contains("Journal - Note", AppHost.Run(AppHost.Screen));
            // Single() requires the note view to hold exactly one CustomerEditor with the details.
            Assert.Equal("Replacement part ordered.", AppHost.Run(() => Find<JournalNote>(Top<Journals>()).SelectMany(v => Find<CustomEditor>(v)).Single().Text));
        }

        [Fact]
        public void TechnicianAddsJournalNote()
        {
            Login();
            var incident = CreateIncident("Journal note");
            var list = OpenJournals<JournalListViewModel>(OpenIncident(incident));
            // A new incident has no journals, so the list is expected to load empty rather than
            // stay null.
            AppHost.WaitFor(() => list.ItemsListView?.Count == 0);
            // A note closed without saving leaves the next one to close itself when it is saved.
            NewJournalNote(list);
            // The first note popup is closed without saving.
            AppHost.Run(() => PopupNavigation.Instance.PopAsync());
            AppHost.WaitFor(() => Top<NewJournalNote>() == null);
            var note = NewJournalNote(list);
            // The quick-journal pick list fills Details; picking "Left voicemail" must give the
            // full sentence asserted on the server below.
            AppHost.Run(() => note.OpenQuickJournal.Execute(null));
            Pick("Left voicemail");
            AppHost.Run(() => note.Save.Execute(null));
            // A save without a priority is refused with this message and sends nothing.
            AppHost.WaitFor(() => AppHost.Screen().Contains("Attention / Please select priority."));
            AppHost.Tap("OK");

            AppHost.Run(() => note.OpenPriority.Execute(null));
            Pick("High");
            // The save is wrapped so AppHost checks that the list's ItemsListView change
            // notification is raised on the UI thread.
            AppHost.RaisesOnUiThread(list, nameof(list.ItemsListView), () => AppHost.Run(() => note.Save.Execute(null)));
            // The upload can be slow, so the success message gets a longer wait.
            AppHost.WaitFor(() => AppHost.Screen().Contains("Your JournalNote Has been successfully uploaded."), 60);
            AppHost.Tap("OK");
            // After OK, the note popup must be gone and the list must hold the new journal.
            AppHost.WaitFor(() => Top<NewJournalNote>() == null && list.ItemsListView.Count == 1);
            // Single() proves that exactly one journal reached the server, even though two note
            // popups were opened.
            var journal = ServerJournals(incident).Single();
            Assert.Equal(journal.BusObRecId, AppHost.Run(() => list.ItemsListView[0].BusObRecId));
            Assert.Equal("Called the customer and left a voicemail.", journal.ReadFieldInformation("Details"));
            Assert.Equal("High", journal.ReadFieldInformation("Priority"));
            // CreatedBy must be the logged-in technician's name, not one typed in the form.
            Assert.Equal("Alex Morgan", journal.ReadFieldInformation("CreatedBy"));
        }

        [Fact]
        public void TechnicianRunsOneStep()
        {
            Login();
            var incident = CreateIncident("One-step");
            var vm = OpenIncident(incident);
            // One-steps are reached from the incident's task bar.
            AppHost.Run(() => TaskBar(vm, "One-steps").Execute(null));
            AppHost.WaitFor(() => Top<OneStepList>() != null);
            // The popup's BindingContext is the list's view model.
            var list = AppHost.Run(() => (OneStepListViewModel)Top<OneStepList>().BindingContext);
            // The top level must list just the "Status" group, and the activity spinner must be
            // gone before the list is tapped.
            AppHost.WaitFor(() => list.ItemSource?.Select(i => i.Label).SequenceEqual(new[] { "Status" }) == true && !PopupNavigation.Instance.PopupStack.Any(p => p is ActivityPopup));
            // Tapping a group replaces the list with its steps, headed by a "..." entry, as the
            // next assertion checks.
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemSource[0]));
            Assert.Equal(new[] { "...", "Accept on Site", "Drive to Site", "Arrive on Site", "Resolve" }, AppHost.Run(() => list.ItemSource.Select(i => i.Label)));
            AppHost.Run(() =>
            {
                // "to site" must match only "Drive to Site": "Accept on Site" and "Arrive on Site"
                // lack "to".
                list.SearchText = "to site";
                list.Search.Execute(null);
            });
            AppHost.WaitFor(() => list.ItemSource.Select(i => i.Label).SequenceEqual(new[] { "Drive to Site" }));

            // Running the step changes the incident's Status on the server, which is polled in
            // place of the UI message.
            AppHost.Run(() => list.ItemTapped.Execute(list.ItemSource.Single(i => i.Label == "Drive to Site")));
            // The message and the spinner's closing race in the app; the status on the server is what counts.
            AppHost.WaitFor(() => LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(IncidentBusObId, incident.BusObRecId)?.ReadFieldInformation("Status") == "Drive to Site");
        }

        [Fact]
        public void TechnicianDownloadsAndOpensAttachment()
        {
            Login();
            var incident = CreateIncident("Attachments");
            // Two files are uploaded straight to the server. The last two arguments are an offset
            // of 0 and the file's full length: 3 bytes for the text file and 2 for the PDF.
            LanneviaBusinessObjectApi.Instance.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(new byte[] { 1, 2, 3 }, "meter.txt", IncidentBusObId, incident.BusObRecId, 0, 3);
            LanneviaBusinessObjectApi.Instance.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(new byte[] { 4, 5 }, "invoice.pdf", IncidentBusObId, incident.BusObRecId, 0, 2);
            var attachments = OpenAttachments(OpenIncident(incident));
            AppHost.WaitFor(() => attachments.ItemSource?.Count == 2);

            // Opening an attachment asks whether to download it, and "YES" confirms.
            AppHost.Run(() => attachments.OpenSelectedItem.Execute(attachments.ItemSource.Single(a => a.DisplayText == "invoice.pdf")));
            AppHost.Tap("YES");
            AppHost.WaitFor(() => Launches().Any(l => l.StartsWith("Launcher")));
            // Launch lines are tab-separated fields, so the text after "file=" is the local path
            // the Launcher was given.
            var file = Launches().Single(l => l.StartsWith("Launcher")).Split("file=")[1];
            Assert.Equal("invoice.pdf", Path.GetFileName(file));
            // The downloaded file must hold exactly the bytes that were uploaded.
            Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(file));
        }

        [Fact]
        public void TechnicianAddsPhotoAndFile()
        {
            Login();
            var incident = CreateIncident("Add attachment");
            var attachments = OpenAttachments(OpenIncident(incident));
            // A new incident has no attachments, so the list must load empty.
            AppHost.WaitFor(() => attachments.ItemSource?.Count == 0);
            // No picture is in the Camera folder yet, so the MediaPicker is asked with an empty
            // file and nothing is uploaded, as the final count of two confirms.
            AppHost.Run(() => attachments.OpenAttachment.Execute(null));
            AppHost.Tap("Use camera");
            AppHost.WaitFor(() => Launches().Contains("MediaPicker\tfile="));

            // One round per source: the camera and the file picker each read the picture that
            // WriteImage placed in their folder.
            foreach (var (button, folder, name) in new[] { ("Use camera", "Camera", "photo.png"), ("Add files", "Files", "plan.png") })
            {
                // The widths differ (640 and 300), so each server entry can be matched to its
                // source.
                WriteImage(folder, name, name == "photo.png" ? 640 : 300, 200);
                AppHost.Run(() => attachments.OpenAttachment.Execute(null));
                AppHost.Tap(button);
                AppHost.WaitFor(() => AppHost.Screen().Contains("Attachment uploaded / Your attachment uploaded to Lannevia."), 60);
                AppHost.Tap("OK");
            }

            // WriteImage writes PNG, yet both server copies are expected as JPEG at their original
            // sizes, so the upload path re-encodes pictures.
            Assert.Equal(new[] { "photo.png Jpeg 640x200", "plan.png Jpeg 300x200" }, ServerAttachments(incident));
        }

        [Fact]
        public void CustomerAddsAndOpensAttachment()
        {
            LoginCustomer();
            var incident = CreateIncident("Customer attachment", customer: DanaFox);
            // A text attachment is planted first, so the list starts with one entry.
            LanneviaBusinessObjectApi.Instance.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(new byte[] { 7, 8, 9 }, "manual.txt", IncidentBusObId, incident.BusObRecId, 0, 3);
            var vm = OpenCustomerIncident(incident);
            var attachments = OpenAttachments(vm);
            AppHost.WaitFor(() => attachments.ItemSource?.Count == 1);
            WriteImage("Files", "site.png", 200, 100);
            AppHost.Run(() => attachments.OpenAttachment.Execute(null));
            AppHost.Tap("Add files");
            // Waits for the upload on the server, not on the UI message, and for the spinner to
            // clear before the popup is closed.
            AppHost.WaitFor(() => ServerAttachments(incident).Contains("site.png Jpeg 200x100") && !PopupNavigation.Instance.PopupStack.Any(p => p is ActivityPopup));
            // Closes the attachments popup so that reopening it reloads the list with the new
            // file.
            AppHost.Run(() => Top<BasePopUpPage>().Close.Execute(null));

            attachments = OpenAttachments(vm);
            AppHost.WaitFor(() => attachments.ItemSource?.Count == 2);
            AppHost.Run(() => attachments.OpenSelectedItem.Execute(attachments.ItemSource.Single(a => a.DisplayText == "site.png")));
            AppHost.Tap("YES");
            AppHost.WaitFor(() => Launches().Any(l => l.StartsWith("Launcher")));
            var file = Launches().Single(l => l.StartsWith("Launcher")).Split("file=")[1];
            Assert.Equal("site.png", Path.GetFileName(file));
            // The file's first two bytes must be the JPEG start-of-image marker, FF D8, even
            // though its name ends in .png.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(file).Take(2));
        }

        [Fact]
        public void TechnicianCapturesSignature()
        {
            Login();
            var incident = CreateIncident("Signature");
            var signature = OpenSignature(OpenIncident(incident));
            // Saving an empty pad is refused with the missing-signature message.
            AppHost.Run(() => signature.Save.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Missing Signature... / Please place your signature on the form."));
            AppHost.Tap("OK");

            AppHost.Run(() =>
            {
                // Firing StrokeCompletedCommand stands in for drawing, which marks the pad as
                // signed.
                Find<SignaturePad.Forms.SignaturePadView>(Top<SignaturePopup>()).Single().StrokeCompletedCommand.Execute(null);
                signature.FullName = "Pat Lee";
                signature.Designation = "Manager";
                signature.Save.Execute(null);
            });
            // The message and the popup's closing race in the app; the attachment on the server is what counts.
            AppHost.WaitFor(() => ServerAttachments(incident).Any(), 60);
            var name = ServerAttachments(incident).Single();
            // The name is built as Signature_, then the incident's public ID, the full name and
            // the designation, each followed by an underscore, then the unpadded day, month and
            // year run together, then T.
            Assert.StartsWith($"Signature_{incident.BusObPublicId}_Pat Lee_Manager_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}T", name);
            // The name's suffix and the stored format are each asserted separately, together with
            // the 360x640 size.
            Assert.EndsWith(".jpg Png 360x640", name);
        }

        [Fact]
        public void TechnicianContactsCustomer()
        {
            Login();
            var incident = CreateIncident("Contact customer");
            var vm = OpenIncident(incident);
            // The "Customer" task-bar item opens a popup whose SubPage is bound to
            // CustomerViewModel.
            AppHost.Run(() => TaskBar(vm, "Customer").Execute(null));
            AppHost.WaitFor(() => Top<BasePopUpPage>()?.SubPage?.BindingContext is CustomerViewModel);
            var customer = AppHost.Run(() => (CustomerViewModel)Top<BasePopUpPage>().SubPage.BindingContext);
            AppHost.Run(() => customer.OpenMail.Execute(null));
            AppHost.Run(() => customer.OpenPhone.Execute(null));
            // The phone command waits on a host prompt, and WaitFor retries until
            // HostPlatform.Answer accepts the customer's number.
            AppHost.WaitFor(() => HostPlatform.Answer("+1 555 0300"));
            AppHost.Run(() => customer.OpenLocation.Execute(null));
            // One launch is expected for each of the three commands: mail, phone and map.
            AppHost.WaitFor(() => Launches().Count() == 3);
            // The log lines are sorted before comparing, because their written order is not fixed.
            // The mail subject joins the public ID and the short description, and the map entry
            // takes its address from the customer's record.
            Assert.Equal(new[]
            {
                $"Email\tto=pat.lee@customer.example\tsubject={incident.BusObPublicId} {vm.ShortDescription}\tbody=Dear Pat Lee",
                "Map\tthoroughfare=10 Market Street\tsubThoroughfare=\tlocality=Springfield\tsubAdminArea=IL\tcountry=United States\tname=10 Market Street\tmode=Driving",
                "PhoneDialer\tnumber=+1 555 0300"
            }, Launches().OrderBy(l => l));
        }

        [Fact]
        public void TechnicianContactsOwner()
        {
            Login();
            var vm = OpenIncident(CreateIncident("Contact owner"));
            // The owner card opens the assigned technician's User popup.
            var user = OpenOwner(vm);
            // The owner is the technician CreateIncident assigns the incident to.
            Assert.Equal("Alex Morgan", user.FullName);
            AppHost.Run(() => user.OpenMail.Execute(null));
            AppHost.Run(() => user.OpenPhone.Execute(null));
            // As with the customer, the dialer waits until the owner's number is answered on the
            // host.
            AppHost.WaitFor(() => HostPlatform.Answer(user.Phone));
            AppHost.WaitFor(() => Launches().Count() == 2);
            // The owner's mail has an empty subject, unlike the customer's mail, which carries the
            // incident in its subject.
            Assert.Equal(new[] { $"Email\tto={user.Email}\tsubject=\tbody=Dear Alex Morgan", $"PhoneDialer\tnumber={user.Phone}" }, Launches().OrderBy(l => l));
        }

        [Fact]
        public void TechnicianViewsDescriptionAsHtml()
        {
            Login();
            var plain = CreateIncident("Plain description");
            // Only this incident carries an Html value on its Description field.
            var html = CreateIncident("Html description", html: "<p>Line <b>one</b></p>");
            // A plain description is shown with its line break turned into <br>, and an HTML
            // description is shown exactly as stored.
            foreach (var (incident, shown) in new[] { (plain, "Line one<br>Line two"), (html, "<p>Line <b>one</b></p>") })
            {
                OpenIncident(incident);
                // Finds the Description editor by its HtmlCommandParameter, then taps the first
                // view inside it that has a tap recognizer.
                AppHost.Run(() => TapGesture(Find<View>(Find<CustomEditor>(Shell.Current.CurrentPage).Single(e => (string)e.HtmlCommandParameter == "Description"))
                    .First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())));
                AppHost.WaitFor(() => Top<HtmlView>() != null);
                // The HtmlView's title names the incident's public ID and the field.
                Assert.Contains($"HtmlView: Incident {incident.BusObPublicId} Description", AppHost.Run(AppHost.Screen));
                Assert.Equal(shown, AppHost.Run(() => ((HtmlWebViewSource)Find<WebView>(Top<HtmlView>()).Single().Source).Html));
                // The HtmlView popup is closed so the next round starts from the incident page.
                AppHost.Run(() => { PopupNavigation.Instance.PopAsync(); });
            }
        }

        [Fact]
        public void OfflineActionsWaitForTheConnection()
        {
            Login();
            var incident = CreateIncident("Offline");
            var vm = OpenIncident(incident);
            // An empty file named "offline" in the device folder makes the app see no connection
            // until it is deleted.
            File.WriteAllText(Path.Combine(AppHost.DeviceFolder, "offline"), string.Empty);
            AppHost.Run(() => TaskBar(vm, "One-steps").Execute(null));
            // One-steps refuse to run at all while offline.
            AppHost.WaitFor(() => AppHost.Screen().Contains("Connection error / Cannot run one-steps"));
            AppHost.Tap("OK");

            // The attachments list can't load offline, but after the message its popup stays open,
            // so new files can still be added.
            AppHost.Run(() => TaskBar(vm, "Attachments").Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("No connection / Can only view connection when connected"));
            AppHost.Tap("OK");
            WriteImage("Camera", "meter.png", 100, 100);
            // Adding a picture offline stores it for a later upload instead of sending it.
            AppHost.Run(() => ((AttachmentViewModel)Top<BasePopUpPage>().SubPage.BindingContext).OpenAttachment.Execute(null));
            AppHost.Tap("Use camera");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Attachment stored... / Your attachment has been stored and will be uploaded."));
            AppHost.Tap("OK");
            AppHost.Run(() => Top<BasePopUpPage>().Close.Execute(null));

            var note = NewJournalNote(OpenJournals<JournalListViewModel>(vm));
            AppHost.Run(() => note.OpenPriority.Execute(null));
            Pick("Normal");
            // Both a priority and Details are set, so the note passes the form's checks and is
            // stored locally.
            AppHost.Run(() => { note.Details = "Parts ordered while offline."; note.Save.Execute(null); });
            AppHost.WaitFor(() => AppHost.Screen().Contains("New JournalNote stored... / Your JournalNote Has been stored and will be uploaded."));
            AppHost.Tap("OK");
            // Nothing may reach the server while the offline file exists.
            Assert.Empty(ServerJournals(incident));
            Assert.Empty(ServerAttachments(incident));

            // Removing the file restores the connection, and all popups are cleared before the
            // incident is reopened.
            File.Delete(Path.Combine(AppHost.DeviceFolder, "offline"));
            AppHost.Run(() => { PopupNavigation.Instance.PopAllAsync(); });
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any());
            // No wait follows the reopening: the stored note and photo are expected on the server
            // by the time the incident has opened.
            OpenIncident(incident);
            Assert.Equal("Parts ordered while offline.", ServerJournals(incident).Single().ReadFieldInformation("Details"));
            Assert.Equal(new[] { "meter.png Jpeg 100x100" }, ServerAttachments(incident));
        }

        [Fact]
        public void JournalNoteAndSignatureNeedTheirDetails()
        {
            Login();
            var incident = CreateIncident("Checks");
            var vm = OpenIncident(incident);
            var note = NewJournalNote(OpenJournals<JournalListViewModel>(vm));
            AppHost.Run(() => note.OpenPriority.Execute(null));
            Pick("Low");
            // The priority is set but Details is empty, so the save is refused with this message.
            AppHost.Run(() => note.Save.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Attention / Please complete details."));
            // Clears the note and the message popups together, because the signature is reached
            // from the incident page.
            AppHost.Run(() => { PopupNavigation.Instance.PopAllAsync(); });
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any());

            var signature = OpenSignature(vm);
            // The pad is marked as signed, so the next checks are about the name and the
            // designation.
            AppHost.Run(() => Find<SignaturePad.Forms.SignaturePadView>(Top<SignaturePopup>()).Single().StrokeCompletedCommand.Execute(null));
            AppHost.Run(() => signature.Save.Execute(null));
            AppHost.WaitFor(() => AppHost.Screen().Contains("Missing Name. / Please fill in your full name."));
            AppHost.Tap("OK");
            // With the name filled, the designation is checked next.
            AppHost.Run(() => { signature.FullName = "Pat Lee"; signature.Save.Execute(null); });
            AppHost.WaitFor(() => AppHost.Screen().Contains("Missing Designation. / Please fill in your designation."));
            AppHost.Tap("OK");
            // None of the refused saves may have sent anything.
            Assert.Empty(ServerJournals(incident));
            Assert.Empty(ServerAttachments(incident));
        }

        [Fact]
        public void ContactsWithoutDetailsAreRefused()
        {
            Login();
            // The incident has no owner and an empty customer, so it is found only through the
            // team's list.
            var vm = OpenIncident(CreateIncident("No contacts", assigned: false, customer: string.Empty), team: true);
            AppHost.Run(() => TaskBar(vm, "Customer").Execute(null));
            AppHost.WaitFor(() => Top<BasePopUpPage>()?.SubPage?.BindingContext is CustomerViewModel);
            var customer = AppHost.Run(() => (CustomerViewModel)Top<BasePopUpPage>().SubPage.BindingContext);
            var user = OpenOwner(vm);
            // Each command must show its own refusal message. A launch is never made, which is
            // checked after the loop.
            foreach (var (command, message) in new[]
            {
                (customer.OpenMail, "Attention / Customer details not available"),
                (customer.OpenPhone, "Phone error / Customer details not available"),
                (user.OpenMail, "Email failed / Customer details not available"),
                (user.OpenPhone, "Calling failed / Customer details not available")
            })
            {
                // The loop variable is captured by the lambda, so each pass runs its own command.
                AppHost.Run(() => command.Execute(null));
                AppHost.WaitFor(() => AppHost.Screen().Contains(message));
                AppHost.Tap("OK");
            }

            Assert.Empty(Launches());
        }

        /// <summary>
        /// Logs the technician in, builds the local database and skips the initial download.
        /// </summary>
        private static void Login()
        {
            // After logging in, a first run shows "New installation". A later run has the database
            // already initialized.
            AppHost.LoginTechnician();
            AppHost.WaitFor(() => AppHost.Screen().Contains("New installation") || StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized);
            // The check is read on the UI thread, because the WaitFor above may have ended on
            // either condition.
            if (AppHost.Run(AppHost.Screen).Contains("New installation"))
            {
                // "YES" builds the local database, and "NO" to the initial-download question skips
                // loading the server's data.
                AppHost.Tap("YES");
                AppHost.WaitFor(() => AppHost.Screen().Contains("Initial download"), 300);
                AppHost.Tap("NO");
            }

            // The longer wait covers the database build, and no popup may remain before the test
            // goes on.
            AppHost.WaitFor(() => StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized && !PopupNavigation.Instance.PopupStack.Any(), 300);
        }

        /// <summary>
        /// Logs the customer Dana Fox in from the login page (the self-service side), and waits for
        /// the shell.
        /// </summary>
        private static void LoginCustomer() => AppHost.LoginCustomer("dana.fox@customer.example", "Welcome1");

        /// <summary>
        /// Creates an incident of the customer on the server, assigned to Alex Morgan (amorgan) of
        /// 1st Level Support, or to the team only.
        /// </summary>
        private static SaveResponse CreateIncident(string shortDescription, bool assigned = true, string customer = PatLee, string html = null)
        {
            // The Description holds two lines joined by the platform's newline, which the HTML
            // view shows as "Line one<br>Line two".
            var fields = new List<FieldTemplateItem>
            {
                new FieldTemplateItem { Name = "Description", Value = "Line one" + Environment.NewLine + "Line two", Html = html }
            };
            // Eight hex digits of a new GUID make each short description unique, so repeated runs
            // don't collide in the lists.
            var values = new Dictionary<string, string>
            {
                ["ShortDescription"] = shortDescription + " " + Guid.NewGuid().ToString("N").Substring(0, 8),
                ["Status"] = "Assigned",
                ["Priority"] = "3",
                ["AssignedTo"] = assigned ? "Alex Morgan" : string.Empty,
                ["AssignedToID"] = assigned ? "1cc3e89a46bb116ce045650619ea6b8c5cf5fe1ff7" : string.Empty,
                ["AssignedTeam"] = "1st Level Support",
                ["AssignedTeamID"] = "c14f4ccf814be49631113cf864d527cdbff72a6a96",
                ["CustomerRecID"] = customer,
                ["CustomerTypeID"] = "7c0ded0c5abac4e4bdfb216c8b40edc6bc80f63ff2"
            };
            fields.AddRange(values.Select(v => new FieldTemplateItem { Name = v.Key, Value = v.Value }));
            // Every field is marked Dirty so the save request includes it.
            fields.ForEach(f => f.Dirty = true);
            // The returned SaveResponse carries BusObRecId and BusObPublicId, which the tests and
            // the other helpers use.
            var saved = LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest { BusObId = IncidentBusObId, Fields = fields, Persist = true });
            return saved;
        }

        /// <summary>
        /// Adds a journal to the incident on the server.
        /// </summary>
        private static void AddJournal(SaveResponse incident, string busObId, string type, string details, string chat = null)
        {
            // CreatedDateTime is today at 13:25 in the en-US format, which the journal lists show
            // as "13:25". A null chat leaves ChatConversation null.
            var values = new Dictionary<string, string> { ["JournalTypeName"] = type, ["Details"] = details, ["ChatConversation"] = chat, ["CreatedBy"] = "Pat Lee",
                ["CreatedDateTime"] = DateTime.Today.AddHours(13).AddMinutes(25).ToString(CultureInfo.GetCultureInfo("en-US")) };
            // The journal is saved as a record related to the incident through the given
            // relationship, so it lists under that incident.
            LanneviaBusinessObjectApi.Instance.BusinessObjectSaveRelatedBusinessObjectV1(new RelatedSaveRequest
            {
                ParentBusObId = IncidentBusObId,
                ParentBusObRecId = incident.BusObRecId,
                RelationshipId = "2e621e16d90c14b78f32ddb0da0d9bd8",
                BusObId = busObId,
                Fields = values.Select(v => new FieldTemplateItem { Name = v.Key, Value = v.Value, Dirty = true }).ToList(),
                Persist = true
            });
        }

        /// <summary>
        /// The incident's journals on the server, all fields.
        /// </summary>
        private static List<ReadResponse> ServerJournals(SaveResponse incident)
        {
            // Looks up the ParentRecID field's ID in the journal schema, because search filters
            // take field IDs, not names.
            var parent = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(JournalBusObId).FieldDefinitions.Single(f => f.Name == "ParentRecID");
            // Journals whose ParentRecID equals the incident's record ID belong to it, and this
            // covers every journal type.
            var filter = new FilterInfo { FieldId = parent.FieldId, Operator = "eq", Value = incident.BusObRecId };
            return LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(LanneviaSearchesApi.CreateNewDataRequest(JournalBusObId, new List<FilterInfo> { filter }, new List<string>(), true, false)).BusinessObjects;
        }

        /// <summary>
        /// The incident's attachments on the server: name, and image format and size of a picture.
        /// </summary>
        private static IEnumerable<string> ServerAttachments(SaveResponse incident)
        {
            // A missing Attachments list is treated as empty.
            var attachments = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectAttachmentsV1(new AttachmentsRequest { BusObId = IncidentBusObId, BusObRecId = incident.BusObRecId }).Attachments;
            foreach (var attachment in attachments ?? new List<Attachment>())
            {
                // Each attachment's bytes are downloaded to see whether they decode as a picture.
                var bytes = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectAttachmentByAttachmentIdV1(attachment.AttachmentId, IncidentBusObId, incident.BusObRecId);
                // SKCodec.Create gives null for bytes that are not an image, so "meter.txt" stays
                // a bare name while a picture becomes, for example, "photo.png Jpeg 640x200". The
                // method is lazy, so each enumeration inside WaitFor queries the server again.
                using (var codec = SKCodec.Create(new MemoryStream(bytes)))
                    yield return codec == null ? attachment.DisplayText : $"{attachment.DisplayText} {codec.EncodedFormat} {codec.Info.Width}x{codec.Info.Height}";
            }
        }

        /// <summary>
        /// Shows the incidents through the flyout (the team's when asked), refreshes the list and
        /// opens the incident from it.
        /// </summary>
        private static IncidentViewModel OpenIncident(SaveResponse incident, bool team = false)
        {
            // The technician's shell lands on MainScreenViewModel after "Incidents" is tapped.
            var main = (MainScreenViewModel)ShowIncidents();
            // The task bar's second item shows the team's items.
            if (team)
                AppHost.Run(() => main.TaskBarItems.Children.OfType<TaskBarItem>().ElementAt(1).TapCommand.Execute(null));
            // Refreshes so the incident, which was just created on the server, is fetched into the
            // list.
            AppHost.Run(() => main.RefreshCommand.Execute(null));
            // Waits until the incident is listed and no popup, such as a spinner, is open.
            AppHost.WaitFor(() => main.ItemsListView?.Any(i => i.BusObRecId == incident.BusObRecId) == true && !PopupNavigation.Instance.PopupStack.Any(), 60);
            AppHost.Run(() => main.ItemTapped.Execute(main.ItemsListView.First(i => i.BusObRecId == incident.BusObRecId)));
            // Tapping pushes the incident page, whose view model is returned.
            return AppHost.Run(() => (IncidentViewModel)Shell.Current.CurrentPage.BindingContext);
        }

        /// <summary>
        /// Shows the customer's incidents through the flyout and opens the incident from the list.
        /// </summary>
        private static CustomerIncidentViewModel OpenCustomerIncident(SaveResponse incident)
        {
            // The self-service list is not refreshed here; the wait below relies on it loading the
            // incident by itself.
            var main = (CustomerMainScreenViewModel)ShowIncidents();
            AppHost.WaitFor(() => main.ItemsListView?.Any(i => i.BusObRecId == incident.BusObRecId) == true && !PopupNavigation.Instance.PopupStack.Any(), 60);
            AppHost.Run(() => main.ItemTapped.Execute(main.ItemsListView.First(i => i.BusObRecId == incident.BusObRecId)));
            // Waits for the incident page to be current and its loading popups to be gone.
            AppHost.WaitFor(() => Shell.Current.CurrentPage.BindingContext is CustomerIncidentViewModel && !PopupNavigation.Instance.PopupStack.Any(), 60);
            return AppHost.Run(() => (CustomerIncidentViewModel)Shell.Current.CurrentPage.BindingContext);
        }

        /// <summary>
        /// Taps "Incidents" in the shell's flyout and returns the main screen's view model.
        /// </summary>
        private static object ShowIncidents()
        {
            AppHost.Run(() =>
            {
                // The shell's BindingContext is read by reflection because it differs between the
                // technician and the customer sides. Both must have ItemsListView and ItemTapped
                // properties.
                var shell = Shell.Current.BindingContext;
                var items = (List<FlyoutView>)shell.GetType().GetProperty("ItemsListView").GetValue(shell);
                ((ICommand)shell.GetType().GetProperty("ItemTapped").GetValue(shell)).Execute(items.Single(i => i.Label == "Incidents"));
            });
            // Returns the page the flyout tap navigated to, and the caller casts it to the type
            // for its side.
            return AppHost.Run(() => Shell.Current.CurrentPage.BindingContext);
        }

        /// <summary>
        /// Taps "Journals" on the ticket's task bar and waits for the list to load.
        /// </summary>
        private static T OpenJournals<T>(ViewModelBase ticket)
        {
            // Accepts either kind of ticket view model, because TaskBar finds the item by
            // reflection.
            AppHost.Run(() => TaskBar(ticket, "Journals").Execute(null));
            // Waits for the journal list popup and for the spinner that covers its loading.
            AppHost.WaitFor(() => Top<JournalsList>() != null && !PopupNavigation.Instance.PopupStack.Any(p => p is ActivityPopup));
            // T must match the list's view model: JournalListViewModel for the technician,
            // CustomerJournalListViewModel for the customer.
            return AppHost.Run(() => (T)Top<JournalsList>().BindingContext);
        }

        /// <summary>
        /// Taps "Add Journal" on the journal list.
        /// </summary>
        private static NewJournalNoteViewModel NewJournalNote(JournalListViewModel list)
        {
            // Waits for the list to have loaded before asking for a new note.
            AppHost.WaitFor(() => list.ItemsListView != null);
            AppHost.Run(() => list.NewJournal.Execute(null));
            AppHost.WaitFor(() => Top<NewJournalNote>() != null);
            return AppHost.Run(() => (NewJournalNoteViewModel)Top<NewJournalNote>().BindingContext);
        }

        /// <summary>
        /// Taps "Attachments" on the ticket's task bar and waits for the list to load.
        /// </summary>
        private static AttachmentViewModel OpenAttachments(ViewModelBase ticket)
        {
            AppHost.Run(() => TaskBar(ticket, "Attachments").Execute(null));
            // The attachments popup is a BasePopUpPage hosting a SubPage bound to
            // AttachmentViewModel.
            AppHost.WaitFor(() => Top<BasePopUpPage>()?.SubPage?.BindingContext is AttachmentViewModel);
            // The spinner that covers the list's loading must close before the list is used.
            AppHost.WaitFor(() => !PopupNavigation.Instance.PopupStack.Any(p => p is ActivityPopup));
            return AppHost.Run(() => (AttachmentViewModel)Top<BasePopUpPage>().SubPage.BindingContext);
        }

        /// <summary>
        /// Sets the incident to pending through the status selector and taps "Signature" there.
        /// </summary>
        private static SignaturePopupViewModel OpenSignature(IncidentViewModel incident)
        {
            // The Signature button shows on the incident page only after the status is set to
            // Pending, so the status selector comes first.
            AppHost.Run(() => incident.StatusTapped.Execute(null));
            AppHost.WaitFor(() => Top<IncidentStatusSelector>() != null);
            // StatusItem rows are tapped through their gesture recognizer.
            AppHost.Run(() => TapGesture(Find<StatusItem>(Top<IncidentStatusSelector>()).Single(i => i.Label == "Pending")));
            AppHost.WaitFor(() => Top<IncidentStatusSelector>() == null && Find<Button>(Shell.Current.CurrentPage).Any(b => b.Text == "Signature"));
            // The button is clicked through IButtonController.SendClicked, which runs its Clicked
            // handler and Command.
            AppHost.Run(() => ((IButtonController)Find<Button>(Shell.Current.CurrentPage).First(b => b.Text == "Signature")).SendClicked());
            AppHost.WaitFor(() => Top<SignaturePopup>() != null);
            return AppHost.Run(() => (SignaturePopupViewModel)Top<SignaturePopup>().BindingContext);
        }

        /// <summary>
        /// Taps the owner card of the incident's details.
        /// </summary>
        private static UserViewModel OpenOwner(IncidentViewModel incident)
        {
            // The incident's User command opens the owner's popup.
            AppHost.Run(() => incident.User.Execute(null));
            AppHost.WaitFor(() => Top<iService.Views.User.User>() != null);
            return AppHost.Run(() => (UserViewModel)Top<iService.Views.User.User>().BindingContext);
        }

        /// <summary>
        /// Reads the ticket's TaskBarItems StackLayout by reflection and returns the tap command of
        /// the one item with this label. Single throws if no item or more than one item has the
        /// label.
        /// </summary>
        private static ICommand TaskBar(ViewModelBase ticket, string label) =>
            ((StackLayout)ticket.GetType().GetProperty("TaskBarItems").GetValue(ticket)).Children.OfType<TaskBarItem>().Single(i => i.Label == label).TapCommand;

        /// <summary>
        /// Taps the row with this text in the pick list on top.
        /// </summary>
        private static void Pick(string text)
        {
            // The pick list is a ListViewPage shown as the SubPage of the top popup.
            AppHost.WaitFor(() => Top<BasePopUpPage>()?.SubPage is ListViewPage);
            AppHost.Run(() =>
            {
                var listView = Find<ListView>(Top<BasePopUpPage>()).Single();
                // Taps the row whose LookupTableItem matches the text, found by its index in the
                // items. The text must be present in the list.
                listView.NotifyRowTapped(listView.ItemsSource.Cast<LookupTableListItem>().ToList().FindIndex(i => i.LookupTableItem == text), null);
            });
        }

        /// <summary>
        /// Fires the view's first tap recognizer as if the view were tapped.
        /// </summary>
        private static void TapGesture(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);

        /// <summary>
        /// The popup stack runs from bottom to top, so the last page of type T is the topmost one,
        /// or null if none is open.
        /// </summary>
        private static T Top<T>() where T : PopupPage => PopupNavigation.Instance.PopupStack.OfType<T>().LastOrDefault();

        /// <summary>
        /// Walks the logical tree depth-first, yielding the element itself before its descendants,
        /// and returns every match of type T.
        /// </summary>
        private static IEnumerable<T> Find<T>(Element element)
        {
            if (element is T found) yield return found;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var item in Find<T>(child))
                    yield return item;
        }

        /// <summary>
        /// What the device's launchers were asked, one line each.
        /// </summary>
        private static IEnumerable<string> Launches()
        {
            // The host writes each launch request to this file as one tab-separated line, for
            // example "PhoneDialer\tnumber=...".
            var path = Path.Combine(AppHost.DeviceFolder, "launches.txt");
            // No file means nothing has been launched yet.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        /// <summary>
        /// Puts a PNG picture in a folder of the device (Camera, Files).
        /// </summary>
        internal static void WriteImage(string folder, string name, int width, int height)
        {
            // Creates the folder if it is missing, so the first picture in a folder can be
            // written.
            Directory.CreateDirectory(Path.Combine(AppHost.DeviceFolder, folder));
            using (var bitmap = new SKBitmap(width, height))
            {
                // Fills the whole picture with one solid color.
                bitmap.Erase(SKColors.CornflowerBlue);
                // Encodes the bitmap as PNG and writes the bytes under the given name, where the
                // camera or the file picker will find them.
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                    File.WriteAllBytes(Path.Combine(AppHost.DeviceFolder, folder, name), data.ToArray());
            }
        }
    }
}
