/*
 * Wraps one approval record (the base ReadResponse) and its parent record for binding in the
 * approval screens. Most properties read and write named fields on the approval record. The
 * Parent* getters read the parent record, or StaticData's active customer for phone and avatar,
 * and show "N/A" for empty values. The Process command passes a status string to ProcessApproval,
 * which writes the approver details onto the record, saves it through the Lannevia business-object
 * API and then raises change notifications so the status-dependent buttons repaint. The other
 * commands open popups for information and the parent description, or start mail or phone contact.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Controls;
using iService.Enum;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using iService.Views.Approvals;
using Task = System.Threading.Tasks.Task;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerApprovalViewModel : ViewModelBase
    {
        /// <summary>
        /// Parent record of the approval, which may be null. When it is null, the Parent* getters
        /// that read it fall back to "N/A" (ParentOwnedByID returns null) and ShowHtml gets a null
        /// description.
        /// </summary>
        private readonly ReadResponse _parentItem;

        #region constructor

        /// <summary>
        /// The approval record becomes the base ReadResponse that every field property reads and
        /// writes. The parent is used only by the Parent* getters, ShowHtml and OpenParentMail.
        /// </summary>
        public CustomerApprovalViewModel(ReadResponse readResponse, ReadResponse parent)
        {
            ReadResponse = readResponse;
            _parentItem = parent;
        }

        #endregion

        #region public properties

        public string ParentTypeID
        {
            // Each getter here and below returns null when ReadResponse is null, and each setter
            // then does nothing because the call is null-conditional.
            get => ReadResponse?.ReadFieldInformation("ParentTypeID");
            set => ReadResponse?.SetFieldInformation(value, "ParentTypeID", false);
        }

        public string ParentID
        {
            get => ReadResponse?.ReadFieldInformation("ParentID");
            set => ReadResponse?.SetFieldInformation(value, "ParentID", false);
        }

        public string Details
        {
            // A null record or an empty or missing Details field shows as "N/A". The field is read
            // twice, once to test it and once to return it.
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Details")) ? ReadResponse?.ReadFieldInformation("Details") : "N/A";
            set => ReadResponse?.SetFieldInformation(value, "Details", false);
        }

        public string Deadline
        {
            get
            {
                // Empty, missing and unparsable values all show as "N/A". Parsing uses the culture
                // named by the active service's CsmCulture, so the same stored text can parse
                // differently under another culture.
                if (string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Deadline")))
                    return "N/A";
                if (!DateTime.TryParse(ReadResponse.ReadFieldInformation("Deadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind, out DateTime dateTime))
                    return "N/A";
                // "HH" is the 24-hour clock, followed by two spaces and a day/month/year date.
                return dateTime.ToString("HH:mm  dd/MM/yyyy");
            }
        }

        public string CreatedDateTime
        {
            get => ReadResponse?.ReadFieldInformation("CreatedDateTime");
            set => ReadResponse?.SetFieldInformation(value, "CreatedDateTime", false);
        }

        public string LastModifiedDateTime
        {
            get => ReadResponse?.ReadFieldInformation("LastModifiedDateTime");
            set => ReadResponse?.SetFieldInformation(value, "LastModifiedDateTime", false);
        }

        public string LastModifiedBy
        {
            get => ReadResponse?.ReadFieldInformation("LastModifiedBy");
            set => ReadResponse?.SetFieldInformation(value, "LastModifiedBy", false);
        }

        public string ApproverName
        {
            get => ReadResponse?.ReadFieldInformation("ApproverName");
            set => ReadResponse?.SetFieldInformation(value, "ApproverName", false);
        }

        public string TeamName
        {
            get => ReadResponse?.ReadFieldInformation("TeamName");
            set => ReadResponse?.SetFieldInformation(value, "TeamName", false);
        }

        public string Status
        {
            get => ReadResponse?.ReadFieldInformation("Status");
            set => ReadResponse?.SetFieldInformation(value, "Status", false);
        }

        public string BusObPublicId => ReadResponse?.BusObPublicId;

        public string ApprovalID
        {
            get => ReadResponse?.ReadFieldInformation("ApprovalID");
            set => ReadResponse?.SetFieldInformation(value, "ApprovalID", false);
        }

        public string ActualApprovedBy
        {
            get => ReadResponse?.ReadFieldInformation("ActualApprovedBy");
            set => ReadResponse?.SetFieldInformation(value, "ActualApprovedBy", false);
        }

        public string ActualApprovedByID
        {
            get => ReadResponse?.ReadFieldInformation("ActualApprovedByID");
            set => ReadResponse?.SetFieldInformation(value, "ActualApprovedByID", false);
        }

        public string WhenApprovedDenied
        {
            get => ReadResponse?.ReadFieldInformation("WhenApprovedDenied");
            set => ReadResponse?.SetFieldInformation(value, "WhenApprovedDenied", false);
        }

        public string ApproverComment
        {
            get => ReadResponse?.ReadFieldInformation("ApproverComment");
            set => ReadResponse?.SetFieldInformation(value, "ApproverComment", false);
        }

        /// <summary>
        /// Closed is true only while Status is exactly "Waiting", and ClosedValue is its negation.
        /// Any other status, including null, makes Closed false and ClosedValue true.
        /// </summary>
        public bool Closed => Status == "Waiting";

        public bool ClosedValue => Status != "Waiting";

        /// <summary>
        /// Exactly one of the three buttons is Dark when Status is "Approved", "Abstained" or
        /// "Denied", compared case-sensitively. Any other status, such as "Waiting", leaves all
        /// three Light.
        /// </summary>
        public ButtonType ButtonApproval => Status == "Approved" ? ButtonType.Dark : ButtonType.Light;

        public ButtonType ButtonAbstained => Status == "Abstained" ? ButtonType.Dark : ButtonType.Light;

        public ButtonType ButtonDenied => Status == "Denied" ? ButtonType.Dark : ButtonType.Light;

        #endregion

        #region public bindings

        /// <summary>
        /// Each read builds a new layout holding a single information item; tapping it opens
        /// ApprovalPopUp over this view model. The icon is tinted with the ElementBackground
        /// resource, which must exist in the application resources or the indexer throws.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                TaskBarItem item = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Label = AppResources.Information,
                    TapCommand = new Command(async () =>
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ApprovalPopUp(this));
                    }),
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.Approval.Taskbar.info.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                };
                return new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = {item}
                };
            }
        }

        /// <summary>
        /// A new ApprovalDetails view is created on every read of this property.
        /// </summary>
        public ContentView SubPage => new ApprovalDetails(this);

        /// <summary>
        /// The command parameter is the status string handed to ProcessApproval, for example
        /// "Approved". A new Command is created on each read.
        /// </summary>
        public ICommand Process => new Command<string>(ProcessApproval);

        /// <summary>
        /// The title joins the parent type name and public id, both read from this approval record
        /// rather than the parent, with a localized description label.
        /// </summary>
        public ICommand ShowHtml => new Command(async () =>
        {
            var title = $"{ParentTypeName} {ParentPublicID} {AppResources.Description}";
            // The parent's Description field is used as HTML when it has any. Otherwise its plain
            // value is used, with each Environment.NewLine turned into <br> so that line breaks
            // survive in the web view.
            var description = _parentItem?.Fields?.SingleOrDefault(x => x.Name == "Description")?.Html;

            if (string.IsNullOrEmpty(description))
            {
                description = _parentItem?.Fields?.SingleOrDefault(x => x.Name == "Description")?.Value?.Replace(Environment.NewLine, "<br>");
            }

            await PopupNavigation.Instance.PushAsync(new HtmlView(title, new HtmlWebViewSource { Html = description }));
        });

        /// <summary>
        /// Mails the parent's owner; there is no owner record here, so only the e-mail on the
        /// parent is checked.
        /// </summary>
        public ICommand OpenParentMail => new Command(() =>
        {
            // ParentOwnedByEmail also reads "N/A" when _parentItem is null, so this early return
            // keeps the unguarded _parentItem access below from running without a parent.
            if (ParentOwnedByEmail == "N/A")
            {
                Display.DisplayMessage(AppResources.Attention, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }
            var mailList = new List<string>
            {
                ParentOwnedByEmail
            };
            // The subject is the parent's public id and short description separated by a space.
            // The body opens with the localized greeting and the owner's name, which may read
            // "N/A".
            var subject = _parentItem.BusObPublicId + " " + ParentShortDescription;
            var body = AppResources.Dear + " " + ParentOwnedBy;

            // The mail composer is started on the main thread, queued after the command body
            // returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                new Mail().SendEmail(mailList, subject, body);
            });
        });

        /// <summary>
        /// Calls the numbers of ParentCellPhone and ParentPhone, which are the active customer's
        /// (see there).
        /// </summary>
        public ICommand OpenParentPhone => new Command(() =>
        {
            // The cell phone number goes first, then the phone number, and each is skipped when it
            // reads "N/A". ParentPhone is compared after ToUpper, so "n/a" is skipped too. With
            // neither number set the list stays empty and an error message is shown instead of a
            // call.
            var phoneList = new List<string>();
            if (ParentCellPhone != "N/A")
            {
                phoneList.Add(ParentCellPhone);
            }
            if (ParentPhone.ToUpper() != "N/A")
            {
                phoneList.Add(ParentPhone);
            }
            if (!phoneList.Any())
            {
                Display.DisplayMessage(AppResources.PhoneError, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                new Phone().MakeCall(phoneList);
            });
        });

        #endregion

        #region public methods

        /// <summary>
        /// Runs the save off the UI thread behind an activity popup. Inside the task, the status,
        /// the active customer's FullName and record id, and the current local time in the
        /// CsmCulture format are written through the property setters. The record's Fields are then
        /// saved with Persist set. Any exception is shown with its message. The finally block shows
        /// the success text only for a response without an error and removes the popup in every
        /// case.
        /// </summary>
        private async void ProcessApproval(string status)
        {
            ActivityPopup page = new ActivityPopup();
            SaveResponse saveResponse = null;
            try
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);
                ActivityPopupViewModel.Instance.Message = $"{AppResources.SettingUpNewIncident}...";
                using var tokenSource = new CancellationTokenSource();
                var task = Task.Run(() =>
                {
                    Status = status;
                    ActualApprovedBy = StaticData.Instance.ActiveCustomer.ReadFieldInformation("FullName");
                    ActualApprovedByID = StaticData.Instance.ActiveCustomer.BusObRecId;
                    WhenApprovedDenied = DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture));
                    var request = new SaveRequest
                    {
                        BusObId = ReadResponse.BusObId,
                        BusObRecId = ReadResponse.BusObRecId,
                        BusObPublicId = ReadResponse.BusObPublicId,
                        Fields = ReadResponse.Fields,
                        CacheKey = null,
                        CacheScope = null,
                        Persist = true
                    };
                    saveResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(request, true);
                    // A null or failed response skips the refresh of the button states and the
                    // completion message in finally.
                    if (saveResponse == null || saveResponse.HasError == true)
                    {
                        return;
                    }
                    // Example: after saving "Denied", Closed becomes false, ClosedValue becomes
                    // true and only ButtonDenied reads Dark.
                    OnPropertyChanged("Closed");
                    OnPropertyChanged("ClosedValue");
                    OnPropertyChanged("ButtonApproval");
                    OnPropertyChanged("ButtonAbstained");
                    OnPropertyChanged("ButtonDenied");

                }, tokenSource.Token);
                // WhenAny over a single task always completes with that task, so this returns once
                // the save work has finished; awaiting the task hands its exception to the catch.
                // finally still runs on that return.
                if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                {
                    await task.ConfigureAwait(false);
                    return;
                }
                tokenSource.Cancel();
                task.Wait(tokenSource.Token);
            }
            catch (Exception exception)
            {
                Display.DisplayMessage(AppResources.LoginError, exception.Message, AppResources.OK);
            }
            finally
            {
                // The success message needs a response without an error. The activity popup is
                // removed whether the save succeeded or not.
                if (saveResponse != null && saveResponse.HasError != true)
                    Display.DisplayMessage(AppResources.Completed, "Approval " + saveResponse?.BusObPublicId + " " + AppResources.SuccessfullyUploadedToLannevia, AppResources.OK);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(page);
            }
        }

        #endregion

        #region Parent Custom Property Getters

        /// <summary>
        /// Each Parent* text getter reads the named field from the parent record and substitutes
        /// "N/A" when the field is empty or the parent is null, reading the field twice.
        /// </summary>
        public string ParentDescription => !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("Description")) ? _parentItem?.ReadFieldInformation("Description") : "N/A";

        public string ParentShortDescription => !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("ShortDescription")) ? _parentItem?.ReadFieldInformation("ShortDescription") : "N/A";

        public string ParentStatus => !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("Status")) ? _parentItem?.ReadFieldInformation("Status") : "N/A";

        public string ParentOwnedBy => !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("OwnedBy")) ? _parentItem?.ReadFieldInformation("OwnedBy") : "N/A";

        /// <summary>
        /// Unlike its neighbours, this getter returns the raw value, which is null when the parent
        /// or the field is missing.
        /// </summary>
        public string ParentOwnedByID => _parentItem?.ReadFieldInformation("OwnedByID");

        public string ParentOwnedByTeam => !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("OwnedByTeam")) ? _parentItem?.ReadFieldInformation("OwnedByTeam") : "N/A";

        public string ParentOwnedByEmail => !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("OwnedByEmail")) ? _parentItem?.ReadFieldInformation("OwnedByEmail") : "N/A";

        /// <summary>
        /// These read StaticData's active customer rather than _parentItem, without a null check,
        /// so ActiveCustomer must be set before any phone binding or command reads them.
        /// </summary>
        public string ParentPhone => !string.IsNullOrEmpty(StaticData.Instance.ActiveCustomer.ReadFieldInformation("Phone")) ? StaticData.Instance.ActiveCustomer.ReadFieldInformation("Phone") : "N/A";

        public string ParentCellPhone => !string.IsNullOrEmpty(StaticData.Instance.ActiveCustomer.ReadFieldInformation("CellPhone")) ? StaticData.Instance.ActiveCustomer.ReadFieldInformation("CellPhone") : "N/A";

        /// <summary>
        /// ParentTypeName, ParentRecID and ParentPublicID come from the approval record itself.
        /// When they are missing, this label still holds the localized prefix followed by the
        /// separating spaces.
        /// </summary>
        public string Parent => AppResources.Parent + " " + ParentTypeName + " " + ParentPublicID;

        public string ParentTypeName => ReadResponse?.ReadFieldInformation("ParentTypeName");

        public string ParentRecID => ReadResponse?.ReadFieldInformation("ParentRecID");

        public string ParentPublicID => ReadResponse?.ReadFieldInformation("ParentPublicID");

        public ImageSource ParentAvatar
        {
            get
            {
                // The image is StaticData's customer avatar, and a null or zero-length byte array
                // falls back to the bundled placeholder. The stream factory builds a fresh
                // MemoryStream over the same array each time the image is loaded.
                if (StaticData.Instance.CustomerAvatar == null || StaticData.Instance.CustomerAvatar.Length == 0)
                {
                    return new ImageResourceExtension
                    {
                        Source = "Resources.Images.General.no_image.jpg"
                    }.ProvideValue();
                }
                return ImageSource.FromStream(() => new System.IO.MemoryStream(StaticData.Instance.CustomerAvatar));

            }
        }

        #endregion Custom Property Getters

    }
}
