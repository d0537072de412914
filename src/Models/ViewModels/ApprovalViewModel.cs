/*
 * Wraps one approval record, held as a ReadResponse, for display and for the approve, deny and
 * abstain actions. Most properties read or write fields of the same name on ReadResponse. The
 * constructor also loads two rows from the local SQLite database: the parent record this approval
 * relates to, and the user who owns that parent. Those rows back the Parent* properties and the
 * mail and phone commands, and missing text shows as "N/A". ProcessApproval stamps the status,
 * approver and time, runs StoreAndUploadReadResponse when it can execute, and then refreshes the
 * bindings that depend on Status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Controls;
using iService.Enum;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Resources;
using iService.Views.Approvals;
using iService.Views.Popup;
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
#pragma warning disable 1591
    public class ApprovalViewModel : ViewModelBase
    {
        private readonly RelatedBusinessResponse _parentItem;
        private readonly UserInfo _parentUser;
        /// <summary>
        /// ReadResponse must be assigned first because ParentRecID reads from it. _parentItem stays
        /// null when ParentRecID is empty or no row matches.
        /// </summary>
        public ApprovalViewModel(ReadResponse approval)
        {
            ReadResponse = approval;
            if (!string.IsNullOrEmpty(ParentRecID))
            {
                // Matches the related row whose parent is this approval and whose own record ID
                // equals ParentRecID. SingleOrDefault throws if more than one row matches.
                _parentItem = SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>().SingleOrDefault(
                    x => x.ParentBusObRecId == ReadResponse.BusObRecId && x.BusObRecId == ParentRecID);
            }
            // Must follow the lookup above because ParentOwnedByID reads _parentItem. With no
            // owner ID an empty UserInfo is used, while an ID that matches no row leaves
            // _parentUser null.
            _parentUser = !string.IsNullOrEmpty(ParentOwnedByID) ? SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().SingleOrDefault(x => x.BusObRecId == ParentOwnedByID) : new UserInfo();
        }

        #region Properties

        /// <summary>
        /// Each get/set pair forwards to the ReadResponse field of the same name. With a null
        /// ReadResponse the getter yields null and the setter does nothing.
        /// </summary>
        public string ParentTypeID
        {
            get => ReadResponse?.ReadFieldInformation("ParentTypeID");
            set => ReadResponse?.SetFieldInformation(value, "ParentTypeID");
        }
        public string ParentID
        {
            get => ReadResponse?.ReadFieldInformation("ParentID");
            set => ReadResponse?.SetFieldInformation(value, "ParentID");
        }
        public string Details
        {
            // An empty or missing field reads as "N/A". Writing stores the raw value, so setting
            // an empty string still reads back as "N/A".
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Details")) ? ReadResponse?.ReadFieldInformation("Details") : "N/A";
            set => ReadResponse?.SetFieldInformation(value, "Details");
        }
        /// <summary>
        /// Parses the Deadline field in the service's CSM culture with RoundtripKind and reformats
        /// it as 24-hour time, two spaces, then day/month/four-digit year. An empty or unparsable
        /// value gives "N/A". The "/" in the format is replaced by the current culture's date
        /// separator. ActiveServiceInfo must be set whenever Deadline has a value.
        /// </summary>
        public string Deadline => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Deadline")) ?
            (!DateTime.TryParse(ReadResponse.ReadFieldInformation("Deadline"), System.Globalization.CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), System.Globalization.DateTimeStyles.RoundtripKind, out var timeConverted) ? "N/A" :
                timeConverted.ToString("HH:mm  dd/MM/yyyy")) : "N/A";

        public string CreatedDateTime
        {
            get => ReadResponse?.ReadFieldInformation("CreatedDateTime");
            set => ReadResponse?.SetFieldInformation(value, "CreatedDateTime");
        }
        public string LastModifiedDateTime
        {
            get => ReadResponse?.ReadFieldInformation("LastModifiedDateTime");
            set => ReadResponse?.SetFieldInformation(value, "LastModifiedDateTime");
        }
        public string LastModifiedBy
        {
            get => ReadResponse?.ReadFieldInformation("LastModifiedBy");
            set => ReadResponse?.SetFieldInformation(value, "LastModifiedBy");
        }
        public string ApproverName
        {
            get => ReadResponse?.ReadFieldInformation("ApproverName");
            set => ReadResponse?.SetFieldInformation(value, "ApproverName");
        }
        public string TeamName
        {
            get => ReadResponse?.ReadFieldInformation("TeamName");
            set => ReadResponse?.SetFieldInformation(value, "TeamName");
        }
        public string Status
        {
            get => ReadResponse?.ReadFieldInformation("Status");
            set => ReadResponse?.SetFieldInformation(value, "Status");
        }
        public string BusObPublicId => ReadResponse?.BusObPublicId;
        public string ApprovalID
        {
            get => ReadResponse?.ReadFieldInformation("ApprovalID");
            set => ReadResponse?.SetFieldInformation(value, "ApprovalID");
        }
        public string ActualApprovedBy
        {
            get => ReadResponse?.ReadFieldInformation("ActualApprovedBy");
            set => ReadResponse?.SetFieldInformation(value, "ActualApprovedBy");
        }
        public string ActualApprovedByID
        {
            get => ReadResponse?.ReadFieldInformation("ActualApprovedByID");
            set => ReadResponse?.SetFieldInformation(value, "ActualApprovedByID");
        }
        public string WhenApprovedDenied
        {
            get => ReadResponse?.ReadFieldInformation("WhenApprovedDenied");
            set => ReadResponse?.SetFieldInformation(value, "WhenApprovedDenied");
        }
        public string ApproverComment
        {
            get => ReadResponse?.ReadFieldInformation("ApproverComment");
            set => ReadResponse?.SetFieldInformation(value, "ApproverComment");
        }
        /// <summary>
        /// Closed is true only while Status is exactly "Waiting". ClosedValue is its negation, so
        /// any other status, including null, makes ClosedValue true.
        /// </summary>
        public bool Closed => Status == "Waiting";
        public bool ClosedValue => Status != "Waiting";
        /// <summary>
        /// The button whose status matches Status gets the Dark style and the others stay Light.
        /// While the status is "Waiting", all three buttons are Light.
        /// </summary>
        public ButtonType ButtonApproval => Status == "Approved" ? ButtonType.Dark : ButtonType.Light;
        public ButtonType ButtonAbstained => Status == "Abstained" ? ButtonType.Dark : ButtonType.Light;

        public ButtonType ButtonDenied => Status == "Denied" ? ButtonType.Dark : ButtonType.Light;
        /// <summary>
        /// Builds a new StackLayout and TaskBarItem on every read, holding one Information button
        /// that opens an ApprovalPopUp for this view model. The ElementBackground application
        /// resource must exist and be a Color, or the cast throws.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                var information = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.Approval.Taskbar.info.svg", ImageColor = (Color)Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    
                    TapCommand = new Command(async () =>
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ApprovalPopUp(this));
                    }),
                    Label = AppResources.Information
                };

                return new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Spacing = 0, VerticalOptions = LayoutOptions.CenterAndExpand, Children = { information } };
            }
        }

        /// <summary>
        /// Each read creates a new ApprovalDetails view bound to this view model.
        /// </summary>
        public ContentView SubPage => new ApprovalDetails(this);

        /// <summary>
        /// The command parameter becomes the new Status; for example, "Approved" makes
        /// ButtonApproval Dark after processing.
        /// </summary>
        public ICommand Process => new Command<string>(ProcessApproval);

        private void ProcessApproval(string status)
        {
            Status = status;
            // ActiveUser must be set, or this throws after Status has already changed and before
            // anything is uploaded.
            ActualApprovedBy = StaticData.Instance.ActiveUser.ReadFieldInformation("FullName");
            ActualApprovedByID = StaticData.Instance.ActiveUser.RecordId;
            // Records the local time, formatted in the same CSM culture that Deadline uses for
            // parsing.
            WhenApprovedDenied = DateTime.Now.ToString(System.Globalization.CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture));

            // The upload runs only when the command allows it; the fields above stay changed on
            // ReadResponse either way.
            if (StoreAndUploadReadResponse.CanExecute(null))
            {
                StoreAndUploadReadResponse.Execute(null);
            }
            // Raises changes for every property derived from Status, so the decision buttons and
            // the open or closed bindings refresh.
            OnPropertyChanged("Closed");
            OnPropertyChanged("ClosedValue");
            OnPropertyChanged("ButtonApproval");
            OnPropertyChanged("ButtonAbstained");
            OnPropertyChanged("ButtonDenied");
        }

        /// <summary>
        /// These Parent* text properties read _parentItem and fall back to "N/A" when it is null or
        /// the field is empty.
        /// </summary>
        public string ParentDescription
        {
            get
            {
                return !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("Description")) ? _parentItem?.ReadFieldInformation("Description") : "N/A";
            }
        }
        public string ParentShortDescription
        {
            get
            {
                return !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("ShortDescription")) ? _parentItem?.ReadFieldInformation("ShortDescription") : "N/A";
            }
        }
        public string ParentStatus
        {
            get
            {
                return !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("Status")) ? _parentItem?.ReadFieldInformation("Status") : "N/A";
            }
        }
        public string ParentOwnedBy
        {
            get
            {
                return !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("OwnedBy")) ? _parentItem?.ReadFieldInformation("OwnedBy") : "N/A";
            }
        }
        /// <summary>
        /// Has no fallback and is null without a parent item; the constructor uses this to choose
        /// an empty UserInfo.
        /// </summary>
        public string ParentOwnedByID => _parentItem?.ReadFieldInformation("OwnedByID");
        public string ParentOwnedByTeam
        {
            get
            {
                return !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("OwnedByTeam")) ? _parentItem?.ReadFieldInformation("OwnedByTeam") : "N/A";
            }
        }
        public string ParentOwnedByEmail
        {
            get
            {
                return !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("OwnedByEmail")) ? _parentItem?.ReadFieldInformation("OwnedByEmail") : "N/A";
            }
        }
        /// <summary>
        /// Both phone numbers come from the owner's UserInfo row, not from the parent record.
        /// </summary>
        public string ParentPhone
        {
            get
            {
                return !string.IsNullOrEmpty(_parentUser?.Phone) ? _parentUser?.Phone : "N/A";
            }
        }
        public string ParentCellPhone
        {
            get
            {
                return !string.IsNullOrEmpty(_parentUser?.CellPhone) ? _parentUser?.CellPhone : "N/A";
            }
        }
        /// <summary>
        /// For example, a type name of Incident and a public ID of 12345 give the Parent text
        /// followed by "Incident 12345". A null part becomes an empty gap.
        /// </summary>
        public string Parent => $"{AppResources.Parent} {ParentTypeName} {ParentPublicID}";
        public string ParentTypeName => ReadResponse?.ReadFieldInformation("ParentTypeName");
        public string ParentRecID => ReadResponse?.ReadFieldInformation("ParentRecID");
        public string ParentPublicID => ReadResponse?.ReadFieldInformation("ParentPublicID");
        /// <summary>
        /// Null when the owner lookup found no row, and also null for the empty UserInfo unless
        /// AvatarImage supplies a default.
        /// </summary>
        public ImageSource ParentAvatar => _parentUser?.AvatarImage;

        /// <summary>
        /// Builds the popup title from the parent's type name, public ID and the Description text.
        /// </summary>
        public ICommand ShowHtml => new Command(async () =>
        {
            var title = $"{ParentTypeName} {ParentPublicID} {AppResources.Description}";
            // Prefers the Description field's Html. If that is empty, it uses the plain value with
            // each Environment.NewLine turned into a <br> tag. SingleOrDefault throws if the
            // parent has more than one Description field.
            var description = _parentItem?.Fields?.SingleOrDefault(x => x.Name == "Description")?.Html;

            if (string.IsNullOrEmpty(description))
            {
                description = _parentItem?.Fields?.SingleOrDefault(x => x.Name == "Description")?.Value?.Replace(Environment.NewLine, "<br>");
            }

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new HtmlView(title, new HtmlWebViewSource { Html = description }));
        });

        /// <summary>
        /// Checks for a missing owner row first, then a missing email. Each failed check shows its
        /// own message and stops.
        /// </summary>
        public ICommand OpenParentMail => new Command(() =>
        {
            if (_parentUser == null)
            {
                Display.DisplayMessage(AppResources.EmailFailed, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }
            // A null parent item also reads as "N/A" here, so _parentItem is guaranteed to be
            // non-null when the subject line below uses it.
            if (ParentOwnedByEmail == "N/A")
            {
                Display.DisplayMessage(AppResources.Attention, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }
            var mailList = new List<string>
            {
                ParentOwnedByEmail
            };
            // The subject is the parent's public ID followed by its short description, for example
            // "12345 Printer offline", and the body greets the owner by name.
            var subject = _parentItem.BusObPublicId + " " + ParentShortDescription;
            var body = AppResources.Dear + " " + ParentOwnedBy;

            Device.BeginInvokeOnMainThread(() =>
            {
                new Mail().SendEmail(mailList, subject, body);
            });
        });

        public ICommand OpenParentPhone => new Command(() =>
        {
            if (_parentUser == null)
            {
                Display.DisplayMessage(AppResources.CallingFailed, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }

            // Lists the cell phone first and then the desk phone, skipping empty values and the
            // "N/A" marker. Phone is compared after upper-casing, so "n/a" is skipped only for
            // Phone.
            var phoneList = new List<string>();
            if (!string.IsNullOrEmpty(_parentUser.CellPhone) && _parentUser.CellPhone != "N/A")
            {
                phoneList.Add(_parentUser.CellPhone);
            }
            if (!string.IsNullOrEmpty(_parentUser.Phone) && _parentUser.Phone.ToUpper() != "N/A")
            {
                phoneList.Add(_parentUser.Phone);
            }
            // An owner with neither number gets a message instead of a call. With only Phone set,
            // the call list has one entry.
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
    }
}
