/*
 * Presents a customer's incident record, held in a ReadResponse, to the self-service screens: most
 * properties read or write one named field, some substituting a localized prompt or parsing a date
 * or boolean, and the OwnedBy group maps onto the record's Assigned fields. The supplied UserInfo
 * feeds the avatar and is otherwise passed through unchanged. TaskBarItems builds a fresh row of
 * six taskbar buttons on each read, five of which open a popup. The classification and
 * configuration-item buttons subscribe to a MessagingCenter message before pushing their popup and
 * remove that subscription when the first message arrives; choosing a configuration item copies
 * its identity into the record and saves the whole record on the server without waiting for the
 * result.
 */
using System;
using System.Globalization;
using iService.Connector.Model;
using iService.SelfService.Views.Incident;
using iService.Views.ConfigurationItem;
using iService.Views.Journals;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using iService.Controls;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using Task = System.Threading.Tasks.Task;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerIncidentViewModel : ViewModelBase
    {
        /// <summary>
        /// May be null; AvatarImage checks it before use and the UserInfo property hands it out as
        /// is.
        /// </summary>
        private readonly UserInfo _userInfo;
        
        /// <summary>
        /// The relationship that links the customer's journal requests to the incident.
        /// </summary>
        protected internal override string JournalsRelationshipName => "Incident Owns Journal Customer Request";

        /// <summary>
        /// Both arguments may be null: the field accessors guard against a null incident and
        /// AvatarImage against a null userInfo.
        /// </summary>
        public CustomerIncidentViewModel(ReadResponse incident, UserInfo userInfo)
        {
            ReadResponse = incident;
            _userInfo = userInfo;
        }

        public ImageSource AvatarImage
        {
            get
            {
                // Falls back to the bundled placeholder when there is no user or no avatar bytes.
                if (_userInfo == null || _userInfo.AvatarBytes == null || _userInfo.AvatarBytes.Length == 0)
                    return new ImageResourceExtension { Source = "Resources.Images.General.no_image.jpg" }.ProvideValue();
                return _userInfo.AvatarImage;
            }
        }

        public string BusObPublicId => ReadResponse?.BusObPublicId;

        public string Cause
        {
            // When unset this yields the localized SelectReason prompt instead of null, so a bound
            // picker shows a prompt; code reading Cause back gets that text, not an empty value.
            get => ReadResponse == null || string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Cause")) ? AppResources.SelectReason : ReadResponse.ReadFieldInformation("Cause");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Cause", false);
                OnPropertyChanged(nameof(Cause));
            }
        }

        public string CloseDescription
        {
            get => ReadResponse?.ReadFieldInformation("CloseDescription");
            set
            {
                ReadResponse?.SetFieldInformation(value, "CloseDescription", false);
                OnPropertyChanged(nameof(CloseDescription));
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

        public bool Billable
        {
            // bool.Parse accepts only "True" or "False" (any case, surrounding whitespace allowed)
            // and throws on anything else; the setter writes value.ToString(), which round-trips
            // through it.
            get => ReadResponse != null && !string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Billable")) && bool.Parse(ReadResponse.ReadFieldInformation("Billable"));
            set => ReadResponse?.SetFieldInformation(value.ToString(), "Billable", false);
        }

        public string ConfigItemTypeID
        {
            get => ReadResponse?.ReadFieldInformation("ConfigItemTypeID");
            set => ReadResponse?.SetFieldInformation(value, "ConfigItemTypeID", false);
        }

        public DateTime CreatedDateTime
        {
            get
            {
                DateTime result;
                // Parsed with the culture named by the active service's CsmCulture, keeping any
                // offset or UTC marker via RoundtripKind; a missing or unparsable value yields
                // default(DateTime), the earliest representable date.
                return ReadResponse == null || string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("CreatedDateTime")) || !DateTime.TryParse(ReadResponse.ReadFieldInformation("CreatedDateTime"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out result)
                    ? new DateTime() : result;
            }
        }

        public string CustomerRecID
        {
            get => ReadResponse?.ReadFieldInformation("CustomerRecID");
            set => ReadResponse?.SetFieldInformation(value, "CustomerRecID", false);
        }

        public string CustomerTypeID
        {
            get => ReadResponse?.ReadFieldInformation("CustomerTypeID");
            set => ReadResponse?.SetFieldInformation(value, "CustomerTypeID", false);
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

        public string IncidentType
        {
            get => ReadResponse?.ReadFieldInformation("IncidentType");
            set => ReadResponse?.SetFieldInformation(value, "IncidentType", false);
        }

        /// <summary>
        /// The OwnedBy properties read and write the record's AssignedTo and AssignedTeam fields;
        /// only the display-name setters notify.
        /// </summary>
        public string OwnedBy
        {
            get => ReadResponse?.ReadFieldInformation("AssignedTo");
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTo", false);
                OnPropertyChanged(nameof(OwnedBy));
            }
        }

        public string OwnedByID
        {
            get => ReadResponse?.ReadFieldInformation("AssignedToID");
            set => ReadResponse?.SetFieldInformation(value, "AssignedToID", false);
        }

        public string OwnedByTeam
        {
            get => ReadResponse?.ReadFieldInformation("AssignedTeam");
            set
            {
                ReadResponse?.SetFieldInformation(value, "AssignedTeam", false);
                OnPropertyChanged(nameof(OwnedByTeam));
            }
        }

        public string OwnedByTeamID
        {
            get => ReadResponse?.ReadFieldInformation("AssignedTeamID");
            set => ReadResponse?.SetFieldInformation(value, "AssignedTeamID", false);
        }

        public string PendingDescription
        {
            get => ReadResponse?.ReadFieldInformation("PendingDescription");
            set
            {
                ReadResponse?.SetFieldInformation(value, "PendingDescription", false);
                OnPropertyChanged(nameof(PendingDescription));
            }
        }

        public string PendingReason
        {
            // Same prompt fallback as Cause: an unset reason reads as the SelectReason text.
            get => ReadResponse == null || string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("PendingReason")) ? AppResources.SelectReason : ReadResponse.ReadFieldInformation("PendingReason");
            set
            {
                ReadResponse?.SetFieldInformation(value, "PendingReason", false);
                OnPropertyChanged(nameof(PendingReason));
            }
        }

        public string ReviewByDeadline
        {
            get => ReadResponse?.ReadFieldInformation("ReviewByDeadline");
            set => ReadResponse?.SetFieldInformation(value, "ReviewByDeadline", false);
        }

        public string ShortDescription
        {
            get => ReadResponse?.ReadFieldInformation("ShortDescription");
            set
            {
                ReadResponse?.SetFieldInformation(value, "ShortDescription", false);
                OnPropertyChanged(nameof(ShortDescription));
            }
        }

        /// <summary>
        /// Read-only here; TaskBarItems compares it case-sensitively with "Pending", "Closed" and
        /// "Resolved".
        /// </summary>
        public string Status => ReadResponse?.ReadFieldInformation("Status");

        /// <summary>
        /// Creates a new CustomerIncidentDetails view, bound to this view model, on every read.
        /// </summary>
        public ContentView SubPage => new CustomerIncidentDetails(this);

        /// <summary>
        /// Formats the time elapsed since creation, e.g. a span of 2 days 3 hours 15 minutes gives
        /// "2 days, 3 hours, 15 minutes"; when CreatedDateTime fell back to its default, the day
        /// count spans the whole calendar range.
        /// </summary>
        public string TotalTime => string.Format("{0:%d} days, {0:%h} hours, {0:%m} minutes", DateTime.Now - CreatedDateTime);

        public UserInfo UserInfo => _userInfo;

        public string Priority => ReadResponse?.ReadFieldInformation("Priority");

        /// <summary>
        /// Built anew on each read, so the Pending and Closed visibility reflects Status only at
        /// the moment the row is built.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                TaskBarItem classification = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TapCommand = new Command(async () =>
                    {
                        // Subscribed before the popup is pushed so a message sent from it is not
                        // missed; the handler only removes itself, so the subscription lasts until
                        // the first ClassificationChanged message.
                        MessagingCenter.Subscribe<ReadResponse>(this, "ClassificationChanged", messageSender =>
                            MessagingCenter.Unsubscribe<ReadResponse>(this, "ClassificationChanged"));
                        await PopupNavigation.Instance.PushAsync(new CustomerIncidentClassification(ReadResponse));
                    }),
                    Label = AppResources.Classification,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Taskbar.classification.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue()
                };
                TaskBarItem journal = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TapCommand = new Command(async () => { await PopupNavigation.Instance.PushAsync(new JournalsList(new CustomerJournalListViewModel(ReadResponse, JournalsRelationshipName))); }),
                    Label = AppResources.Journals,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Taskbar.journal.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue()
                };
                TaskBarItem configItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TapCommand = new Command(async () =>
                    {
                        // Subscribed before the CMDB popup opens; the handler runs once per tap
                        // and then unsubscribes.
                        MessagingCenter.Subscribe<ConfigurationItem>(this, "ConfigurationItemSelected", messageSender =>
                        {
                            if (messageSender != null)
                            {
                                // These four setters update ReadResponse.Fields before the save
                                // request below is built, so the request carries the new
                                // configuration item.
                                ConfigItemRecID = messageSender.BusObRecId;
                                ConfigItemDisplayName = messageSender.FriendlyName;
                                ConfigItemType = messageSender.ConfigurationItemTypeName;
                                ConfigItemTypeID = messageSender.ConfigurationItemTypeID;
                                // Customers keep no local database, so the new config item is saved
                                // on the server straight away.
                                Task.Run(() => LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest
                                {
                                    BusObId = ReadResponse.BusObId,
                                    BusObRecId = ReadResponse.BusObRecId,
                                    Fields = ReadResponse.Fields,
                                    Persist = true
                                }, true));
                            }

                            // Removed even when the sender is null, so any single message ends the
                            // subscription.
                            MessagingCenter.Unsubscribe<ConfigurationItem>(this, "ConfigurationItemSelected");
                        });
                        // The popup's view model receives the incident's current ConfigItemRecID.
                        await PopupNavigation.Instance.PushAsync(new CMDBPopUp(new CustomerCmdbPopUpViewModel(ConfigItemRecID)));
                    }),
                    Label = AppResources.ConfigItem,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Taskbar.config.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue()
                };
                // Shown only when Status is exactly "Pending".
                var pending = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TapCommand = new Command(async () => { await PopupNavigation.Instance.PushAsync(new CustomerIncidentPending(this)); }),
                    Label = AppResources.Pending,
                    Source = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.pend.svg",
                        FillColor1 = (Color) Application.Current.Resources["ElementBackground"],
                        FillColor2 = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    IsVisible = Status == "Pending"
                };
                // Shown for both "Closed" and "Resolved", opening the same closing popup for
                // either.
                var closed = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TapCommand = new Command(async () => { await PopupNavigation.Instance.PushAsync(new CustomerIncidentClosed(this)); }),
                    Label = AppResources.Closed,
                    Source = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.resolved.svg",
                        FillColor1 = (Color) Application.Current.Resources["ElementBackground"],
                        FillColor2 = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    IsVisible = Status == "Closed" || Status == "Resolved"
                };
                // Reuses the existing Attachments command instead of a local lambda like the other
                // buttons.
                var attachment = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TapCommand = Attachments,
                    Label = AppResources.Attachments,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Taskbar.attachment.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue()
                };
                // Children appear left to right in this order; in a StackLayout, hidden Pending or
                // Closed buttons take up no space.
                return new StackLayout
                {
                    Children = {classification, journal, configItem, pending, closed, attachment},
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
            }
        }
    }
}
