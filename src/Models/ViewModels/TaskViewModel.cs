/*
 * Presents one task record to the task screens and turns user taps into edits of that record. Most
 * properties read or write a named field of the inherited ReadResponse, and many substitute "N/A"
 * or a localized prompt when the field is empty. Parent-item and user details come from local
 * SQLite tables, looked up once in the constructor. Picker flows push a popup list, wait for the
 * chosen item on MessagingCenter under a fresh Guid key, then unsubscribe. Setting Status pops the
 * top popup, refreshes the icon and sub page, and uploads unless the status is PreClose or
 * PreHold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using iService.Connector;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using iService.Connector.Model;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.ViewCells;
using iService.Resources;
using iService.Views.Tasks;
using iService.Views.User;

namespace iService.Models.ViewModels
{
    /// <summary>
    /// Its state lives almost entirely in ReadResponse, so two view models built on the same
    /// ReadResponse see each other's edits.
    /// </summary>
    public class TaskViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// Holds the last view built by the SubPage getter or passed to its setter; the getter
        /// overwrites it on every read.
        /// </summary>
        private ContentView _subPage;
        /// <summary>
        /// MessagingCenter key of the most recently opened hold-reason, close-code or user picker;
        /// each of those commands replaces it with a new Guid.
        /// </summary>
        private string _id;

        /// <summary>
        /// Bound by the task page to show the panel for the current status; the Status setter
        /// raises a change for this property, which makes the binding read the getter again.
        /// </summary>
        public ContentView SubPage
        {
            get
            {
                // Maps status text to a panel. "On Hold" and "PreHold" give TaskHold, "Closed" and
                // "PreClose" give TaskClose, and anything else, including a null Status, gives
                // TaskDetails. The match is exact, so "closed" falls to TaskDetails.
                switch (Status)
                {
                    case "On Hold":
                        _subPage = new TaskHold(this);
                        break;
                    case "PreHold":
                        _subPage = new TaskHold(this);
                        break;
                    case "Closed":
                        _subPage = new TaskClose(this);
                        break;
                    case "PreClose":
                        _subPage = new TaskClose(this);
                        break;
                    default:
                        _subPage = new TaskDetails(this);
                        break;
                }

                return _subPage;
            }

            // A value assigned here is replaced on the next read, because the getter rebuilds the
            // panel from Status.
            set
            {
                _subPage = value;
                OnPropertyChanged(nameof(SubPage));
            }
        }

        /// <summary>
        /// Gate before the status selector. An unowned task offers to take ownership and pick a
        /// team. A task owned by someone else is refused. The active user's own task goes straight
        /// to TaskStatusSelector.
        /// </summary>
        public ICommand StatusTapped
        {
            get
            {
                return new Command(async () =>
                {
                    // OwnedByID is tested here rather than OwnedBy, because OwnedBy never returns
                    // empty; it falls back to "N/A".
                    if (string.IsNullOrEmpty(OwnedByID))
                    {
                        var isPositive = await new DialogService().ShowConfirmationDialogAsync(AppResources.Ownership,
                            AppResources.TakeOwnership, AppResources.YES, AppResources.NO);
                        if (isPositive)
                        {
                            // A new key per tap, so the team picker's reply reaches only this
                            // subscription.
                            var messageId = Guid.NewGuid().ToString();
                            // Present team for selection
                            var teamResults = StaticData.Instance.ActiveUser.Teams.Select(item =>
                                new LookupTableListItem
                                { LookupTableItem = item.TeamName, LookupTableItemID = item.TeamId }).ToList();
                            // Ownership is written before the team choice. If the team picker is
                            // dismissed, the task keeps the new owner with its old team.
                            OwnedBy = StaticData.Instance.ActiveUser.ReadFieldInformation("FullName");
                            OwnedByID = StaticData.Instance.ActiveUser.RecordId;
                            // With more than one team, the status selector is opened from the
                            // picker callback rather than below. Example: two teams, pick the
                            // second; its name and id are stored, then TaskStatusSelector is
                            // pushed on the main thread.
                            if (teamResults.Count > 1)
                            {
                                // A null sender means the picker closed without a choice; the
                                // subscription is still removed, so the handler runs at most once.
                                MessagingCenter.Subscribe<object>(this, messageId,
                                    (messageSender) =>
                                    {
                                        if (messageSender != null)
                                        {
                                            OwnedByTeam = ((LookupTableListItem)messageSender).LookupTableItem;
                                            OwnedByTeamID = ((LookupTableListItem)messageSender).LookupTableItemID;
                                            Device.BeginInvokeOnMainThread(async () =>
                                                await PopupNavigation.Instance.PushAsync(
                                                    new TaskStatusSelector(this)));
                                        }

                                        MessagingCenter.Unsubscribe<LookupTableListItem>(this, messageId);
                                    });

                                // The picker receives messageId and a display-member name, and it
                                // posts the tapped LookupTableListItem back under that key.
                                await PopupNavigation.Instance.PushAsync(
                                    new BasePopUpPage("Select team to reassign task",
                                        new ListViewPage(new LookupTableViewCell(), teamResults, messageId, nameof(LookupTableListItem.LookupTableItem))));
                                // Returning here keeps the code below from pushing a second
                                // TaskStatusSelector while the team picker is open.
                                return;
                            }
                            else if (teamResults.Count == 1)
                            {
                                // The one team is used; with none, the task keeps its owning team.
                                OwnedByTeam = StaticData.Instance.ActiveUser.Teams[0].TeamName;
                                OwnedByTeamID = StaticData.Instance.ActiveUser.Teams[0].TeamId;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    // After taking ownership above, OwnedByID equals the active user's RecordId,
                    // so this check passes and the selector opens.
                    if (!string.IsNullOrEmpty(OwnedByID) && OwnedByID != StaticData.Instance.ActiveUser.RecordId)
                    {
                        Display.DisplayMessage(AppResources.Ownership, AppResources.YouCannotActionThisTask, AppResources.OK);
                        return;
                    }

                    // Reached for a task already owned by the active user, or just claimed with
                    // zero or one team.
                    await PopupNavigation.Instance.PushAsync(new TaskStatusSelector(this));
                });
            }
        }
        /// <summary>
        /// Title, Description and CompletionDetails use the null-conditional operator, so they read
        /// null and ignore writes while ReadResponse is null.
        /// </summary>
        public string Title
        {
            get => ReadResponse?.ReadFieldInformation("Title");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Title");
                OnPropertyChanged(nameof(Title));
            }
        }
        public string Description
        {
            get => ReadResponse?.ReadFieldInformation("Description");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Description");
                OnPropertyChanged(nameof(Description));
            }
        }
        public string CompletionDetails
        {
            get => ReadResponse?.ReadFieldInformation("CompletionDetails");
            set
            {
                ReadResponse?.SetFieldInformation(value, "CompletionDetails");
                OnPropertyChanged(nameof(CompletionDetails));
            }
        }
        /// <summary>
        /// Returns a localized "select" prompt when no reason is stored. Example: an empty
        /// HoldReason field displays AppResources.SelectHoldReason. The Hold command therefore
        /// reads the raw field, not this property.
        /// </summary>
        public string HoldReason
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("HoldReason"))
                ? ReadResponse?.ReadFieldInformation("HoldReason")
                : AppResources.SelectHoldReason;
            set
            {
                ReadResponse?.SetFieldInformation(value, "HoldReason");
                OnPropertyChanged(nameof(HoldReason));
            }
        }
        /// <summary>
        /// Same placeholder scheme as HoldReason. Closed checks the raw CloseCode field, so the
        /// prompt text is never taken for a chosen code.
        /// </summary>
        public string CloseCode
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("CloseCode"))
                ? ReadResponse?.ReadFieldInformation("CloseCode")
                : AppResources.SelectClosureCode;
            set
            {
                ReadResponse?.SetFieldInformation(value, "CloseCode");
                OnPropertyChanged(nameof(CloseCode));
            }
        }


        // ParentProperties
        private readonly RelatedBusinessResponse _parentItem;

        /// <summary>
        /// The Parent* properties read the related parent record loaded in the constructor. Each
        /// shows "N/A" when that record is null or the field is empty.
        /// </summary>
        public string ParentDescription =>
            !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("Description"))
                ? _parentItem?.ReadFieldInformation("Description")
                : "N/A";
        public string ParentShortDescription =>
            !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("ShortDescription"))
                ? _parentItem?.ReadFieldInformation("ShortDescription")
                : "N/A";
        public string ParentStatus =>
            !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("Status"))
                ? _parentItem?.ReadFieldInformation("Status")
                : "N/A";

        public string ParentOwnedBy =>
            !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("AssignedTo"))
                ? _parentItem?.ReadFieldInformation("AssignedTo")
                : "N/A";

        /// <summary>
        /// Unlike its neighbours this returns null or empty rather than "N/A", so the constructor
        /// can tell whether there is a parent owner to look up.
        /// </summary>
        public string ParentOwnedByID
        {
            get
            {
                return _parentItem?.ReadFieldInformation("AssignedToID");
            }
        }

        public string ParentOwnedByTeam => !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("AssignedTeam"))
                ? _parentItem?.ReadFieldInformation("AssignedTeam")
                : "N/A";
        public string ParentOwnedByEmail => !string.IsNullOrEmpty(_parentItem?.ReadFieldInformation("OwnedByEmail"))
                ? _parentItem?.ReadFieldInformation("OwnedByEmail")
                : "N/A";
        /// <summary>
        /// Contact record of the parent's owner. It is an empty UserInfo when ParentOwnedByID is
        /// empty, and null when the id matches no UserInfo row.
        /// </summary>
        private readonly UserInfo _parentUser;

        /// <summary>
        /// Both phone getters fall back to "N/A" when the parent user is null or the number is
        /// empty.
        /// </summary>
        public string ParentPhone => !string.IsNullOrEmpty(_parentUser?.Phone)
                ? _parentUser?.Phone
                : "N/A";
        public string ParentCellPhone => !string.IsNullOrEmpty(_parentUser?.CellPhone)
                ? _parentUser?.CellPhone
                : "N/A";

        /// <summary>
        /// Example: with AppResources.Parent "Parent", type "Change" and public id "42", this
        /// yields "Parent Change 42". Empty fields leave extra spaces.
        /// </summary>
        public string Parent => AppResources.Parent + " " + ParentTypeName + " " + ParentPublicID;
        public string ParentTypeName => ReadResponse?.ReadFieldInformation("ParentTypeName");
        public string ParentRecID => ReadResponse?.ReadFieldInformation("ParentRecID");
        public string ParentPublicID => ReadResponse?.ReadFieldInformation("ParentPublicID");
        public ImageSource ParentAvatar => _parentUser?.AvatarImage;

        /// <summary>
        /// Contact record of the task's owner. It is set in the constructor and replaced when a
        /// user is chosen in UserTapped.
        /// </summary>
        private UserInfo _taskUser;
        public ImageSource TaskAvatar => _taskUser?.AvatarImage;

        /// <summary>
        /// Reads "N/A" when unassigned. Code that needs to know whether an owner exists checks
        /// OwnedByID instead.
        /// </summary>
        public string OwnedBy
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("AssignedTo"))
                ? ReadResponse?.ReadFieldInformation("AssignedTo")
                : "N/A";
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTo");
                OnPropertyChanged(nameof(OwnedBy));
            }
        }
        /// <summary>
        /// Raises no change notification, so views bound to it do not refresh on assignment.
        /// </summary>
        public string OwnedByID
        {
            get => ReadResponse?.ReadFieldInformation("AssignedToID");
            set => ReadResponse?.SetFieldInformation(value, "AssignedToID");
        }
        public string OwnedByEmail
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("OwnedByEmail"))
                ? ReadResponse?.ReadFieldInformation("OwnedByEmail")
                : "N/A";
            set
            {
                ReadResponse?.SetFieldInformation(value, "OwnedByEmail");
                OnPropertyChanged(nameof(OwnedByEmail));
            }
        }
        public string OwnedByTeam
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("AssignedTeam"))
                ? ReadResponse?.ReadFieldInformation("AssignedTeam")
                : "N/A";
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTeam");
                OnPropertyChanged(nameof(OwnedByTeam));
            }
        }
        /// <summary>
        /// Reads "N/A" when empty, so an absent team id shows as that text rather than null.
        /// </summary>
        public string OwnedByTeamID
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("AssignedTeamID"))
                ? ReadResponse?.ReadFieldInformation("AssignedTeamID")
                : "N/A";
            set => ReadResponse?.SetFieldInformation(value, "AssignedTeamID");
        }


        public string Supplier => ReadResponse?.ReadFieldInformation("Supplier");
        public string DueDate => ReadResponse?.ReadFieldInformation("DueDate");
        public string TimeSpent
        {
            get => ReadResponse?.ReadFieldInformation("TimeSpent");
            set => ReadResponse?.SetFieldInformation(value, "TimeSpent");
        }
        public string TrackTime
        {
            get
            {
                TrackTimeEnabled = bool.TryParse(ReadResponse.ReadFieldInformation("TrackTime"), out var trackTime);
                // bool.TryParse ignores case, so "True" or "TRUE" give YES. Any text that does not
                // parse leaves trackTime false and gives NO.
                return trackTime ? "YES" : "NO";
            }
        }
        private bool _trackTimeEnabled;
        public bool TrackTimeEnabled
        {
            get => _trackTimeEnabled;
            set
            {
                _trackTimeEnabled = !value;
                OnPropertyChanged(nameof(TrackTimeEnabled));
            }
        }

        public string Cost =>
            !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Cost"))
                ? ReadResponse?.ReadFieldInformation("Cost")
                : "N/A";
        /// <summary>
        /// Three outcomes: no DependsOnRecID gives "N/A"; otherwise DependencyMet "true" gives YES,
        /// and "false" or unparseable text gives NO.
        /// </summary>
        public string DependencyMet
        {
            get
            {
                // ReadResponse is used without the null-conditional operator here, so this getter
                // throws if ReadResponse is null.
                if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("DependsOnRecID"))) return "N/A";
                bool.TryParse(ReadResponse?.ReadFieldInformation("DependencyMet"), out bool dependencyMet);
                return dependencyMet ? "YES" : "NO";
            }
        }

        /// <summary>
        /// Shows the parent's description in an HTML popup titled with its type and public id.
        /// </summary>
        public ICommand ShowHtml => new Command(async () =>
        {
            var title = $"{ParentTypeName} {ParentPublicID} {AppResources.Description}";
            // SingleOrDefault yields null when no Description field exists; the null-conditional
            // chain then carries null through to the popup.
            var description = _parentItem?.Fields?.SingleOrDefault(x => x.Name == "Description")?.Html;

            // With no HTML version, the plain value is used, with each Environment.NewLine turned
            // into a line break. Example: on a platform whose NewLine is "\n", "Line1\nLine2"
            // becomes "Line1<br>Line2".
            if (string.IsNullOrEmpty(description))
            {
                description = _parentItem?
                    .Fields?.SingleOrDefault(x => x.Name == "Description")?.Value?.Replace(Environment.NewLine, "<br>");
            }

            await PopupNavigation.Instance.PushAsync(new HtmlView(title, new HtmlWebViewSource { Html = description }));
        });

        public string Type => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Type"))
                ? ReadResponse?.ReadFieldInformation("Type")
                : AppResources.SelectClosureCode;

        /// <summary>
        /// Every status change from the commands below passes through this setter, which saves the
        /// field and then updates the UI and the store.
        /// </summary>
        public string Status
        {
            get => ReadResponse?.ReadFieldInformation("Status");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Status");
                // The rest runs on the main thread, because it pops popups and raises bound
                // property changes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Closes the topmost popup, typically the selector or picker that led to this
                    // change; an empty stack is skipped so PopAsync is not called with nothing to
                    // pop.
                    if (PopupNavigation.Instance.PopupStack.Any())
                        await PopupNavigation.Instance.PopAsync();
                    // Waits 200 ms after the pop before raising the change notifications below.
                    await System.Threading.Tasks.Task.Delay(200);
                    OnPropertyChanged(nameof(Status));
                    OnPropertyChanged(nameof(IconStatus));
                    // Raising SubPage makes the binding read the getter again, which builds the
                    // panel for the new status.
                    OnPropertyChanged(nameof(SubPage));
                    // The PreClose and PreHold stages only open the close or hold panel for input;
                    // nothing is stored or uploaded until Closed or Hold sets the final status.
                    if (Status == "PreClose" || Status == "PreHold")
                    {
                        return;
                    }

                    // CanExecute is checked first, so the upload is skipped when the inherited
                    // command currently refuses to run.
                    if (StoreAndUploadReadResponse.CanExecute(null))
                    {
                        StoreAndUploadReadResponse.Execute(null);
                    }
                });
            }
        }

        public string BusObPublicId => ReadResponse?.BusObPublicId;
        /// <summary>
        /// The same resource colour is passed for both colour arguments of StatusImage.
        /// </summary>
        public override ImageSource IconStatus => Models.BusinessObjects.Major.Task.StatusImage(Status, (Color)Application.Current.Resources["ScreenBackground"], (Color)Application.Current.Resources["ScreenBackground"]);

        /// <summary>
        /// These three flags follow the Pre* stages. In PreHold the hold controls are enabled; in
        /// PreClose the close controls are enabled and the close text is not.
        /// </summary>
        public bool HoldEnabled => Status == "PreHold";

        public bool CloseEnabled => Status == "PreClose";
        public bool CloseTextEnabled => Status != "PreClose"; 

        /// <summary>
        /// Lists the hold reasons stored in the local TaskHoldReason table. The picked text is
        /// written to HoldReason, which raises its change notification.
        /// </summary>
        public ICommand OpenHoldReason => new Command(async () =>
        {
            _id = Guid.NewGuid().ToString();

            // Present reasons for selection
            var holdReasons = SqlDbBase.Instance.DatabaseConnection.Table<TaskHoldReason>()
                .Select(item => new LookupTableListItem
                { LookupTableItem = item.HoldReason }).ToList();
            // The handler sets the reason only for a real selection, then unsubscribes, so one
            // picker opening gives at most one update.
            MessagingCenter.Subscribe<object>(this, _id,
                (messageSender) =>
                {
                    if (messageSender != null) HoldReason = ((LookupTableListItem)messageSender).LookupTableItem;
                    MessagingCenter.Unsubscribe<LookupTableListItem>(this, _id);
                });

            // The popup returns its choice by sending a message under _id, which reaches the
            // subscription above.
            await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Hold Reason",
                new ListViewPage(new LookupTableViewCell(), holdReasons, _id, nameof(LookupTableListItem.LookupTableItem))));
        });

        /// <summary>
        /// Same picker pattern as OpenHoldReason, but it lists codes from the CompletionCode table
        /// and stores the choice in CloseCode.
        /// </summary>
        public ICommand OpenCloseCode => new Command(async () =>
        {
            _id = Guid.NewGuid().ToString();

            // Present available closure codes
            var closeReasons = SqlDbBase.Instance.DatabaseConnection.Table<CompletionCode>()
                .Select(item => new LookupTableListItem
                { LookupTableItem = item.Code }).ToList();
            MessagingCenter.Subscribe<object>(this, _id,
                (messageSender) =>
                {
                    if (messageSender != null) CloseCode = ((LookupTableListItem)messageSender).LookupTableItem;
                    MessagingCenter.Unsubscribe<LookupTableListItem>(this, _id);
                });

            await PopupNavigation.Instance.PushAsync(new BasePopUpPage(AppResources.CloseCode,
                new ListViewPage(new LookupTableViewCell(), closeReasons, _id, nameof(LookupTableListItem.LookupTableItem))));
        });

        /// <summary>
        /// Opens a mail to the parent item's owner, with the parent's public id and short
        /// description as subject and a greeting with the owner's name as body.
        /// </summary>
        public ICommand OpenParentMail => new Command(() =>
        {
            // Create the collections of parameters
            if (_parentUser == null)
            {
                // _parentUser is null only when the constructor found no UserInfo row for a
                // non-empty parent owner id.
                Display.DisplayMessage(AppResources.EmailFailed, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }
            // ParentOwnedByEmail returns "N/A" rather than empty; the same holds for OwnedByEmail
            // below.
            if (ParentOwnedByEmail == "N/A")
            {
                Display.DisplayMessage(AppResources.Attention, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }
            // At this point ParentOwnedByEmail holds a real address, so the mail goes to exactly
            // one recipient.
            var mailList = new List<string>
            {
                ParentOwnedByEmail
            };
            // _parentItem is dereferenced without a null check here; only ParentOwnedByEmail being
            // something other than "N/A" shows that it was loaded.
            var subject = _parentItem.BusObPublicId + " " + ParentShortDescription;
            var body = AppResources.Dear + " " + ParentOwnedBy;

            // Android and iOs to be called from main thread to ensure
            Device.BeginInvokeOnMainThread(() =>
            {
                new Mail().SendEmail(mailList, subject, body);
            });
        });

        /// <summary>
        /// Mail to the task's owner, built the same way as OpenParentMail from the task's own
        /// fields.
        /// </summary>
        public ICommand OpenTaskMail => new Command(() =>
        {
            // Create the collections of parameters
            if (_taskUser == null)
            {
                Display.DisplayMessage(AppResources.EmailFailed, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }
            // OwnedByEmail turns an empty field into "N/A", so this single comparison covers both
            // missing cases.
            if (OwnedByEmail == "N/A")
            {
                Display.DisplayMessage(AppResources.Attention, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }
            var mailList = new List<string>
            {
                OwnedByEmail
            };
            // Example: public id "T100" and title "Replace cable" give the subject "Task T100
            // Replace cable".
            var subject = "Task " + ReadResponse.BusObPublicId + " " + Title;
            var body = AppResources.Dear + " " + OwnedBy;

            // Android and iOs to be called from main thread to ensure
            Device.BeginInvokeOnMainThread(() =>
            {
                new Mail().SendEmail(mailList, subject, body);
            });
        });

        /// <summary>
        /// Calls the parent owner using whichever of cell and desk phone are present, cell first.
        /// </summary>
        public ICommand OpenParentPhone => new Command(() =>
        {
            if (_parentUser == null)
            {
                Display.DisplayMessage(AppResources.CallingFailed, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }

            // Create the collections of parameters
            var phoneList = new List<string>();
            // The cell number is compared with "N/A" exactly, while the desk number is upper-cased
            // first, so a desk number of "n/a" is also skipped.
            if (!string.IsNullOrEmpty(_parentUser.CellPhone) && _parentUser.CellPhone != "N/A")
            {
                phoneList.Add(_parentUser.CellPhone);
            }
            if (!string.IsNullOrEmpty(_parentUser.Phone) && _parentUser.Phone.ToUpper() != "N/A")
            {
                phoneList.Add(_parentUser.Phone);
            }
            // Reached when the user record exists but has no usable number, for example the empty
            // UserInfo the constructor makes when there is no owner id.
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

        /// <summary>
        /// Same as OpenParentPhone, but for the task owner's record.
        /// </summary>
        public ICommand OpenTaskPhone => new Command(() =>
        {
            if (_taskUser == null)
            {
                Display.DisplayMessage(AppResources.CallingFailed, AppResources.OwnerDetailsNotAvailable, AppResources.OK);
                return;
            }

            // Create the collections of parameters
            var phoneList = new List<string>();
            if (!string.IsNullOrEmpty(_taskUser.CellPhone) && _taskUser.CellPhone != "N/A")
            {
                phoneList.Add(_taskUser.CellPhone);
            }
            if (!string.IsNullOrEmpty(_taskUser.Phone) && _taskUser.Phone.ToUpper() != "N/A")
            {
                phoneList.Add(_taskUser.Phone);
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

        /// <summary>
        /// Lets the user pick a new owner from UserList. The choice is copied into the task's
        /// owner, team and email fields and uploaded straight away.
        /// </summary>
        public ICommand UserTapped => new Command(async () =>
        {
            _id = Guid.NewGuid().ToString();
            // This subscription is typed UserInfo, so only messages sent as UserInfo under this
            // key reach it.
            MessagingCenter.Subscribe<UserInfo>(this, _id,
            (messageSender) =>
            {
                // A user without BusObRecId is ignored, so the task is never assigned to an empty
                // id.
                if (messageSender != null && !string.IsNullOrEmpty(messageSender.BusObRecId))
                {
                    _taskUser = messageSender;
                    OwnedBy = _taskUser.FullName;
                    OwnedByID = _taskUser.BusObRecId;
                    OwnedByTeam = _taskUser.DefaultTeamName;
                    OwnedByTeamID = _taskUser.DefaultTeamID;
                    OwnedByEmail = _taskUser.Email;
                    OnPropertyChanged(nameof(TaskAvatar));
                    // The new owner is stored at once, without changing Status, through the same
                    // upload command the Status setter uses.
                    if (StoreAndUploadReadResponse.CanExecute(null))
                    {
                        StoreAndUploadReadResponse.Execute(null);
                    }
                }

                MessagingCenter.Unsubscribe<UserInfo>(this, _id);
            });

            await PopupNavigation.Instance.PushAsync(new UserList(_id));
        });

        /// <summary>
        /// Completes the hold: it needs a stored hold reason, then sets "On Hold", which through
        /// the Status setter refreshes the view and uploads.
        /// </summary>
        public ICommand Hold => new Command(() =>
        {
            // Reads the raw field because the HoldReason property returns a prompt, not empty,
            // when nothing is chosen.
            var holdReason = ReadResponse.ReadFieldInformation("HoldReason");
            if (string.IsNullOrEmpty(holdReason))
            {
                Display.DisplayMessage(AppResources.HoldReasonMissing, AppResources.SelectHoldReason + ".", AppResources.OK);
                return;
            }

            Status = "On Hold";
        });

        /// <summary>
        /// Completes the close: it needs a close code and completion details, then either closes
        /// the task or, for "Reassigned", hands it to another team.
        /// </summary>
        public ICommand Closed => new Command(async () =>
        {
            // The checks run in order, so a missing close code is reported before missing
            // completion details.
            if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("CloseCode")))
            {
                Display.DisplayMessage(AppResources.ClosureCodeMissing, AppResources.SelectClosureCode + ".", AppResources.OK);
                return;
            }

            if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("CompletionDetails")))
            {
                Display.DisplayMessage(AppResources.CompletionDestailsEmpty, AppResources.CompleteCompetionDetails??"", AppResources.OK);
                return;
            }

            // "Reassigned" does not close the task: owner, owner id and mail are cleared, the
            // chosen team is set and the status goes back to "New".
            if (ReadResponse.ReadFieldInformation("CloseCode") == "Reassigned")
            {
                var messageId = Guid.NewGuid().ToString();
                // Present team for selection
                var teamResults = SqlDbBase.Instance.GetTable<Team>().Select(item =>
                    new LookupTableListItem { LookupTableItem = item.TeamName, LookupTableItemID = item.TeamId }).ToList();

                // Only a real team selection changes the record; dismissing the picker leaves
                // owner, team and status as they were.
                MessagingCenter.Subscribe<object>(this, messageId,
                    (messageSender) =>
                    {
                        if (messageSender != null)
                        {
                            OwnedBy = string.Empty;
                            OwnedByID = string.Empty;
                            OwnedByEmail = string.Empty;
                            OwnedByTeam = ((LookupTableListItem)messageSender).LookupTableItem;
                            OwnedByTeamID = ((LookupTableListItem)messageSender).LookupTableItemID;
                            // Setting Status last means the upload carries the cleared owner and
                            // the new team.
                            Status = "New";
                        }

                        MessagingCenter.Unsubscribe<LookupTableListItem>(this, messageId);
                    });

                // Unlike StatusTapped, this offers every team in the local Team table, not just
                // the active user's teams.
                await PopupNavigation.Instance.PushAsync(
                    new BasePopUpPage("Select team to reassign task",
                        new ListViewPage(new LookupTableViewCell(), teamResults, messageId, nameof(LookupTableListItem.LookupTableItem))));
            }
            else
            {
                // "Closed" is not a Pre* stage, so the Status setter stores and uploads the
                // record.
                Status = "Closed";
            }

            // Runs on both paths right after the status change or the picker push, without waiting
            // for the team to be chosen.
            StaticData.Instance.SetMainScreen("Task");
        });

        /// <summary>
        /// A new bar is built on each read: Information and Parent open popups for this view model,
        /// and the third item runs the inherited Attachments command.
        /// </summary>
        public StackLayout TaskBarItems => new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Horizontal,
            Spacing = 0,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Children =
            {
                new Controls.TaskBarItem
                {
                    // Each icon is an embedded SVG tinted with the ElementBackground resource
                    // colour.
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new Helpers.SvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Taskbar.info.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(async () =>
                        await PopupNavigation.Instance.PushAsync(new InformationPopup(this))),
                    Label = AppResources.Information
                },
                new Controls.TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new Helpers.SvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Taskbar.parent.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(async () =>
                        await PopupNavigation.Instance.PushAsync(new ParentItemPopup(this))),
                    Label = AppResources.Parent
                },
                new Controls.TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new Helpers.SvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Taskbar.attachment.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = Attachments, 
                    Label = AppResources.Attachments
                }
            }
        };
        #endregion

        #region Methods

        /// <summary> Instantiates the task view model and gets the 
        /// necessary properties from the ReadResponse </summary>
        /// <param name="readResponse">Readresponse containing information </param>
        public TaskViewModel(ReadResponse readResponse)
        {
            StatusIconVisible = true;
            // ReadResponse must be set before the lookups below, because ParentRecID,
            // ParentOwnedByID and OwnedByID all read from it.
            ReadResponse = readResponse;
            // The parent is looked up only when the task names one. The row must link this task's
            // record id to the parent's record id; SingleOrDefault yields null when none matches.
            if (!string.IsNullOrEmpty(ParentRecID))
            {
                _parentItem = SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>().SingleOrDefault(
                    x => x.ParentBusObRecId == ReadResponse.BusObRecId && x.BusObRecId == ParentRecID);
            }
            // This runs after _parentItem is assigned, because ParentOwnedByID reads from it. With
            // no parent owner id, an empty UserInfo is used instead of null, so the mail and phone
            // commands pass their null check and report missing details instead.
            _parentUser = !string.IsNullOrEmpty(ParentOwnedByID) ?
                SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().SingleOrDefault(x => x.BusObRecId == ParentOwnedByID) :
                new UserInfo();
            // Same rule for the task's own owner. An unassigned task gets an empty UserInfo, and
            // an id with no matching row gives null.
            _taskUser = !string.IsNullOrEmpty(OwnedByID) ?
                SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().SingleOrDefault(x => x.BusObRecId == OwnedByID) :
                new UserInfo();
        }
        #endregion
    }
}
