/*
 * Wraps one work-order record, a ReadResponse, for data binding: nearly every property reads or
 * writes a named field of that record, and a few raise change notifications. Commands open popups
 * and listen for the popup's answer through MessagingCenter, subscribing before the push and
 * unsubscribing once a reply arrives; picked values are written back into the record. Setting
 * Status is the hub: it closes the top popup, refreshes the status icon and the status-dependent
 * sub-view, then runs StoreAndUploadReadResponse when it can execute, except in the intermediate
 * states PrePend and PreResolve. The owner is cached as a UserInfo loaded from the local SQLite
 * table.
 */
using iService.Connector.Model;
using iService.Controls;
using iService.Enum;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewCells;
using iService.Resources;
using iService.Views.ConfigurationItem;
using iService.Views.Customer;
using iService.Views.Journals;
using iService.Views.Popup;
using iService.Views.User;
using iService.Views.WorkOrder;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;


namespace iService.Models.ViewModels
{
    public class WorkOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// Owner record mirrored from the OwnedBy fields; the constructor leaves it non-null so
        /// AvatarImage and the User command can read it.
        /// </summary>
        private UserInfo _userInfo;
        private ContentView _subPage;
        /// <summary>
        /// Fixed choices offered by OpenResolutionCause; the picked text is stored in the CauseCode
        /// field as is.
        /// </summary>
        private readonly string[] _closeCode =
        {
            "Duplicate",
            "Malfunction",
            "Outage",
            "Request",
            "Self Healing Event",
            "Untrained Operator"
        };

