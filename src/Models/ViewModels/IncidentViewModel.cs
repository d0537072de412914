/*
 * Presents one incident record (a ReadResponse) as a bindable view model for the incident screens.
 * Most properties read and write a named field on that record and raise change notifications. The
 * Status setter drives the workflow. It closes the top popup, refreshes Status, IconStatus and
 * SubPage, and stores and uploads the record for every status except the two input states PrePend
 * and PreResolve. The commands open popups and get their answers back through MessagingCenter
 * subscriptions, keyed by a new GUID or a fixed message name, and remove the subscription once an
 * answer is handled. The owner's UserInfo comes from the local SQLite table when the view model is
 * built.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using iService.Controls;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewCells;
using iService.Views.ConfigurationItem;
using iService.Views.Customer;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.Incidents;
using iService.Views.Journals;
using iService.Views.Popup;
using iService.Views.User;
using iService.Connector.Model;

using LookupTableListItem = iService.Models.LookupTableListItem;
using Team = iService.Connector.Model.Team;
using Customer = iService.Models.BusinessObjects.Major.Customer;
using Xamarin.Essentials;
using iService.Resources;
using iService.Connector;
using Page = Xamarin.Forms.Page;
using Task = System.Threading.Tasks.Task;

namespace iService.Models.ViewModels
{
    /// <summary>
    /// View model for a single incident. Its state lives in the ReadResponse record and in
    /// _userInfo, the cached owner. Commands and taskbar items are rebuilt each time their property
    /// is read.
    /// </summary>
    public class IncidentViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the view last built by SubPage. The getter replaces it on every read, so a value
        /// given to the setter lasts only until the next read.
        /// </summary>
        private ContentView _subPage;
        /// <summary>
        /// The constructor makes sure this is not null. The UserInfo setter stores whatever it is
        /// given without checking.
        /// </summary>
        private UserInfo _userInfo;

        public IncidentViewModel(ReadResponse incident)
        {
            StatusIconVisible = true;

            // Must be set before the lookup below, which reads AssignedToID from this record.
            ReadResponse = incident;

            // With an owner id, this searches the local UserInfo table for a row whose BusObRecId
            // equals it. Under SingleOrDefault, no match gives null, handled below, and more than
            // one matching row throws. With no owner id, an empty UserInfo is used instead.
            _userInfo = !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("AssignedToID"))
                ? SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().SingleOrDefault(
                    x => x.BusObRecId == ReadResponse?.ReadFieldInformation("AssignedToID"))
                : new UserInfo();

            // No stored row matched the owner id. An empty UserInfo keeps AvatarImage and the User
            // command's _userInfo?.BusObRecId lookup working on an object.
            if (_userInfo == null)
            {
                _userInfo = new UserInfo();
            }

        }

        public ImageSource AvatarImage
        {
            // Comes from the cached owner, not from AssignedToID. Writing OwnedByID alone leaves
            // the avatar unchanged until UserInfo is set.
            get { return _userInfo?.AvatarImage; }
        }

        public string BusObPublicId
        {
            get { return ReadResponse?.BusObPublicId; }
        }

        public string Cause
        {
            get
            {
                // An empty or missing Cause field shows the SelectReason prompt text instead.
                // Resolve checks the raw field, so the prompt never counts as a chosen cause.
                if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Cause")))
                {
                    return ReadResponse?.ReadFieldInformation("Cause");
                }
                return AppResources.SelectReason;
            }
            set
            {
                // Writes the field first, then notifies, so bindings reading Cause see the new
                // value.
                ReadResponse?.SetFieldInformation(value, "Cause");
                OnPropertyChanged("Cause");
            }
        }

        public string CloseDescription
        {
            get { return ReadResponse?.ReadFieldInformation("CloseDescription"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "CloseDescription");
                OnPropertyChanged("CloseDescription");
            }
        }

        public string ConfigItemDisplayName
        {
            get
            {
                return ReadResponse?.ReadFieldInformation("ConfigItemDisplayName");
            }
            // The configuration item setters raise no change notification. The ConfigItem taskbar
            // action sets all four and then uploads.
            set
            {
                ReadResponse?.SetFieldInformation(value, "ConfigItemDisplayName");
            }
        }

        public string ConfigItemRecID
        {
            get { return ReadResponse?.ReadFieldInformation("ConfigItemRecID"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "ConfigItemRecID");
            }
        }

        public string ConfigItemType
        {
            get { return ReadResponse?.ReadFieldInformation("ConfigItemType"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "ConfigItemType");
            }
        }

        public bool Billable
        {
            get
            {
                // bool.Parse accepts "True" or "False" in any letter case. Any other non-empty
                // text throws FormatException. The setter writes value.ToString(), which gives
                // "True" or "False" and so reads back cleanly.
                if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Billable")))
                {
                    return bool.Parse(ReadResponse?.ReadFieldInformation("Billable"));
                }
                return false;
            }
            set
            {
                ReadResponse?.SetFieldInformation(value.ToString(), "Billable");
            }
        }

        public string ConfigItemTypeID
        {
            get { return ReadResponse?.ReadFieldInformation("ConfigItemTypeID"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "ConfigItemTypeID");
            }
        }
        public DateTime CreatedDateTime
        {
            get
            {
                // Parsed with the active service's CsmCulture and RoundtripKind. A missing or
                // unreadable field gives default(DateTime), the year 1. CultureInfo.GetCultureInfo
                // throws if CsmCulture names no known culture.
                if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("CreatedDateTime")))
                {
                    if (!DateTime.TryParse(ReadResponse?.ReadFieldInformation("CreatedDateTime"),
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                        DateTimeStyles.RoundtripKind, out var result)) return default(DateTime);
                    else return result;
                }

                return default(DateTime);
            }
        }

        public string CustomerRecID
        {
            get { return ReadResponse?.ReadFieldInformation("CustomerRecID"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "CustomerRecID");
            }
        }

        public string CustomerTypeID
        {
            get { return ReadResponse?.ReadFieldInformation("CustomerTypeID"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "CustomerTypeID");
            }
        }

        public string Description
        {
            get { return ReadResponse?.ReadFieldInformation("Description"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "Description");
                OnPropertyChanged("Description");
            }
        }

        public override ImageSource IconStatus
        {
            // The status image is chosen from the Status text. The same ScreenBackground colour is
            // passed for both colour arguments. The cast fails if that resource is not a Color.
            get { return Incident.StatusImage(Status, (Color)Application.Current.Resources["ScreenBackground"], (Color)Application.Current.Resources["ScreenBackground"]); }
        }

        public string IncidentType
        {
            get { return ReadResponse?.ReadFieldInformation("IncidentType"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "IncidentType");
            }
        }

        /// <summary>
        /// OwnedBy and OwnedByID map to the record's AssignedTo and AssignedToID fields.
        /// StatusTapped compares OwnedByID with the active user's RecordId to decide who may change
        /// the status.
        /// </summary>
        public string OwnedBy
        {
            get { return ReadResponse?.ReadFieldInformation("AssignedTo"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTo");
                OnPropertyChanged("OwnedBy");
            }
        }

        public string OwnedByID
        {
            get { return ReadResponse?.ReadFieldInformation("AssignedToID"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedToID");
            }
        }
        /// <summary>
        /// Maps to the AssignedTeam field. StatusTapped and the User command fill it together with
        /// OwnedByTeamID.
        /// </summary>
        public string OwnedByTeam
        {
            get { return ReadResponse?.ReadFieldInformation("AssignedTeam"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTeam");
                OnPropertyChanged("OwnedByTeam");
            }
        }

        public string OwnedByTeamID
        {
            get { return ReadResponse?.ReadFieldInformation("AssignedTeamID"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTeamID");
            }
        }

        public string PendingDescription
        {
            get { return ReadResponse?.ReadFieldInformation("PendingDescription"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "PendingDescription");
                OnPropertyChanged("PendingDescription");
            }
        }

        public string PendingReason
        {
            get
            {
                // Same placeholder rule as Cause. Pend checks the raw PendingReason field for the
                // same reason.
                if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("PendingReason")))
                {
                    return ReadResponse?.ReadFieldInformation("PendingReason");
                }
                return AppResources.SelectReason;
            }
            set
            {
                ReadResponse?.SetFieldInformation(value, "PendingReason");
                OnPropertyChanged("PendingReason");
            }
        }

        public bool PendEnabled
        {
            // These four flags are worked out from Status on every read. PrePend enables the pend
            // input, PreResolve the resolve input, and each Text flag is the inverse of its
            // partner.
            get { return Status == "PrePend"; }
        }

        public bool PendTextEnabled
        {
            get { return Status != "PrePend"; }
        }

        public bool ResolveEnabled
        {
            get { return Status == "PreResolve"; }
        }

        public bool ResolveTextEnabled
        {
            get { return Status != "PreResolve"; }
        }

        public string ReviewByDeadline
        {
            get { return ReadResponse?.ReadFieldInformation("ReviewByDeadline"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "ReviewByDeadline");
            }
        }

        public string ShortDescription
        {
            get { return ReadResponse?.ReadFieldInformation("ShortDescription"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "ShortDescription");
                OnPropertyChanged("ShortDescription");
            }
        }

        /// <summary>
        /// The field is written at once, but the rest is queued on the main thread, so the setter
        /// returns before notifications or upload happen. PrePend and PreResolve only switch
        /// SubPage to an input form without saving. Pend and Resolve then set Pending or Resolved,
        /// which saves.
        /// </summary>
        public string Status
        {
            get { return ReadResponse?.ReadFieldInformation("Status"); }
            set
            {
                ReadResponse?.SetFieldInformation(value, "Status");
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Only the topmost popup is closed, and only when the popup stack is not
                    // empty.
                    if (PopupNavigation.Instance.PopupStack.Any())
                        await PopupNavigation.Instance.PopAsync();

                    // The three notifications and any upload run 200 ms after the pop.
                    await Task.Delay(200);

                    OnPropertyChanged("Status");
                    OnPropertyChanged("IconStatus");
                    // Raising SubPage makes bound views read the getter again, which builds a new
                    // view for the new status.
                    OnPropertyChanged("SubPage");

                    // For any status other than the two input states, the record is stored and
                    // uploaded, provided the inherited command's CanExecute allows it.
                    if (value != "PrePend" && value != "PreResolve")
                    {
                        if(StoreAndUploadReadResponse.CanExecute(null))
                        {
                            StoreAndUploadReadResponse.Execute(null);
                        }
                    }
                });

            }
        }
        public ContentView SubPage
        {
            get
            {
                // Pending and PrePend give IncidentPend, and Resolved and PreResolve give
                // IncidentResolve. Any other value, including a null Status, gives
                // IncidentDetails. Every read builds a new view bound to this view model.
                switch (Status)
                {
                    case "Pending":
                        _subPage = new IncidentPend(this);
                        break;
                    case "PrePend":
                        _subPage = new IncidentPend(this);
                        break;
                    case "Resolved":
                        _subPage = new IncidentResolve(this);
                        break;
                    case "PreResolve":
                        _subPage = new IncidentResolve(this);
                        break;
                    default:
                        _subPage = new IncidentDetails(this);
                        break;
                }

                return _subPage;
            }
            set
            {
                _subPage = value;
                OnPropertyChanged("SubPage");
            }
        }

        public string TotalTime
        {
            // Elapsed time since CreatedDateTime, measured against local DateTime.Now. %h and %m
            // are the hour (0–23) and minute (0–59) parts, and seconds are dropped. For example, 2
            // days 3 hours 15 minutes 40 seconds gives "2 days, 3 hours, 15 minutes". If no
            // creation date was read, the span is counted from the year 1.
            get { return string.Format("{0:%d} days, {0:%h} hours, {0:%m} minutes", DateTime.Now - CreatedDateTime); }
        }

        public UserInfo UserInfo
        {
            get { return _userInfo; }
            set
            {
                // Only replaces the cache and raises notifications. The AssignedTo fields are
                // written by the caller, as the User command does right after.
                _userInfo = value;
                OnPropertyChanged("OwnedBy");
                OnPropertyChanged("OwnedByTeam");
                OnPropertyChanged("AvatarImage");
            }
        }
        public string Priority
        {
            get { return ReadResponse?.ReadFieldInformation("Priority"); }
            set
            {
                // Raises its own notification because the classification answer sets Priority
                // through this property.
                ReadResponse?.SetFieldInformation(value, "Priority");
                OnPropertyChanged("Priority");
            }
        }
        public ICommand OpenPendingReason
        {
            get
            {
                // Each read of this property returns a new Command. A fresh GUID is the message
                // key, so only the list popup opened here, which gets that key, reaches this
                // subscription.
                return new Command(async () =>
                {
                    var messageID = Guid.NewGuid().ToString();

                    // One list item per stored pending reason. If GetTable returns null, items is
                    // null and is passed on as is.
                    var items = SqlDbBase.Instance.GetTable<IncidentPendingReason>()?.Select(item => new LookupTableListItem
                    {
                        LookupTableItem = item.PendingReason
                    }).ToList();

                    MessagingCenter.Subscribe<object>(this, messageID, messageSender =>
                    {
                        // A non-null answer goes through the PendingReason setter, which writes
                        // the field and notifies. A null answer only removes the subscription.
                        if (messageSender != null) PendingReason = ((LookupTableListItem)messageSender).LookupTableItem;
                        MessagingCenter.Unsubscribe<object>(this, messageID);
                    });

                    await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Pending reason",
                        new ListViewPage(new LookupTableViewCell(), items, messageID,
                            nameof(LookupTableListItem.LookupTableItem))));
                });
            }
        }
        public ICommand OpenResolutionCause
        {
            get
            {
                return new Command(async () =>
                {
                    var messageID = Guid.NewGuid().ToString();

                    // Same flow as OpenPendingReason, but items stays an unmaterialised query over
                    // the IncidentCause rows. The Select runs again each time the list page
                    // enumerates it.
                    var items = SqlDbBase.Instance.GetTable<IncidentCause>()?.Select(item => new LookupTableListItem
                    {
                        LookupTableItem = item.Cause
                    });

                    MessagingCenter.Subscribe<object>(this, messageID, messageSender =>
                    {
                        // The chosen text goes through the Cause setter, which writes the field
                        // and raises the change.
                        if (messageSender != null) Cause = ((LookupTableListItem)messageSender).LookupTableItem;
                        MessagingCenter.Unsubscribe<object>(this, messageID);
                    });

                    await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Incident Cause",
                        new ListViewPage(new LookupTableViewCell(), items, messageID,
                            nameof(LookupTableListItem.LookupTableItem))));
                });
            }
        }

        public ICommand Pend
        {
            get
            {
                // Opens the calendar popup and waits for a date string on a fresh message key.
                // Each rule below stops with a message before Status changes, so Pending is set
                // only when all three checks pass.
                return new Command(async () =>
                {
                    var messageID = Guid.NewGuid().ToString();

                    MessagingCenter.Subscribe<string>(this, messageID, messageSender =>
                    {
                        if (!string.IsNullOrEmpty(messageSender))
                        {

                            // The date text is stored before it is checked, so a rejected date
                            // stays in ReviewByDeadline.
                            ReviewByDeadline = messageSender;
                            // Parsed with the current culture, unlike CreatedDateTime. Unreadable
                            // text becomes default(DateTime), which fails the next check.
                            if (!DateTime.TryParse(ReviewByDeadline, out var reviewByDeadline)) reviewByDeadline = default(DateTime);
                            // The date must be strictly after today. For example, a check made
                            // today rejects today's date and accepts tomorrow's.
                            if (reviewByDeadline <= DateTime.Today)
                            {
                                Helpers.Display.DisplayMessage(AppResources.DateIncorrect,
                                    $"{AppResources.DateMustBeNewerThenToday}.",
                                    AppResources.OK);
                                // Each early return skips the Unsubscribe below, so the
                                // subscription stays and a further answer on the same key is
                                // checked again. Only success or an empty answer removes it.
                                return;
                            }


                            // The raw field is read because the PendingReason property returns
                            // prompt text when empty.
                            if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("PendingReason")))
                            {
                                Helpers.Display.DisplayMessage(AppResources.PendingReasonMissing,
                                    $"{AppResources.SelectPendingReason}.",
                                    AppResources.OK);
                                return;
                            }


                            if (string.IsNullOrEmpty(PendingDescription))
                            {
                                Helpers.Display.DisplayMessage(AppResources.PendingDescriptionMissing,
                                    $"{AppResources.CompletePendingDescription}.",
                                    AppResources.OK);
                                return;
                            }

                            // Through the Status setter, this closes the top popup, switches
                            // SubPage and stores and uploads the record.
                            this.Status = "Pending";
                        }

                        MessagingCenter.Unsubscribe<string>(this, messageID);
                    });

                    await PopupNavigation.Instance.PushAsync(new Calender($"{AppResources.SelectReviewByDate}...", messageID));
                });
            }
        }

        public ICommand Resolve
        {
            get
            {
                // Synchronous command. The checks run in order, and the first failure shows a
                // message and stops.
                return new Command(() =>
                {
                    // Blocks only when HasNoOpenTasks reads as false. An empty or missing field
                    // lets the resolve go ahead, and other non-boolean text makes bool.Parse
                    // throw.
                    if (!string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("HasNoOpenTasks")) &&
                        !bool.Parse(ReadResponse.ReadFieldInformation("HasNoOpenTasks")))
                    {
                        Helpers.Display.DisplayMessage("Tasks incomplete", "There are still open tasks\nPlease wait or close all outstanding\nTask, before closing the incident", "OK");
                        return;
                    }

                    // The raw field is checked because the Cause property shows prompt text when
                    // empty.
                    if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Cause")))
                    {
                        Helpers.Display.DisplayMessage(AppResources.SelectCause,
                            $"{AppResources.SelectCause}.", AppResources.OK);
                        return;
                    }

                    if (string.IsNullOrEmpty(CloseDescription))
                    {
                        Helpers.Display.DisplayMessage(AppResources.ClosureDescriptionMissing,
                            $"{AppResources.CompleteCloseDescription}.", AppResources.OK);
                        return;
                    }

                    // The Status setter then uploads, because Resolved is not one of the input
                    // states.
                    this.Status = "Resolved";
                });
            }
        }
        public ICommand StatusTapped
        {
            get
            {
                // When nobody owns the incident, the user is first offered ownership. Answering NO
                // ends the command. After ownership is taken, only the owner reaches the status
                // selector.
                return new Command(async () =>
                {
                    if (string.IsNullOrEmpty(OwnedByID))
                    {
                        DialogService dialogService = new DialogService();
                        var hasOwner = await dialogService.ShowConfirmationDialogAsync(AppResources.Ownership, AppResources.TakeOwnership, AppResources.YES, AppResources.NO);
                        if (hasOwner)
                        {
                            var messageId = Guid.NewGuid().ToString();

                            var teamSource = StaticData.Instance.ActiveUser.Teams.Select(item => new LookupTableListItem
                            {
                                LookupTableItem = item.TeamName,
                                LookupTableItemID = item.TeamId
                            }).ToList();

                            // The user becomes owner before any team is chosen. If the team list
                            // is closed with a null answer, the ownership stays, the team fields
                            // are not changed and no selector opens. These writes only change
                            // ReadResponse in memory.
                            OwnedBy = StaticData.Instance.ActiveUser.ReadFieldInformation("FullName");
                            OwnedByID = StaticData.Instance.ActiveUser.RecordId;

                            // With more than one team, the status selector is opened only from the
                            // team-list answer, and the command returns straight after showing the
                            // list.
                            if (teamSource.Count > 1)
                            {
                                MessagingCenter.Subscribe<object>(this, messageId, messageSender =>
                                {
                                    if (messageSender != null)
                                    {
                                        OwnedByTeam = ((LookupTableListItem)messageSender).LookupTableItem;
                                        OwnedByTeamID = ((LookupTableListItem)messageSender).LookupTableItemID;

                                        // Pushing the selector is queued on the main thread from
                                        // inside the message handler.
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await PopupNavigation.Instance.PushAsync(new IncidentStatusSelector(this));

                                        });
                                    }
                                    MessagingCenter.Unsubscribe<object>(this, messageId);
                                });


                                await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Select team to reassign task", new ListViewPage(new LookupTableViewCell(), teamSource, messageId, nameof(LookupTableListItem.LookupTableItem))));
                                return;

                            }
                            else if (teamSource.Count == 1)
                            {
                                // The one team is used; with none, the incident keeps its owning team.
                                OwnedByTeam = StaticData.Instance.ActiveUser.Teams[0].TeamName;
                                OwnedByTeamID = StaticData.Instance.ActiveUser.Teams[0].TeamId;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    // Also passes after ownership was just taken above, because OwnedByID now
                    // equals the active user's RecordId.
                    if (!string.IsNullOrEmpty(OwnedByID) && OwnedByID != StaticData.Instance.ActiveUser.RecordId)
                    {
                        Helpers.Display.DisplayMessage(AppResources.Ownership, AppResources.YouCannotActionThisTask, AppResources.OK);
                        return;
                    }

                    await PopupNavigation.Instance.PushAsync(new IncidentStatusSelector(this));
                });
            }
        }

        public ICommand User
        {
            get
            {
                return new Command(async () =>
                {
                    // Uses the fixed message name "UserSelected" with no sender filter, so any
                    // "UserSelected" message reaches this handler until it unsubscribes.
                    MessagingCenter.Subscribe<UserInfo>(this, "UserSelected", messageSender =>
                    {
                        if (messageSender != null)
                        {
                            // Setting UserInfo refreshes the avatar and owner bindings. The four
                            // fields copy the chosen user's name, id and default team into the
                            // record before it is stored and uploaded.
                            UserInfo = messageSender;

                            OwnedBy = messageSender.FullName;
                            OwnedByID = messageSender.BusObRecId;
                            OwnedByTeam = messageSender.DefaultTeamName;
                            OwnedByTeamID = messageSender.DefaultTeamID;

                            OnPropertyChanged("AvatarImage");

                            if (StoreAndUploadReadResponse.CanExecute(null))
                            {
                                StoreAndUploadReadResponse.Execute(null);
                            }
                        }
                        MessagingCenter.Unsubscribe<UserInfo>(this, "UserSelected");
                    }, null);

                    // The picker is given the current owner's record id and team.
                    await PopupNavigation.Instance.PushAsync(new User(_userInfo?.BusObRecId, OwnedByTeamID, OwnedByTeam));
                });
            }
        }

        /// <summary>
        /// Relationship name that the Journals taskbar action passes to JournalListViewModel
        /// together with the record.
        /// </summary>
        protected internal override string JournalsRelationshipName => "Incident Owns Journals";

        public StackLayout TaskBarItems
        {
            get
            {
                // Each read builds six new items and a new bar. The icons are SVG resources tinted
                // with the ElementBackground colour.
                var Customer = new TaskBarItem()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.Incident.Taskbar.customer.svg", ImageColor = (Color)Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {

                        // The handler copies the chosen customer's record id and type id into the
                        // record and uploads. Like all the taskbar handlers, it unsubscribes after
                        // the first message, even a null one.
                        MessagingCenter.Subscribe<Customer>(this, "CustomerSelected", messageSender =>
                        {
                            if (messageSender != null)
                            {
                                CustomerRecID = messageSender.BusObRecId;
                                CustomerTypeID = messageSender.CustomerTypeID;

                                if (StoreAndUploadReadResponse.CanExecute(null))
                                {
                                    StoreAndUploadReadResponse.Execute(null);
                                }
                            }
                            MessagingCenter.Unsubscribe<Customer>(this, "CustomerSelected");
                        }, null);

                        await PopupNavigation.Instance.PushAsync(new BasePopUpPage(nameof(AppResources.Customer), new iService.Views.Customer.Customer(CustomerRecID, ReadResponse)));
                    }),
                    Label = AppResources.Customer,
                };


                var Classification = new TaskBarItem()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.Incident.Taskbar.classification.svg", ImageColor = (Color)Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {
                        MessagingCenter.Subscribe<ReadResponse>(this, "ClassificationChanged", messageSender =>
                        {
                            // A popup closed without YES stays subscribed: only this record's copy is taken.
                            if (messageSender != null && messageSender.BusObRecId == ReadResponse.BusObRecId)
                            {
                                // These nine fields are copied straight into the record without
                                // notifications. Priority and IncidentType go through their
                                // properties, and of those only Priority raises a change.
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("ServiceID"), "ServiceID");
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Service"), "Service");
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Category"), "Category");
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Subcategory"), "Subcategory");
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("SubcategoryID"), "SubcategoryID");
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Impact"), "Impact");
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Urgency"), "Urgency");
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("CallSource"), "CallSource");
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("SLAID"), "SLAID");
                                Priority = messageSender.ReadFieldInformation("Priority");
                                IncidentType = messageSender.ReadFieldInformation("IncidentType");

                                if (StoreAndUploadReadResponse.CanExecute(null))
                                {
                                    StoreAndUploadReadResponse.Execute(null);
                                }
                            }
                            MessagingCenter.Unsubscribe<ReadResponse>(this,"ClassificationChanged");
                        }, null);

                        await PopupNavigation.Instance.PushAsync(new BasePopUpPage(nameof(AppResources.Classification), new IncidentClassification(ReadResponse)));
                    }),
                    Label = AppResources.Classification,
                };

                var Journals = new TaskBarItem()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.Incident.Taskbar.journal.svg", ImageColor = (Color)Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {
                        // Opens the journal list for this record. No answer is expected, so no
                        // subscription is made.
                        await PopupNavigation.Instance.PushAsync(new JournalsList(new JournalListViewModel(ReadResponse,JournalsRelationshipName)));
                    }),
                    Label = AppResources.Journals,
                };

                var OneSteps = new TaskBarItem()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.Incident.Taskbar.onesteps.svg", ImageColor = (Color)Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = base.OneSteps,
                    Label = AppResources.OneSteps,
                };


                var ConfigItem = new TaskBarItem()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.Incident.Taskbar.config.svg", ImageColor = (Color)Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {

                        // Copies the chosen item's record id, friendly name, type name and type
                        // id, then stores and uploads the record.
                        MessagingCenter.Subscribe<ConfigurationItem>(this, "ConfigurationItemSelected", messageSender =>
                        {
                            if (messageSender != null)
                            {
                                ConfigItemRecID = messageSender.BusObRecId;
                                ConfigItemDisplayName = messageSender.FriendlyName;
                                ConfigItemType = messageSender.ConfigurationItemTypeName;
                                ConfigItemTypeID = messageSender.ConfigurationItemTypeID;

                                if (StoreAndUploadReadResponse.CanExecute(null))
                                {
                                    StoreAndUploadReadResponse.Execute(null);
                                }
                            }
                            MessagingCenter.Unsubscribe<ConfigurationItem>(this, "ConfigurationItemSelected");
                        }, null);

                        // The popup's view model gets the current ConfigItemRecID.
                        await PopupNavigation.Instance.PushAsync(new CMDBPopUp(new CmdbPopUpViewModel(ConfigItemRecID)));
                    }),
                    Label = AppResources.ConfigItem
                };

                var Attachment = new TaskBarItem()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.Incident.Taskbar.attachment.svg", ImageColor = (Color)Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = Attachments,
                    Label = AppResources.Attachments

                };

                // The items sit side by side with no spacing, in the order Customer,
                // Classification, Journals, OneSteps, ConfigItem, Attachment.
                var bar = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = { Customer, Classification, Journals, OneSteps, ConfigItem, Attachment }
                };
                return bar;
            }
        }

    }
}
