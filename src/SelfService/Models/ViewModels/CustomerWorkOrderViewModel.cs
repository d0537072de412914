/* File Header

    File Name           : CustomerWorkOrderViewModel.cs
    Application Name   : iService
    File Type           : C# file
    Created Date        : 23 May 2021

*/

using System;
using System.Globalization;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using iService.SelfService.Views.WorkOrder;
using iService.Views.ConfigurationItem;
using iService.Views.Journals;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Task = System.Threading.Tasks.Task;

namespace iService.SelfService.Models.ViewModels
{
    /// <summary>
    /// Customer Work Order View Model
    /// </summary>
    public class CustomerWorkOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// User details supplied by the caller; they may be null, in which case AvatarImage shows
        /// the placeholder.
        /// </summary>
        private readonly UserInfo _userInfo;

        /// <summary>
        /// The relationship that links the customer's journal requests to the work order.
        /// </summary>
        protected internal override string JournalsRelationshipName => "Work Order Owns Journals";

        /// <summary>
        /// Get Customer Work Order View Model
        /// </summary>
        /// <param name="readResponse"></param>
        /// <param name="userInfo"></param>
        public CustomerWorkOrderViewModel(ReadResponse readResponse, UserInfo userInfo)
        {
            _userInfo = userInfo;
            // ReadResponse is the record that every field property below reads and writes. The
            // properties null-propagate, so with no record the getters return null and the setters
            // do nothing.
            ReadResponse = readResponse;
        }

        /// <summary>
        /// Avatar
        /// </summary>
        public ImageSource AvatarImage
        {
            get
            {
                // The user's own avatar is used whenever user details were given, even if that
                // avatar is itself empty.
                if (_userInfo != null)
                {
                    return _userInfo.AvatarImage;
                }
                // Without user details the bundled placeholder image is returned, built anew on
                // each read.
                var icon = new ImageResourceExtension() { Source = "Resources.Images.General.no_image.jpg" };
                return icon.ProvideValue();
            }
        }

        /// <summary>
        /// Business Object Public ID
        /// </summary>
        public string BusObPublicId => ReadResponse?.BusObPublicId;

        /// <summary>
        /// Configuration Item Rec ID
        /// </summary>
        public string ConfigItemRecID
        {
            // This setter, like those of ConfigItemType, OwnedByTeamID, WorkOrderType and
            // OwnedByID, writes the field without raising PropertyChanged. Bindings on these
            // properties keep their old value until they are read again.
            get => ReadResponse?.ReadFieldInformation("ConfigItemRecID");
            set => ReadResponse?.SetFieldInformation(value, "ConfigItemRecID");
        }