        public WorkOrderViewModel(ReadResponse incident)
        {
            StatusIconVisible = true;
            ReadResponse = incident;
            // An empty OwnedByID skips the query; otherwise the local table is searched by record
            // id. SingleOrDefault returns null when no row matches, handled on the next line, and
            // throws if more than one row has that id.
            _userInfo = !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("OwnedByID")) ? SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().SingleOrDefault(x => x.BusObRecId == ReadResponse?.ReadFieldInformation("OwnedByID")) : new UserInfo();
            if (_userInfo == null) _userInfo = new UserInfo();
        }

        /// <summary>
        /// The same ScreenBackground color is passed for both color arguments.
        /// </summary>
        public override ImageSource IconStatus => BusinessObjects.Major.WorkOrder.StatusImage(Status, (Color) Application.Current.Resources["ScreenBackground"], (Color) Application.Current.Resources["ScreenBackground"]);

        public string Status
        {
            get => ReadResponse?.ReadFieldInformation("Status");
            // The field is written at once, but the refresh and upload run later on the main
            // thread, so code reading Status right after this sees the new value before the UI
            // updates.
            set
            {
                ReadResponse?.SetFieldInformation(value, "Status", false);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Closes only the topmost popup, if one is open, before the bound views
                    // refresh.
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }

                    // The 200 ms wait separates the popup close from the refresh of Status,
                    // IconStatus and SubPage.
                    await Task.Delay(200);
                    OnPropertyChanged(nameof(Status));
                    OnPropertyChanged(nameof(IconStatus));
                    OnPropertyChanged(nameof(SubPage));

                    // PrePend and PreResolve only switch the sub-view to the pend or resolve form;
                    // the record is uploaded once Pend or Resolve sets the final Pending or Work
                    // Complete status.
                    if (value == "PrePend" || value == "PreResolve") return;
                    if (StoreAndUploadReadResponse.CanExecute(null)) StoreAndUploadReadResponse.Execute(null);
                });
            }
        }

        public ContentView SubPage
        {
            get
            {
                // Pending and PrePend share one WorkOrderPend view, and Work Complete and
                // PreResolve share one WorkOrderResolve view, so moving between paired states
                // keeps the same instance and whatever its form holds.
                switch (Status)
                {
                    case "Pending":
                        if (_subPage == null || _subPage.GetType() != typeof(WorkOrderPend))
                            _subPage = new WorkOrderPend(this);
                        break;
                    case "PrePend":
                        if (_subPage == null || _subPage.GetType() != typeof(WorkOrderPend))
                            _subPage = new WorkOrderPend(this);
                        break;
                    case "Work Complete":
                        if (_subPage == null || _subPage.GetType() != typeof(WorkOrderResolve))
                            _subPage = new WorkOrderResolve(this);
                        break;
                    case "PreResolve":
                        if (_subPage == null || _subPage.GetType() != typeof(WorkOrderResolve))
                            _subPage = new WorkOrderResolve(this);
                        break;
                    // Any other status, including null, lands here.
                    default:
                        if (_subPage == null || _subPage.GetType() != typeof(iService.Views.ConfigurationItem.Details))
                            _subPage = new WorkOrderDetails(this);
                        break;
                }

                return _subPage;
            }
            // Replaces the cached view; the getter swaps it out again on its next read unless its
            // type matches the type checked for the current Status.
            set
            {
                _subPage = value;
                OnPropertyChanged(nameof(SubPage));
            }
        }

        /// <summary>
        /// The pend and resolve controls are enabled only in the intermediate states;
        /// ResolveTextEnabled is simply the inverse of ResolveEnabled.
        /// </summary>
        public bool PendEnabled => Status == "PrePend";
        public bool ResolveEnabled => Status == "PreResolve";
        public bool ResolveTextEnabled => Status != "PreResolve";

        public string Priority
        {
            get => ReadResponse?.ReadFieldInformation("Priority");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Priority", false);
                OnPropertyChanged(nameof(Priority));
            }
        }

        /// <summary>
        /// Each run makes a new GUID as the message key, so only the list popup opened here answers
        /// this subscription; the handler unsubscribes after the first message, whether or not an
        /// item was chosen.
        /// </summary>
        public ICommand OpenResolutionCause => new Command(async () =>
        {
            var id = Guid.NewGuid().ToString();
            var items = _closeCode?.Select(item => new LookupTableListItem {LookupTableItem = item});
            MessagingCenter.Subscribe<object>(this, id, messageSender =>
            {
                // A null message leaves CauseCode unchanged; setting CauseCode writes the field
                // and notifies but does not upload.
                if (messageSender != null) CauseCode = ((LookupTableListItem)messageSender).LookupTableItem;
                MessagingCenter.Unsubscribe<object>(this, id);
            });
            await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Workorder cause code", new ListViewPage(new LookupTableViewCell(), items, id, "LookupTableItem")));
        });

        public ICommand OpenPendingReason => new Command(async () =>
        {
            var id = Guid.NewGuid().ToString();
            // Reads the pending reasons from the local table; if GetTable returns null, the list
            // page receives null as its items.
            var table = SqlDbBase.Instance.GetTable<FacilitiesPendingReason>()?.Select(item => new LookupTableListItem { LookupTableItem = item.PendingReason }).ToList();
            MessagingCenter.Subscribe<object>(this, id, messageSender =>
            {
                if (messageSender != null) PendingReason = ((LookupTableListItem)messageSender).LookupTableItem;
                MessagingCenter.Unsubscribe<object>(this, id);
            });
            await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Pending Reason", new ListViewPage(new LookupTableViewCell(), table, id, "LookupTableItem")));
        });

        /// <summary>
        /// Asks for a review-by date through the calendar popup, then moves the record to Pending
        /// once the date and a pending reason are both valid.
        /// </summary>
        public ICommand Pend => new Command(async () =>
        {
            var id = Guid.NewGuid().ToString();
            MessagingCenter.Subscribe<string>(this, id, messageSender =>
            {
                if (!string.IsNullOrEmpty(messageSender))
                {
                    // The date string is stored before validation, so a rejected date still
                    // remains in the ReviewByDeadline field.
                    ReviewByDeadline = messageSender;
                    // An unparseable string becomes DateTime's default value and fails like any
                    // past date; a date equal to today is rejected as well because the check is
                    // <=, so tomorrow is the first accepted day.
                    if ((DateTime.TryParse(ReviewByDeadline, out var deadline) ? deadline : new DateTime()) <= DateTime.Today)
                    {
                        Display.DisplayMessage(AppResources.DateIncorrect, AppResources.DateMustBeNewerThenToday + ".", AppResources.OK);
                        // Returning before the unsubscribe keeps the handler alive, so a later
                        // date sent under the same key is checked again.
                        return;
                    }

                    // Checks the raw field rather than the PendingReason property, which returns
                    // the SelectReason placeholder when the field is empty.
                    if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("PendingReason")))
                    {
                        Display.DisplayMessage(AppResources.PendingReasonMissing, AppResources.SelectPendingReason + ".", AppResources.OK);
                        return;
                    }
                    // Going through the Status setter closes the top popup, refreshes the sub-view
                    // and uploads the record.
                    Status = "Pending";
                }
                // Reached after success or an empty reply; the handler is removed in both cases.
                MessagingCenter.Unsubscribe<string>(this, id);
            });

            await PopupNavigation.Instance.PushAsync(new Calender(AppResources.SelectReviewByDate + "...", id));
        });

        /// <summary>
        /// Validates synchronously: a cause code and a closing description are both required before
        /// the record is marked Work Complete.
        /// </summary>
        public ICommand Resolve => new Command(() =>
        {
            // Reads the raw field, since the CauseCode property returns placeholder text when the
            // field is empty.
            if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("CauseCode")))
            {
                Display.DisplayMessage(AppResources.SelectCause, AppResources.SelectCause + ".", AppResources.OK);
                return;
            }

            if (string.IsNullOrEmpty(ClosedDescription))
            {
                Display.DisplayMessage(AppResources.ClosureDescriptionMissing, AppResources.CompleteCloseDescription + ".", AppResources.OK);
                return;
            }

            // The setter uploads here because Work Complete is not one of the intermediate states.
            Status = "Work Complete";
        });

        public ICommand StatusTapped => new Command(async () =>
        {
            await PopupNavigation.Instance.PushAsync(new WorkOrderStatusSelector(this));
        });

        public ICommand User => new Command(async () =>
        {
            // Uses the fixed key UserSelected rather than a per-call GUID, so any UserInfo message
            // on that key reaches this handler while it is subscribed.
            MessagingCenter.Subscribe<UserInfo>(this, "UserSelected", messageSender =>
            {
                if (messageSender != null)
                {
                    // The UserInfo setter writes OwnedBy, OwnedByID and OwnedByEmail and raises
                    // the owner notifications; the next two lines write the same name and id
                    // again, and the team fields come from the user's default team.
                    UserInfo = messageSender;
                    OwnedBy = messageSender.FullName;
                    OwnedByID = messageSender.BusObRecId;
                    OwnedByTeam = messageSender.DefaultTeamName;
                    OwnedByTeamID = messageSender.DefaultTeamID;
                    if (StoreAndUploadReadResponse.CanExecute(null)) StoreAndUploadReadResponse.Execute(null);
                }

                MessagingCenter.Unsubscribe<UserInfo>(this, "UserSelected");
            });

            await PopupNavigation.Instance.PushAsync(new iService.Views.User.User(_userInfo?.BusObRecId, OwnedByTeamID, OwnedByTeam));
        });

        public UserInfo UserInfo
        {
            get => _userInfo;
            // The value must not be null, since its FullName, BusObRecId and Email are read right
            // away. Team fields are not written here; OwnedByTeam is only re-notified.
            set
            {
                _userInfo = value;
                ReadResponse?.SetFieldInformation(_userInfo.FullName, "OwnedBy", false);
                ReadResponse?.SetFieldInformation(_userInfo.BusObRecId, "OwnedByID", false);
                ReadResponse?.SetFieldInformation(_userInfo.Email, "OwnedByEmail", false);
                OnPropertyChanged(nameof(OwnedBy));
                OnPropertyChanged(nameof(OwnedByTeam));
                OnPropertyChanged(nameof(AvatarImage));
            }
        }

        /// <summary>
        /// Relationship name handed to the journal list opened from the task bar.
        /// </summary>
        internal protected override string JournalsRelationshipName => "Work Order Owns Journals";
        /// <summary>
        /// Plain wrappers like this one raise no change notification; bound views pick up new
        /// values only when some other notification covers the property.
        /// </summary>
        public string OwnedBy
        {
            get => ReadResponse?.ReadFieldInformation("OwnedBy");
            set => ReadResponse?.SetFieldInformation(value, "OwnedBy", false);
        }

        public string OwnedByID
        {
            get => ReadResponse?.ReadFieldInformation("OwnedByID");
            set => ReadResponse?.SetFieldInformation(value, "OwnedByID", false);
        }

        public string OwnedByTeam
        {
            get => ReadResponse?.ReadFieldInformation("OwnedByTeam");
            set
            {
                ReadResponse?.SetFieldInformation(value, "OwnedByTeam", false);
                OnPropertyChanged(nameof(OwnedByTeam));
            }
        }

        public string OwnedByTeamID
        {
            get => ReadResponse?.ReadFieldInformation("OwnedByTeamID");
            set => ReadResponse?.SetFieldInformation(value, "OwnedByTeamID", false);
        }

        public ImageSource AvatarImage => _userInfo?.AvatarImage;

        public string BusObPublicId => ReadResponse?.BusObPublicId;
        public string CauseCode
        {
            // Shows the SelectReason placeholder while the field is empty, so this getter cannot
            // be used to test whether a cause was chosen.
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("CauseCode")) ? ReadResponse?.ReadFieldInformation("CauseCode") : AppResources.SelectReason;
            set
            {
                ReadResponse?.SetFieldInformation(value, "CauseCode", false);
                OnPropertyChanged(nameof(CauseCode));
            }
        }

        public string ClosedDescription
        {
            get => ReadResponse?.ReadFieldInformation("ClosedDescription");
            set
            {
                ReadResponse?.SetFieldInformation(value, "ClosedDescription", false);
                OnPropertyChanged(nameof(ClosedDescription));
            }
        }

        public string ConfigItemDisplayName
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemDisplayName");
            set => ReadResponse?.SetFieldInformation(value, "ConfigItemDisplayName", false);
        }

        public string ConfigItemRecID
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemRecID");
            set => ReadResponse?.SetFieldInformation(value, "ConfigItemRecID", false);
        }

        public string ConfigItemType
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemType");
            set => ReadResponse?.SetFieldInformation(value, "ConfigItemType", false);
        }

        public string ConfigItemTypeID
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemTypeID");
            set => ReadResponse?.SetFieldInformation(value, "ConfigItemTypeID", false);
        }

        /// <summary>
        /// Elapsed time since creation split into whole days, hours and minutes; for example, a
        /// record created 2 days, 3 hours and 15 minutes ago gives "2 days, 3 hours, 15 minutes".
        /// An unparsed creation date counts from DateTime's default value and gives a very large
        /// day count.
        /// </summary>
        public string TotalTime => string.Format("{0:%d} days, {0:%h} hours, {0:%m} minutes", DateTime.Now - CreatedDateTime);

        /// <summary>
        /// Builds a new layout and new commands on every read, so each refresh of this binding
        /// creates fresh task-bar items; the six items appear left to right in the order listed in
        /// Children.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                var customerTaskBarItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.WorkOrder.Taskbar.customer.svg", ImageColor = (Color) Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {
                        // Fixed key CustomerSelected; the chosen customer's record id and type id
                        // are written and the record is uploaded.
                        MessagingCenter.Subscribe<BusinessObjects.Major.Customer>(this, "CustomerSelected", messageSender =>
                        {
                            if (messageSender != null)
                            {
                                CustomerID = messageSender.BusObRecId;
                                CustomerTypeId = messageSender.CustomerTypeID;
                                if (StoreAndUploadReadResponse.CanExecute(null)) StoreAndUploadReadResponse.Execute(null);
                            }

                            MessagingCenter.Unsubscribe<BusinessObjects.Major.Customer>(this, "CustomerSelected");
                        });
                        await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Customer", new iService.Views.Customer.Customer(CustomerID, ReadResponse)));
                    }),
                    Label = AppResources.Customer
                };

                var classificationTaskBarItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.WorkOrder.Taskbar.classification.svg", ImageColor = (Color) Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {
                        MessagingCenter.Subscribe<ReadResponse>(this, "ClassificationChanged", messageSender =>
                        {
                            // A popup closed without YES stays subscribed: only this record's copy is taken.
                            if (messageSender != null && messageSender.BusObRecId == ReadResponse.BusObRecId)
                            {
                                // Copies the classification fields one by one from the popup's
                                // copy; Priority and WorkOrderType go through their properties,
                                // and only Priority raises a change notification.
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("ServiceID"), "ServiceID", false);
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Service"), "Service", false);
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Category"), "Category", false);
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("SubCategory"), "SubCategory", false);
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("SubcategoryID"), "SubcategoryID", false);
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Impact"), "Impact", false);
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Urgency"), "Urgency", false);
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("CallSource"), "CallSource", false);
                                ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("CostCenter"), "CostCenter", false);
                                Priority = messageSender.ReadFieldInformation("Priority");
                                WorkOrderType = messageSender.ReadFieldInformation("WorkOrderType");
                                if (StoreAndUploadReadResponse.CanExecute(null)) StoreAndUploadReadResponse.Execute(null);
                            }

                            // Any message on this key, matching this record or not, removes the
                            // subscription.
                            MessagingCenter.Unsubscribe<ReadResponse>(this, "ClassificationChanged");
                        });

                        await PopupNavigation.Instance.PushAsync(new WorkOrderClassification(ReadResponse));
                    }),
                    Label = AppResources.Classification
                };

                var journalTaskBarItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.WorkOrder.Taskbar.journal.svg", ImageColor = (Color) Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(new JournalsList(new JournalListViewModel(ReadResponse, JournalsRelationshipName)));
                    }),
                    Label = AppResources.Journals
                };

                var onestepsTaskBarItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.Incident.Taskbar.onesteps.svg", ImageColor = (Color) Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = OneSteps,
                    Label = AppResources.OneSteps
                };

                var cmdbTaskBarItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.WorkOrder.Taskbar.config.svg", ImageColor = (Color) Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {
                        // Writes the selected configuration item's id, friendly name, type and
                        // type id, then uploads the record.
                        MessagingCenter.Subscribe<ConfigurationItem>(this, "ConfigurationItemSelected", messageSender =>
                        {
                            if (messageSender != null)
                            {
                                ConfigItemRecID = messageSender.BusObRecId;
                                ConfigItemDisplayName = messageSender.FriendlyName;
                                ConfigItemType = messageSender.ConfigurationItemTypeName;
                                ConfigItemTypeID = messageSender.ConfigurationItemTypeID;
                                if (StoreAndUploadReadResponse.CanExecute(null)) StoreAndUploadReadResponse.Execute(null);
                            }

                            MessagingCenter.Unsubscribe<ConfigurationItem>(this, "ConfigurationItemSelected");
                        });

                        await PopupNavigation.Instance.PushAsync(new CMDBPopUp(new CmdbPopUpViewModel(ConfigItemRecID)));
                    }),
                    Label = AppResources.ConfigItem
                };

                var attachmentTaskBarItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension { Source = "Resources.Images.WorkOrder.Taskbar.attachment.svg", ImageColor = (Color) Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                    TapCommand = Attachments,
                    Label = AppResources.Attachments
                };

                var dev = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                    {
                        customerTaskBarItem,
                        classificationTaskBarItem,
                        journalTaskBarItem,
                        onestepsTaskBarItem,
                        cmdbTaskBarItem,
                        attachmentTaskBarItem
                    }
                };
                return dev;
            }
        }

        /// <summary>
        /// Parses with the active service's CsmCulture and RoundtripKind, which keeps a UTC or
        /// offset marker found in the string; on failure it yields DateTime's default value, which
        /// TotalTime then measures from.
        /// </summary>
        public DateTime CreatedDateTime => DateTime.TryParse(ReadResponse?.ReadFieldInformation("CreatedDateTime"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var createdDateTime) ? createdDateTime : new DateTime();

        public string CustomerID
        {
            get => ReadResponse?.ReadFieldInformation("CustomerID");
            set => ReadResponse?.SetFieldInformation(value, "CustomerID", false);
        }

        public string CustomerTypeId
        {
            get => ReadResponse?.ReadFieldInformation("CustomerTypeId");
            set => ReadResponse?.SetFieldInformation(value, "CustomerTypeId", false);
        }

        public string Description
        {
            get => ReadResponse?.ReadFieldInformation("Description");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Description", false);
                OnPropertyChanged(nameof(Description));
            }
        }
        public string PendingReason
        {
            // Like CauseCode, shows the SelectReason placeholder while empty, which is why Pend
            // checks the raw field instead.
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("PendingReason")) ? ReadResponse?.ReadFieldInformation("PendingReason") : AppResources.SelectReason;
            set
            {
                ReadResponse?.SetFieldInformation(value, "PendingReason", false);
                OnPropertyChanged(nameof(PendingReason));
            }
        }

        /// <summary>
        /// Holds the calendar's string as sent; Pend parses it with the current culture, not with
        /// CsmCulture.
        /// </summary>
        public string ReviewByDeadline
        {
            get => ReadResponse?.ReadFieldInformation("ReviewByDeadline");
            set => ReadResponse?.SetFieldInformation(value, "ReviewByDeadline", false);
            
        }

        public string WorkOrderType
        {
            get => ReadResponse?.ReadFieldInformation("WorkOrderType");
            set => ReadResponse?.SetFieldInformation(value, "WorkOrderType", false);

        }

        public string Title
        {
            get => ReadResponse?.ReadFieldInformation("Title");
            set => ReadResponse?.SetFieldInformation(value, "Title", false);
        }
    }
}
