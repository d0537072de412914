/*
 * Builds a new incident as a ReadResponse seeded from the stored "Incident" template with a fresh
 * GUID record id. Nearly every property reads or writes one named field of that ReadResponse, so
 * it is the single shared state. Each picker command subscribes to its selection message, opens a
 * popup, and copies the chosen user, customer, configuration item or classification into fields;
 * the handler removes itself after one message. Attachments collect in a list kept across openings
 * of the attachments view. Save runs CheckValues, stamps CreatedDateTime, uploads the object with
 * the attachment list, and switches the main screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Controls;
using iService.Enum;
using iService.Helpers;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.BusinessObjects.Major;
using iService.Resources;
using iService.Views.Attachment;
using iService.Views.ConfigurationItem;
using iService.Views.Customer;
using iService.Views.Incidents;
using iService.Views.Incidents.NewIncident;
using iService.Views.Popup;
using iService.Views.User;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace iService.Models.ViewModels
{
    public class NewIncidentViewModel : ViewModelBase
    {
        private UserInfo _userInfo;
        private List<AttachmentsModel> _attachmentsModels;
        private bool _saveVisible;

        /// <summary>
        /// SingleOrDefault throws if more than one template row is named "Incident". With no row,
        /// ReadResponse is not assigned here. If it stays null, field getters return null and
        /// setters do nothing, including the defaults set below.
        /// </summary>
        public NewIncidentViewModel()
        {
            var s = Helpers.Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<TemplateResponse>().SingleOrDefault(x => x.BusObName == "Incident");
            if (s != null)
                ReadResponse = new ReadResponse
                               {
                                   BusObId = s.BusObId,
                                   BusObRecId = Guid.NewGuid().ToString(),
                                   Fields = s.Fields
                               };

            // The owner defaults to the local UserInfo row whose BusObRecId equals the active
            // user's RecordId; with no such row every owner field is set to null.
            _userInfo = Helpers.Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().SingleOrDefault(x => x.BusObRecId == StaticData.Instance.ActiveUser.RecordId);
            OwnedBy = _userInfo?.FullName;
            OwnedByID = _userInfo?.BusObRecId;
            OwnedByTeamID = _userInfo?.DefaultTeamID;
            OwnedByTeam = _userInfo?.DefaultTeamName;
            Status = "New";
            SaveVisible = true;
        }

        /// <summary>
        /// The handler is registered before the popup opens so a selection made there is received.
        /// It removes itself after the first message, null or not. OwnedByID and OwnedByTeamID
        /// raise no change notification, and AvatarImage is raised by hand because it derives from
        /// _userInfo.
        /// </summary>
        public ICommand User =>
            new Command(async () =>
            {
                MessagingCenter.Subscribe<UserInfo>(this, "UserSelected", messageSender =>
                {
                    if (messageSender != null)
                    {
                        _userInfo = messageSender;
                        OwnedBy = messageSender.FullName;
                        OwnedByID = messageSender.BusObRecId;
                        OwnedByTeam = messageSender.DefaultTeamName;
                        OwnedByTeamID = messageSender.DefaultTeamID;

                        OnPropertyChanged("AvatarImage");
                    }
                    MessagingCenter.Unsubscribe<UserInfo>(this, "UserSelected");
                });

                await PopupNavigation.Instance.PushAsync(new User(_userInfo?.BusObRecId, OwnedByTeamID, OwnedByTeam));
            });

        /// <summary>
        /// Only the customer's record id and type id are stored; CustomerRecID is also passed to
        /// the popup so it can open with the current choice.
        /// </summary>
        public ICommand Customer =>
            new Command(async () =>
            {
                MessagingCenter.Subscribe<Models.BusinessObjects.Major.Customer>(this, "CustomerSelected", messageSender =>
                {
                    if (messageSender != null)
                    {
                        CustomerRecID = messageSender.BusObRecId;
                        CustomerTypeID = messageSender.CustomerTypeID;
                    }

                    MessagingCenter.Unsubscribe<Models.BusinessObjects.Major.Customer>(this, "CustomerSelected");
                });
                await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Customer", new global::iService.Views.Customer.Customer(CustomerRecID, ReadResponse)));
            });

        /// <summary>
        /// All four configuration item fields are set through setters that raise no change
        /// notification.
        /// </summary>
        public ICommand ConfigItem =>
            new Command(async () =>
            {
                MessagingCenter.Subscribe<Models.BusinessObjects.Major.ConfigurationItem>(this, "ConfigurationItemSelected", messageSender =>
                {
                    if (messageSender != null)
                    {
                        ConfigItemRecID = messageSender.BusObRecId;
                        ConfigItemDisplayName = messageSender.FriendlyName;
                        ConfigItemType = messageSender.ConfigurationItemTypeName;
                        ConfigItemTypeID = messageSender.ConfigurationItemTypeID;
                    }

                    MessagingCenter.Unsubscribe<Models.BusinessObjects.Major.ConfigurationItem>(this, "ConfigurationItemSelected");
                });
                await PopupNavigation.Instance.PushAsync(new CMDBPopUp(new CmdbPopUpViewModel(ConfigItemRecID)));
            });

        /// <summary>
        /// Nine fields are written straight into ReadResponse without raising change notifications.
        /// Priority and IncidentType go through their setters, so only those two refresh bound
        /// controls.
        /// </summary>
        public ICommand Classification =>
            new Command(async () =>
            {
                MessagingCenter.Subscribe<ReadResponse>(this, "ClassificationChanged", messageSender =>
                {
                    if (messageSender != null)
                    {
                        ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("ServiceID"), "ServiceID", false);
                        ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Service"), "Service", false);
                        ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Category"), "Category", false);
                        ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Subcategory"), "Subcategory", false);
                        ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("SubcategoryID"), "SubcategoryID", false);
                        ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Impact"), "Impact", false);
                        ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("Urgency"), "Urgency", false);
                        ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("CallSource"), "CallSource", false);
                        ReadResponse.SetFieldInformation(messageSender.ReadFieldInformation("SLAID"), "SLAID", false);
                        Priority = messageSender.ReadFieldInformation("Priority");
                        IncidentType = messageSender.ReadFieldInformation("IncidentType");
                    }

                    MessagingCenter.Unsubscribe<ReadResponse>(this, "ClassificationChanged");
                });
                await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Classification", new IncidentClassification(ReadResponse)));
            });

        public string BusObPublicId => AppResources.NewIncident;

        /// <summary>
        /// A new NewIncidentDetails view is built on every read.
        /// </summary>
        public ContentView SubPage => new NewIncidentDetails(this);

        /// <summary>
        /// Each field property follows the same pattern: the getter returns null when ReadResponse
        /// is null, and the setter writes the named field and, for some properties, raises the
        /// change.
        /// </summary>
        public string Priority
        {
            get => ReadResponse?.ReadFieldInformation("Priority");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Priority", false);
                OnPropertyChanged("Priority");
            }
        }

        public string Status
        {
            get => ReadResponse?.ReadFieldInformation("Status");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Status", false);
                OnPropertyChanged("Status");
            }
        }

        public string ShortDescription
        {
            get => ReadResponse?.ReadFieldInformation("ShortDescription");
            set
            {
                ReadResponse?.SetFieldInformation(value, "ShortDescription", false);
                OnPropertyChanged("ShortDescription");
            }
        }

        /// <summary>
        /// Maps to the CallSource field and raises no change notification.
        /// </summary>
        public string Source
        {
            get => ReadResponse?.ReadFieldInformation("CallSource");
            set
            {
                ReadResponse?.SetFieldInformation(value, "CallSource", false);
            }
        }

        public string IncidentType
        {
            get => ReadResponse?.ReadFieldInformation("IncidentType");
            set
            {
                ReadResponse?.SetFieldInformation(value, "IncidentType", false);
                OnPropertyChanged("IncidentType");
            }
        }

        /// <summary>
        /// Property names differ from field names: OwnedBy, OwnedByID, OwnedByTeam and
        /// OwnedByTeamID map to AssignedTo, AssignedToID, AssignedTeam and AssignedTeamID.
        /// </summary>
        public string OwnedBy
        {
            get => ReadResponse?.ReadFieldInformation("AssignedTo");
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTo", false);
                OnPropertyChanged("OwnedBy");
            }
        }

        public string OwnedByID
        {
            get => ReadResponse?.ReadFieldInformation("AssignedToID");
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedToID", false);
            }
        }

        public string OwnedByTeam
        {
            get => ReadResponse?.ReadFieldInformation("AssignedTeam");
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTeam", false);
                OnPropertyChanged("OwnedByTeam");
            }
        }

        public string OwnedByTeamID
        {
            get => ReadResponse?.ReadFieldInformation("AssignedTeamID");
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTeamID", false);
            }
        }

        public string CustomerRecID
        {
            get => ReadResponse?.ReadFieldInformation("CustomerRecID");
            set
            {
                ReadResponse?.SetFieldInformation(value, "CustomerRecID", false);
            }
        }

        public string CustomerTypeID
        {
            get => ReadResponse?.ReadFieldInformation("CustomerTypeID");
            set
            {
                ReadResponse?.SetFieldInformation(value, "CustomerTypeID", false);
            }
        }

        public string Description
        {
            get => ReadResponse?.ReadFieldInformation("Description");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Description", false);
                OnPropertyChanged("Description");
            }
        }

        public bool SaveVisible
        {
            get => _saveVisible;
            set
            {
                _saveVisible = value;
                OnPropertyChanged("SaveVisible");
            }
        }

        /// <summary>
        /// The field is stored as text in the service culture. A missing, empty or unparseable
        /// value reads as default(DateTime). The setter formats with that same culture's default
        /// format so the getter can parse it back. That format has no sub-second part, so fractions
        /// of a second are lost on the round trip.
        /// </summary>
        public DateTime CreatedDateTime
        {
            get
            {
                if (string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("CreatedDateTime")))
                    return default;

                return DateTime.TryParse(ReadResponse?.ReadFieldInformation("CreatedDateTime"),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind, out var created)
                    ? created
                    : default;
            }
            set
            {
                ReadResponse?.SetFieldInformation(value.ToString(CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture)), "CreatedDateTime", false);
                OnPropertyChanged("CreatedDateTime");
            }
        }

        public ICommand Attachments =>
            new Command(async () =>
            {
                // The list is created once and handed to each Attachments view, so items from
                // every opening accumulate in it until Save uploads them.
                if (_attachmentsModels == null)
                    _attachmentsModels = new List<AttachmentsModel>();

                // Each attachment added while the view is open is taken; the next opening
                // replaces this subscription.
                MessagingCenter.Unsubscribe<AttachmentsModel>(this, "AttachmentAdded");
                MessagingCenter.Subscribe<AttachmentsModel>(this, "AttachmentAdded", messageSender =>
                {
                    if (messageSender != null)
                    {
                        _attachmentsModels.Add(messageSender);
                        Display.DisplayMessage(AppResources.AttachementAdded, AppResources.AttachementAddedToTheList,
                            AppResources.OK);
                    }
                });
                await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Attachments", new Attachments(ReadResponse, _attachmentsModels)));
            });

        public string ConfigItemDisplayName
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemDisplayName");
            set
            {
                ReadResponse?.SetFieldInformation(value, "ConfigItemDisplayName", false);
            }
        }

        public string ConfigItemRecID
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemRecID");
            set
            {
                ReadResponse?.SetFieldInformation(value, "ConfigItemRecID", false);
            }
        }

        public string ConfigItemType
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemType");
            set
            {
                ReadResponse?.SetFieldInformation(value, "ConfigItemType", false);
            }
        }

        public string ConfigItemTypeID
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemTypeID");
            set
            {
                ReadResponse?.SetFieldInformation(value, "ConfigItemTypeID", false);
            }
        }

        /// <summary>
        /// Null when no user has been found or selected.
        /// </summary>
        public ImageSource AvatarImage => _userInfo?.AvatarImage;

        /// <summary>
        /// CheckValues shows its own message when it fails. CreatedDateTime is set before the
        /// upload model is built so the stamp is part of the upload. _attachmentsModels is null
        /// when the attachments view was never opened.
        /// </summary>
        public ICommand Save =>
            new Command(async () =>
            {
                if (!CheckValues())
                    return;

                CreatedDateTime = DateTime.Now;
                var busObject = LanneviaUpload.CreateBusinessObjectUploadModel(ReadResponse, UploadType.New);
                await new LanneviaUpload().UploadBusinessObject(busObject, null, _attachmentsModels, null);
                StaticData.Instance.SetMainScreen("Incident", false, true);
            });

        /// <summary>
        /// Every check runs before returning, so one message lists all missing fields together.
        /// </summary>
        private bool CheckValues()
        {
            var errors = new List<string>();
            // The team is checked by its id; an empty OwnedBy alone does not block saving.
            if (string.IsNullOrEmpty(OwnedByTeamID))
                errors.Add("Owned by Team");

            if (string.IsNullOrEmpty(CustomerRecID))
                errors.Add("Requestor");

            if (string.IsNullOrEmpty(Source))
                errors.Add("Call Source");

            if (string.IsNullOrEmpty(ShortDescription))
                errors.Add("Short Description");

            if (string.IsNullOrEmpty(Description))
                errors.Add("Description");

            if (string.IsNullOrEmpty(Priority))
                errors.Add("Priority");

            // Read directly from ReadResponse; a null ReadResponse reads as a missing value.
            if (string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Service")))
                errors.Add("Service");

            // Subcategory is required only when Category is set, Subcategory is empty, and the
            // local IncidentSubCategory table has at least one row for that category. A category
            // with no rows there needs no subcategory.
            if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Category")))
            {
                var category = ReadResponse.ReadFieldInformation("Category");
                if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Subcategory")))
                {
                    if (Helpers.Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<IncidentSubCategory>()
                        .Where(x => x.Category == category).Any())
                        errors.Add("Sub Category");
                }
            }

            if (!errors.Any()) return true;

            // Each label is prefixed with a newline: errors Priority and Service give
            // "\nPriority\nService", so each label starts on its own line after the
            // TheFollowingField text.
            var s = errors.Aggregate(string.Empty, (current, item) => current + "\n" + item);
            Display.DisplayMessage(AppResources.MissingFields, AppResources.TheFollowingField + " " + s, AppResources.OK);

            return false;
        }

        /// <summary>
        /// Rebuilt on every read with four items: customer, classification, configuration item and
        /// attachments, in that order. Each icon is tinted with the ElementBackground application
        /// resource, and each TapCommand is the Command instance read when the bar is built.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                var custBar = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension
                        {Source = "Resources.Images.WorkOrder.Taskbar.customer.svg", ImageColor = (Color) Application.Current.Resources["ElementBackground"]}.ProvideValue(),
                    TapCommand = Customer,
                    Label = AppResources.Customer
                };

                var classBar = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source =
                        new SvgImageResourceExtension
                            {
                                Source = "Resources.Images.WorkOrder.Taskbar.classification.svg",
                                ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                            }
                            .ProvideValue(),
                    TapCommand = Classification,
                    Label = AppResources.Classification
                };

                var cmdBar = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source =
                        new SvgImageResourceExtension
                            {Source = "Resources.Images.WorkOrder.Taskbar.config.svg", ImageColor = (Color) Application.Current.Resources["ElementBackground"]}.ProvideValue(),
                    TapCommand = ConfigItem,
                    Label = AppResources.ConfigItem
                };

                var attBar = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source =
                        new SvgImageResourceExtension
                            {
                                Source = "Resources.Images.WorkOrder.Taskbar.attachment.svg",
                                ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                            }
                            .ProvideValue(),
                    TapCommand = Attachments,
                    Label = AppResources.Attachments
                };

                var stackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = {custBar, classBar, cmdBar, attBar}
                };
                return stackLayout;
            }
        }
    }
}