        /// <summary>
        /// Configuration Item Type
        /// </summary>
        public string ConfigItemType
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemType");
            set => ReadResponse?.SetFieldInformation(value, "ConfigItemType");
        }

        /// <summary>
        /// Work Order Description
        /// </summary>
        public string Description
        {
            get => ReadResponse?.ReadFieldInformation("Description");
            set
            {
                // Description, Title, OwnedBy and OwnedByTeam raise PropertyChanged after writing,
                // so bound controls refresh at once.
                ReadResponse?.SetFieldInformation(value, "Description");
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Work Order Title
        /// </summary>
        public string Title
        {
            get => ReadResponse?.ReadFieldInformation("Title");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Title");
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Sub Page
        /// </summary>
        public ContentView SubPage => new CustomerWorkOrderDetails(this);

        /// <summary>
        /// Pending Details are visible
        /// </summary>
        public bool PendingDetailsVisible => Status == "Pending";

        /// <summary>
        /// Closing Details Is Visible
        /// </summary>
        public bool ClosingDetailsIsVisible => Status == "Work Complete" || Status == "Closed";

        /// <summary>
        /// Pending reason, shown by the pending popup
        /// </summary>
        public string PendingReason => ReadResponse?.ReadFieldInformation("PendingReason");

        /// <summary>
        /// Cause code, shown by the closed popup
        /// </summary>
        public string Cause => ReadResponse?.ReadFieldInformation("CauseCode");

        /// <summary>
        /// Closing description, shown by the closed popup
        /// </summary>
        public string CloseDescription => ReadResponse?.ReadFieldInformation("ClosedDescription");

        /// <summary>
        /// Status
        /// </summary>
        public string Status => ReadResponse?.ReadFieldInformation("Status");

        /// <summary>
        /// Owned By Team ID
        /// </summary>
        public string OwnedByTeamID
        {
            get => ReadResponse?.ReadFieldInformation("OwnedByTeamID");

            set => ReadResponse?.SetFieldInformation(value, "OwnedByTeamID");
        }

        /// <summary>
        /// Work Order Type
        /// </summary>
        public string WorkOrderType
        {
            get => ReadResponse?.ReadFieldInformation("WorkOrderType");
            set => ReadResponse?.SetFieldInformation(value, "WorkOrderType");
        }

        /// <summary>
        /// Owned By
        /// </summary>
        public string OwnedBy
        {
            // An empty or missing owner shows N/A; the field is read twice, once to test it and
            // once to return it.
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("OwnedBy"))
                ? ReadResponse?.ReadFieldInformation("OwnedBy")
                : "N/A";

            set
            {
                ReadResponse?.SetFieldInformation(value, "OwnedBy");
                OnPropertyChanged("OwnedBy");
            }
        }

        /// <summary>
        /// Owned By ID
        /// </summary>
        public string OwnedByID
        {
            get => ReadResponse?.ReadFieldInformation("OwnedByID");
            set => ReadResponse?.SetFieldInformation(value, "OwnedByID");
        }

        /// <summary>
        /// Owned By Team
        /// </summary>
        public string OwnedByTeam
        {
            get => ReadResponse?.ReadFieldInformation("OwnedByTeam");
            set
            {
                ReadResponse?.SetFieldInformation(value, "OwnedByTeam");
                OnPropertyChanged("OwnedByTeam");
            }
        }

        /// <summary>
        /// CreatedDateTime
        /// </summary>
        public DateTime CreatedDateTime
        {
            get
            {
                // An empty or missing value returns default, which is DateTime.MinValue.
                if (string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("CreatedDateTime")))
                {
                    return default;
                }

                // The value is parsed with the culture named by CsmCulture and with RoundtripKind,
                // so a time zone marker in the text decides the result's Kind; a failed parse also
                // gives DateTime.MinValue. TotalTime subtracts this from DateTime.Now and prints
                // whole days plus the leftover hours and minutes; for example, a span of 50 hours
                // 10 minutes reads 2 days, 2 hours, 10 minutes.
                return DateTime.TryParse(ReadResponse?.ReadFieldInformation("CreatedDateTime"),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var result)
                    ? result
                    : default;
            }
        }

        /// <summary>
        /// Priority
        /// </summary>
        public string Priority => ReadResponse?.ReadFieldInformation("Priority");

        /// <summary>
        /// Total Time
        /// </summary>
        public string TotalTime => string.Format("{0:%d} days, {0:%h} hours, {0:%m} minutes", DateTime.Now - CreatedDateTime);

        /// <summary>
        /// TaskBar Items
        /// </summary>
        public StackLayout TaskBarItems
        {
            // Each read builds a new bar with six items. The Pending and Closing items take their
            // visibility from Status at build time, so a status change shows only after the bar is
            // read again.
            get
            {
                var layout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                    {

                        // Classification
                        new TaskBarItem
                        {
                            // Classification subscribes to ClassificationChanged before opening
                            // its popup and drops the subscription on the first message; the
                            // message payload is not used here.
                            HorizontalOptions = LayoutOptions.Start,
                            TapCommand = new Command(async () =>
                            {
                                MessagingCenter.Subscribe<ReadResponse>(this, "ClassificationChanged",
                                    _ =>
                                    {
                                        MessagingCenter.Unsubscribe<ReadResponse>(
                                            this, "ClassificationChanged");
                                    });

                                // The classification popup is given the record itself, and the
                                // true argument animates the push.
                                await PopupNavigation.Instance.PushAsync(
                                    new CustomerWorkOrderClassification(ReadResponse), true);
                            }),
                            Label = AppResources.Classification,
                            Source = new SvgImageResourceExtension
                            {
                                Source = "Resources.Images.Incident.Taskbar.classification.svg",
                                ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                            }.ProvideValue()
                        },

                        // Journals
                        new TaskBarItem
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            TapCommand = new Command(async () =>
                            {
                                // Journals opens a list popup for this record, using
                                // JournalsRelationshipName to find its journals.
                                await PopupNavigation.Instance.PushAsync(new JournalsList(new
                                        CustomerJournalListViewModel(ReadResponse, JournalsRelationshipName)),
                                    true);
                            }),
                            Label = AppResources.Journals,
                            Source = new SvgImageResourceExtension
                            {
                                Source = "Resources.Images.Incident.Taskbar.journal.svg",
                                ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                            }.ProvideValue()
                        },

                        // Configuration Item
                        new TaskBarItem
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            TapCommand = new Command(async () =>
                            {
                                // The subscription is made before the picker opens, so a selection
                                // made in the popup reaches this handler.
                                MessagingCenter.Subscribe<ConfigurationItem>(this,
                                    "ConfigurationItemSelected",
                                    messageSender =>
                                    {
                                        if (messageSender != null)
                                        {
                                            // A non-null selection copies the record id, display
                                            // name, type name and type id onto the record's
                                            // fields.
                                            ConfigItemRecID = messageSender.BusObRecId;
                                            ReadResponse.SetFieldInformation(messageSender.FriendlyName, "ConfigItemDisplayName");
                                            ConfigItemType = messageSender.ConfigurationItemTypeName;
                                            // All four values are written before the save below,
                                            // so the Fields sent to the server carry the new
                                            // configuration item.
                                            ReadResponse.SetFieldInformation(messageSender.ConfigurationItemTypeID, "ConfigItemTypeID");

                                            // Customers keep no local database, so the new config
                                            // item is saved on the server straight away.
                                            Task.Run(() => LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest
                                            {
                                                BusObId = ReadResponse.BusObId,
                                                BusObRecId = ReadResponse.BusObRecId,
                                                Fields = ReadResponse.Fields,
                                                Persist = true
                                            }, true));
                                        }
                                        // The handler unsubscribes after its first message,
                                        // whether or not a selection came back, so each tap
                                        // handles at most one selection.
                                        MessagingCenter.Unsubscribe<ConfigurationItem>(
                                            this, "ConfigurationItemSelected");
                                    });

                                // The picker receives the current ConfigItemRecID, read before any
                                // new selection is applied.
                                await PopupNavigation.Instance.PushAsync(
                                    new CMDBPopUp(new CustomerCmdbPopUpViewModel(ConfigItemRecID)),
                                    true);
                            }),
                            Label = AppResources.ConfigItem,
                            Source = new SvgImageResourceExtension
                            {
                                Source = "Resources.Images.Incident.Taskbar.config.svg",
                                ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                            }.ProvideValue()
                        },

                        // Pending
                        new TaskBarItem
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            TapCommand = new Command(async () =>
                            {
                                // The pending popup gets this view model, which supplies
                                // PendingReason; the item is only visible while Status is Pending.
                                await PopupNavigation.Instance.PushAsync(
                                    new CustomerWorkOrderPending(this), true);
                            }),
                            Label = AppResources.Pending,
                            Source = new GradientSvgImageResourceExtension
                            {
                                Source = "Resources.Images.Incident.Status.pend.svg",
                                FillColor1 = (Color)Application.Current.Resources["ElementBackground"],
                                FillColor2 = (Color)Application.Current.Resources["ElementBackground"]
                            }.ProvideValue(),
                            IsVisible = Status == "Pending"
                        },

                        // Closing
                        new TaskBarItem
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            TapCommand = new Command(async () =>
                            {
                                // The closed popup gets this view model, which supplies Cause and
                                // CloseDescription; the item is only visible for Work Complete or
                                // Closed.
                                await PopupNavigation.Instance.PushAsync(
                                    new CustomerWorkOrderClosed(this), true);
                            }),
                            Label = AppResources.Closed,
                            Source = new GradientSvgImageResourceExtension
                            {
                                Source = "Resources.Images.Incident.Status.resolved.svg",
                                FillColor1 = (Color)Application.Current.Resources["ElementBackground"],
                                FillColor2 = (Color)Application.Current.Resources["ElementBackground"]
                            }.ProvideValue(),
                            IsVisible = Status == "Work Complete" || Status == "Closed"
                        },

                        // Attachments
                        new TaskBarItem
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            TapCommand = Attachments,
                            Label = AppResources.Attachments,
                            Source = new SvgImageResourceExtension
                            {
                                Source = "Resources.Images.Incident.Taskbar.attachment.svg",
                                ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                            }.ProvideValue()
                        }
                    }
                };

                return layout;
            }
        }
    }
}
