/*
 * Backs a popup that shows one configuration item with its owner and primary user, and lets the
 * user pick another item by search text or barcode. The constructor and SearchConfigItem fill
 * _configurationItem from the Lannevia APIs. SetUserCustomer then fetches the owner (a UserInfo
 * record) and the primary user (a Customer record) from the item's ids and copies their details
 * back into it. Bound properties read and write the item's fields. Scan results and list picks
 * arrive as MessagingCenter messages. Save publishes the item under "ConfigurationItemSelected",
 * but only after a load, search or Clear has set _configurationItemChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views.ConfigurationItem;
using iService.Views.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;
using ConfigurationItem = iService.Models.BusinessObjects.Major.ConfigurationItem;
using Task = System.Threading.Tasks.Task;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerCmdbPopUpViewModel : ViewModelBase
    {
        /// <summary>
        /// Record id given to the constructor; only GetConfigItem reads it.
        /// </summary>
        private readonly string _configItemRecId;
        /// <summary>
        /// The item that every bound property reads and writes. It is non-null once the constructor
        /// returns: an empty item replaces a failed load, and search and Clear only ever store
        /// non-null items. This is why the setters dereference it without a check.
        /// </summary>
        private ConfigurationItem _configurationItem;
        /// <summary>
        /// Primary user and owner records, looked up from the item's PrimaryUserRecID and
        /// AssignedToID. While they are null, the avatar getters show the placeholder and the
        /// e-mail getters return null.
        /// </summary>
        private Customer _customer;
        private UserInfo _user;
        private string _searchText;
        private bool _statusImageVisible;
        /// <summary>
        /// Set by SetUserCustomer and Clear; Save does nothing while it is false.
        /// </summary>
        private bool _configurationItemChanged;
        private bool _configurationItemDataChanged;

        /// <summary>
        /// Needs two calls: the ConfigurationItem summary supplies the business-object id, then the
        /// record is read by that id and _configItemRecId. Any null result leaves
        /// _configurationItem unchanged, which the constructor detects as null.
        /// </summary>
        private void GetConfigItem()
        {
            if (string.IsNullOrEmpty(_configItemRecId))
                return;
            var configItemGroupSummary = new LanneviaBusinessObjectApi().BusinessObjectGetBusinessObjectSummaryByNameV1("ConfigurationItem", false);
            if (configItemGroupSummary == null)
                return;
            var readResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(configItemGroupSummary.BusObId, _configItemRecId, false);
            if (readResponse != null)
                _configurationItem = new ConfigurationItem().CreateSqlModel(readResponse);
        }

        /// <summary>
        /// _user is cleared first, so a missing owner id or a failed lookup leaves no owner from an
        /// earlier item. A found record is combined with the owner's teams and, when its Avatar
        /// field is set, the gallery image bytes fetched for that value.
        /// </summary>
        private void GetUser()
        {
            _user = null;
            if (string.IsNullOrEmpty(OwnedByID))
                return;
            var groupSummary = new LanneviaBusinessObjectApi().BusinessObjectGetBusinessObjectSummaryByNameV1("UserInfo", false);
            if (groupSummary == null)
                return;
            var readResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(groupSummary.BusObId, OwnedByID, false);
            if (readResponse == null)
                return;
            var teamsResponse = LanneviaTeamsApi.Instance.TeamsGetUsersTeamsV2(OwnedByID, false);
            byte[] avatar = null;
            if (!string.IsNullOrEmpty(readResponse.ReadFieldInformation("Avatar")))
                avatar = LanneviaCoreApi.Instance.CoreGetGalleryImageV1(readResponse.ReadFieldInformation("Avatar"), null, null, false);
            _user = UserInfo.CreateSqlModel(readResponse, avatar, teamsResponse.Teams);
        }

        /// <summary>
        /// Follows the same steps as GetUser for the primary user, keyed by the item's
        /// PrimaryUserRecID, but makes no team lookup.
        /// </summary>
        private void GetCustomer()
        {
            _customer = null;
            if (string.IsNullOrEmpty(PrimaryUserRecID))
                return;
            var groupSummary = new LanneviaBusinessObjectApi().BusinessObjectGetBusinessObjectSummaryByNameV1("Customer", false);
            if (groupSummary == null)
                return;
            var readResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(groupSummary.BusObId, PrimaryUserRecID, false);
            if (readResponse == null)
                return;
            byte[] avatar = null;
            if (!string.IsNullOrEmpty(readResponse?.ReadFieldInformation("Avatar")))
                avatar = LanneviaCoreApi.Instance.CoreGetGalleryImageV1(readResponse.ReadFieldInformation("Avatar"), null, null, false);
            _customer = (Customer)(Customer.CreateSqlModel(readResponse, avatar));
        }

        /// <summary>
        /// Copies the user's name and record id into the item as its owner and refreshes the owner
        /// avatar binding. The value must not be null, since its members are read without a check.
        /// </summary>
        private UserInfo User
        {
            get => _user;
            set
            {
                _user = value;
                OwnedBy = _user.FullName;
                OwnedByID = _user.BusObRecId;
                OnPropertyChanged("UserAvatarImage");
            }
        }

        /// <summary>
        /// Copies the customer's name, record id and VIP flag into the item as its primary user and
        /// refreshes that avatar binding. The value must not be null.
        /// </summary>
        private Customer Customer
        {
            get => _customer;
            set
            {
                _customer = value;
                PrimaryUserName = _customer.FullName;
                PrimaryUserRecID = _customer.BusObRecId;
                PrimaryUserVIP = _customer.VIP;
                OnPropertyChanged("PrimaryUserAvatarImage");
            }
        }

        /// <summary>
        /// The order matters: the item must load first, because the owner and primary-user lookups
        /// read their ids from it. With no item found, the view shows an empty item (the view's
        /// two-way bindings write back into it) and the status image stays hidden.
        /// </summary>
        public CustomerCmdbPopUpViewModel(string busObRecId)
        {
            _configItemRecId = busObRecId;
            GetConfigItem();
            if (_configurationItem == null)
            {
                _configurationItem = new ConfigurationItem();
                return;
            }
            // Reached only with a loaded item: the status image is shown, and the owner and
            // primary user are looked up from the ids the item carries.
            StatusImageVisible = true;
            OnPropertyChanged("StatusImage");
            if (!string.IsNullOrEmpty(OwnedByID))
                GetUser();
            if (!string.IsNullOrEmpty(PrimaryUserRecID))
                GetCustomer();
            // SetUserCustomer repeats both lookups, copies the results into the item and raises
            // notifications for the owner and primary-user bindings. It also sets
            // _configurationItemChanged, so Save can publish the item straight away.
            SetUserCustomer();
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        public string AssetStatus
        {
            // An empty or missing status shows as "N/A", and that text is also what StatusImage
            // receives.
            get => !string.IsNullOrEmpty(_configurationItem?.Status) ? _configurationItem?.Status : "N/A";
            set
            {
                _configurationItem.Status = value;
                OnPropertyChanged("AssetStatus");
            }
        }

        public string OwnedBy
        {
            get => !string.IsNullOrEmpty(_configurationItem?.AssignedTo) ? _configurationItem?.AssignedTo : "N/A";
            set
            {
                _configurationItem.AssignedTo = value;
                OnPropertyChanged("OwnedBy");
            }
        }

        public string OwnedByID
        {
            // This setter and the other id setters (OwnedByTeamID, PrimaryUserRecID,
            // PrimaryUserVIP) raise no change notification.
            get => _configurationItem?.AssignedToID;
            set => _configurationItem.AssignedToID = value;
        }

        /// <summary>
        /// OwnedByEmail and PrimaryUserEmail come from the looked-up records, not the item, so they
        /// stay null until those lookups succeed.
        /// </summary>
        public string OwnedByEmail => _user?.Email;

        public string OwnedByTeam
        {
            get => _configurationItem?.AssignedTeam;
            set
            {
                _configurationItem.AssignedTeam = value;
                OnPropertyChanged("OwnedByTeam");
            }
        }

        public string OwnedByTeamID
        {
            get => _configurationItem?.AssignedTeamID;
            set => _configurationItem.AssignedTeamID = value;
        }

        public ImageSource UserAvatarImage => _user != null ? _user?.AvatarImage : new ImageResourceExtension
        {
            Source = "Resources.Images.General.no_image.jpg"
        }.ProvideValue();

        public string PrimaryUserName
        {
            get => !string.IsNullOrEmpty(_configurationItem?.PrimaryUserName) ? _configurationItem?.PrimaryUserName : "N/A";
            set
            {
                _configurationItem.PrimaryUserName = value;
                OnPropertyChanged("PrimaryUserName");
            }
        }

        public string FriendlyName
        {
            get => _configurationItem?.FriendlyName;
            set
            {
                _configurationItem.FriendlyName = value;
                _configurationItemDataChanged = true;
                OnPropertyChanged("FriendlyName");
            }
        }

        public string PrimaryUserRecID
        {
            get => _configurationItem?.PrimaryUserRecID;
            set => _configurationItem.PrimaryUserRecID = value;
        }

        public string PrimaryUserEmail => _customer?.Email;

        public bool? PrimaryUserVIP
        {
            // A null flag reads as false, so this getter never returns null.
            get => _configurationItem?.PrimaryUserVIP == null ? false : _configurationItem?.PrimaryUserVIP;
            set => _configurationItem.PrimaryUserVIP = value;
        }

        public string PrimaryUserVIPString
        {
            // Only a stored true reads "YES". The setter stores true only for exactly "YES", so
            // "yes" or an empty string store false and never null.
            get => _configurationItem?.PrimaryUserVIP == null ? "NO" : _configurationItem?.PrimaryUserVIP == true ? "YES" : "NO";
            set
            {
                _configurationItem.PrimaryUserVIP = value == "YES";
                OnPropertyChanged("PrimaryUserVIPString");
            }
        }

        public ImageSource PrimaryUserAvatarImage => _customer != null ? _customer.AvatarImage : new ImageResourceExtension
        {
            Source = "Resources.Images.General.no_image.jpg"
        }.ProvideValue();

        /// <summary>
        /// The image is built from AssetStatus (so an empty status passes "N/A") and tinted with
        /// the app's Secondary and Primary colors. Both resources must exist or the indexer throws.
        /// </summary>
        public ImageSource StatusImage => _configurationItem != null ? ConfigurationItem.StatusImage(AssetStatus, (Color)Application.Current.Resources["Secondary"], (Color)Application.Current.Resources["Primary"]) : new ImageResourceExtension
        {
            Source = "Resources.Images.General.no_image.jpg"
        }.ProvideValue();

        public bool StatusImageVisible
        {
            get => _statusImageVisible;
            set
            {
                _statusImageVisible = value;
                OnPropertyChanged("StatusImageVisible");
            }
        }

        public ICommand OpenBarCodeScanner
        {
            get
            {
                // The handler is subscribed before the scanner page opens, so its result is not
                // missed. It unsubscribes after the first message, empty or not, so each command
                // run handles at most one scan. A non-empty scan becomes SearchText and starts the
                // search on the main thread.
                return new Command(async () =>
                {
                    MessagingCenter.Subscribe<string>(this, "ScanConfigurationItem", (messageSender) =>
                    {
                        if (!string.IsNullOrEmpty(messageSender))
                        {
                            SearchText = messageSender;
                            Device.BeginInvokeOnMainThread(async () => { await Process(); });
                        }
                        MessagingCenter.Unsubscribe<string>(this, "ScanConfigurationItem");
                    });
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new BarcodeScannerPage());
                });
            }
        }
        public ICommand Search => new Command(async () => await Process());

        /// <summary>
        /// Returns at once for empty search text. The search runs off the UI thread behind an
        /// activity popup. WhenAny over one task completes with that task, so the popup is removed
        /// and the task is then awaited to surface its exceptions, which are shown with their
        /// message.
        /// </summary>
        private async Task Process()
        {
            if (string.IsNullOrEmpty(SearchText))
                return;
            var page = new ActivityPopup();
            try
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);
                ActivityPopupViewModel.Instance.Message = $"{AppResources.Searching}...";
                using var tokenSource = new CancellationTokenSource();
                var task = Task.Run(() => { SearchConfigItem(SearchText, page); }, tokenSource.Token);
                if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                {
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(page);
                    return;
                }
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(page);
                await task.ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Display.DisplayMessage(AppResources.LoginError, exception.Message, AppResources.OK);
            }
        }

        /// <summary>
        /// Searches every business-object id listed in the ConfigurationItem summary's group
        /// summaries, then reads each hit in full with one API call per result. Zero hits show a
        /// message, one hit is taken directly, and several open a pick list; for example, three
        /// hits open CMDBPopUpList with all three items.
        /// </summary>
        private void SearchConfigItem(string searchText, Rg.Plugins.Popup.Pages.PopupPage page)
        {
            var groupSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("ConfigurationItem", false);
            if (groupSummary == null)
                return;
            List<string> busObIds = new List<string>();
            foreach (var summary in groupSummary.GroupSummaries)
            {
                busObIds.Add(summary.BusObId);
            }
            var request = new QuickSearchRequest
            {
                BusObIds = busObIds,
                SearchText = searchText
            };
            var result = LanneviaSearchesApi.Instance.SearchesGetQuickSearchResultsV1(request, null, true);
            if (result == null)
                return;
            List<ConfigurationItem> configurationItemResults = new List<ConfigurationItem>();
            foreach (var group in result.Groups)
            {
                foreach (var item in group.SimpleResultsListItems)
                {
                    var configurationItemResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(item.BusObId, item.BusObRecId, true);
                    if (configurationItemResponse != null)
                        configurationItemResults.Add(new ConfigurationItem().CreateSqlModel(configurationItemResponse));
                }
            }
            if (!configurationItemResults.Any())
            {
                Display.DisplayMessage(AppResources.Attention, AppResources.NoConfigItemsFound, AppResources.OK);
                return;
            }
            if (configurationItemResults.Count == 1)
            {
                _configurationItem = configurationItemResults[0];
                // Blocks the background search thread until SetUserCustomer, which raises the
                // property notifications, has finished on the main thread.
                Device.InvokeOnMainThreadAsync(SetUserCustomer).GetAwaiter().GetResult();
                return;
            }
            // The selection handler is subscribed before the list opens. It runs once,
            // unsubscribing after the first message, and keeps the current item when the message
            // is null. It then removes the activity popup passed in.
            MessagingCenter.Subscribe<ConfigurationItem>(this, "ConfigurationSelected", (ConfigurationItem messageSender) =>
            {
                if(messageSender != null)
                {
                    _configurationItem = messageSender;
                    SetUserCustomer();
                }

                MessagingCenter.Unsubscribe<ConfigurationItem>(this, "ConfigurationSelected");
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(page);
            });
            Device.BeginInvokeOnMainThread(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new CMDBPopUpList(configurationItemResults)));
        }

        /// <summary>
        /// Fills the owner and primary-user fields from fresh lookups keyed by the current item's
        /// ids; when a lookup fails, the matching fields keep the item's own values. Marking the
        /// item changed lets Save publish it.
        /// </summary>
        private void SetUserCustomer()
        {
            GetCustomer();
            GetUser();
            StatusImageVisible = true;
            _configurationItemDataChanged = false;
            _configurationItemChanged = true;
            if (_customer != null)
            {
                PrimaryUserRecID = _customer.BusObRecId;
                PrimaryUserName = _customer.FullName;
                PrimaryUserVIP = _customer.VIP;
            }
            if (_user != null)
            {
                OwnedBy = _user.FullName;
                OwnedByID = _user.BusObRecId;
                OwnedByTeamID = _user.DefaultTeamID;
                OwnedByTeam = _user.DefaultTeamName;
            }
            // FriendlyName and AssetStatus are assigned their own values so that their setters
            // raise notifications; the remaining bindings are raised explicitly below.
            FriendlyName = _configurationItem.FriendlyName;
            AssetStatus = _configurationItem.Status;
            OnPropertyChanged("PrimaryUserVIPString");
            OnPropertyChanged("PrimaryUserAvatarImage");
            OnPropertyChanged("UserAvatarImage");
            OnPropertyChanged("PrimaryUserEmail");
            OnPropertyChanged("PrimaryUserName");
            OnPropertyChanged("OwnedBy");
            OnPropertyChanged("OwnedByTeam");
            OnPropertyChanged("OwnedByEmail");
            OnPropertyChanged("StatusImage");
        }

        public ICommand Clear
        {
            get
            {
                // Empties the fields through the setters so each one raises its notification,
                // writing into the old item just before a fresh empty item replaces it.
                // _configurationItemChanged is set so Save publishes the empty item. Errors are
                // shown under a fixed "Clearing Error" title.
                return new Command(() =>
                {
                    try
                    {
                        if (_configurationItem == null)
                            return;
                        PrimaryUserRecID = string.Empty;
                        PrimaryUserName = string.Empty;
                        PrimaryUserVIP = null;
                        OwnedBy = string.Empty;
                        OwnedByID = string.Empty;
                        OwnedByTeamID = string.Empty;
                        OwnedByTeam = string.Empty;
                        FriendlyName = string.Empty;
                        AssetStatus = string.Empty;
                        StatusImageVisible = false;
                        _customer = null;
                        _user = null;
                        _configurationItem = new ConfigurationItem();
                        _configurationItemChanged = true;
                        OnPropertyChanged("PrimaryUserAvatarImage");
                        OnPropertyChanged("UserAvatarImage");
                        OnPropertyChanged("PrimaryUserEmail");
                        OnPropertyChanged("OwnedByEmail");
                        OnPropertyChanged(AssetStatus);
                    }
                    catch (Exception exception)
                    {
                        Display.DisplayMessage("Clearing Error", exception.Message, "OK");
                    }
                });
            }
        }

        public ICommand Save
        {
            get
            {
                // Example: when the constructor finds an item, SetUserCustomer sets the flag and
                // Save sends the item at once. When the constructor finds nothing, Save stays
                // silent until a search result or Clear sets the flag.
                return new Command(() =>
                {
                    if (!_configurationItemChanged)
                        return;
                    MessagingCenter.Send<ConfigurationItem>(_configurationItem, "ConfigurationItemSelected");
                });
            }
        }
    }
}
