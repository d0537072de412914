/*
 * Loads one configuration item by record id from the local SQLite database. It exposes the item's
 * status, owner, team, primary user and friendly name for binding, showing "N/A" where a name or
 * status is empty. A typed or scanned search queries local items. One match replaces the current
 * item, and several open a picker whose choice comes back through the messaging center. Tap
 * commands open status, customer and user lists, each on a fresh Guid channel, and apply the first
 * reply. Two flags separate field edits from a new selection, so Save uploads the edits and
 * broadcasts the newly chosen item.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewCells;
using iService.Resources;
using iService.Views.ConfigurationItem;
using iService.Views.Customer;
using iService.Views.Popup;
using iService.Views.User;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;
using Customer = iService.Models.BusinessObjects.Major.Customer;

#endregion

namespace iService.Models.ViewModels
{
    /// <summary>
    /// Most setters write straight into the loaded item without a null check, so they need an item
    /// to be present; getters use null-conditional access and fall back instead.
    /// </summary>
    public class CmdbPopUpViewModel : ViewModelBase
    {
        /// <summary>
        /// Read only by GetConfigItem during construction, so later searches never change it.
        /// </summary>
        private readonly string _configItemRecId;
        /// <summary>
        /// Null when no record matched the id or after Clear, and replaced wholesale by a search
        /// result.
        /// </summary>
        private ConfigurationItem _configurationItem;
        private Customer _customer;
        private UserInfo _user;

        /// <summary>
        /// Loading happens synchronously inside the constructor. If nothing matches, the status
        /// image stays hidden and neither lookup runs. For example, an item with AssignedToID set
        /// but PrimaryUserRecID empty loads only the user.
        /// </summary>
        public CmdbPopUpViewModel(string busObRecId)
        {
            _configItemRecId = busObRecId;
            GetConfigItem();

            if (_configurationItem == null) return;

            StatusImageVisible = true;
            OnPropertyChanged("StatusImage");

            // OwnedByID and PrimaryUserRecID read from the item just loaded, so GetConfigItem has
            // to run before these checks.
            if (!string.IsNullOrEmpty(OwnedByID))
                GetUser();
            if (!string.IsNullOrEmpty(PrimaryUserRecID))
                GetCustomer();
        }

        /// <summary>
        ///     The user
        /// </summary>
        private UserInfo User
        {
            get => _user;
            set
            {
                // Pushes the user's name and id into the item through OwnedBy and OwnedByID, so
                // both the value and the loaded item must be non-null.
                _user = value;
                OwnedBy = _user.FullName;
                OwnedByID = _user.BusObRecId;

                OnPropertyChanged("UserAvatarImage");
            }
        }

        /// <summary>
        ///     The customer
        /// </summary>
        private Customer Customer
        {
            get => _customer;
            set
            {
                // Same pattern for the customer: name, record id and VIP flag are copied into the
                // item before the avatar binding refreshes.
                _customer = value;
                PrimaryUserName = _customer.FullName;
                PrimaryUserRecID = _customer.BusObRecId;
                PrimaryUserVIP = _customer.VIP;
                OnPropertyChanged("PrimaryUserAvatarImage");
            }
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
            // A null or empty status reads as "N/A". Save uploads this getter's value without
            // mapping it back, so an empty status is sent as "N/A".
            get => string.IsNullOrEmpty(_configurationItem?.Status) ? "N/A" : _configurationItem?.Status;
            set
            {
                _configurationItem.Status = value;
                OnPropertyChanged("AssetStatus");
            }
        }

        public string OwnedBy
        {
            // An empty owner name reads as "N/A", and Save turns "N/A" back into an empty string
            // before upload.
            get => string.IsNullOrEmpty(_configurationItem?.AssignedTo) ? "N/A" : _configurationItem?.AssignedTo;
            set
            {
                _configurationItem.AssignedTo = value;
                OnPropertyChanged("OwnedBy");
            }
        }

        /// <summary>
        /// Raises no change notification, so callers that change the id also set OwnedBy or raise
        /// the related notifications themselves.
        /// </summary>
        public string OwnedByID
        {
            get => _configurationItem?.AssignedToID;
            set => _configurationItem.AssignedToID = value;
        }

        /// <summary>
        /// Comes from the loaded user record, not from the item, so it stays null until a user with
        /// the owner id is found.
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

        /// <summary>
        /// Falls back to an embedded placeholder when no user is loaded, and builds a new image
        /// source on every read.
        /// </summary>
        public ImageSource UserAvatarImage => _user != null
            ? _user.AvatarImage
            : new ImageResourceExtension
                {
                    Source = "Resources.Images.General.no_image.jpg"
                }
                .ProvideValue();

        public string PrimaryUserName
        {
            // Mirrors OwnedBy: an empty value shows "N/A", and Save maps it back to empty.
            get => string.IsNullOrEmpty(_configurationItem?.PrimaryUserName)
                ? "N/A"
                : _configurationItem?.PrimaryUserName;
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
                // The entry stays editable with no item, after Clear or before a search.
                if (_configurationItem == null) return;
                _configurationItem.FriendlyName = value;
                // Marks the item's fields as edited so that the next Save uploads them.
                _configurationItemDataChanged = true;
                OnPropertyChanged("FriendlyName");
            }
        }


        public string PrimaryUserRecID
        {
            get => _configurationItem?.PrimaryUserRecID;
            // Like OwnedByID, this writes directly into the item and raises no notification.
            set => _configurationItem.PrimaryUserRecID = value;
        }

        public string PrimaryUserEmail => _customer?.Email;

        public bool? PrimaryUserVIP
        {
            // Null and false both read as false. After Clear sets the flag to null, the binding
            // shows false and Save uploads "False".
            get => _configurationItem?.PrimaryUserVIP != null && _configurationItem?.PrimaryUserVIP == true;
            set => _configurationItem.PrimaryUserVIP = value;
        }


        public string PrimaryUserVIPString
        {
            // Gives "YES" only when the stored flag is true; null or false give "NO".
            get => _configurationItem?.PrimaryUserVIP != null && _configurationItem?.PrimaryUserVIP == true
                ? "YES"
                : "NO";
            set
            {
                // bool.Parse accepts only "true" or "false" text in any letter case and throws on
                // anything else.
                _configurationItem.PrimaryUserVIP = bool.Parse(value);
                OnPropertyChanged("PrimaryUserVIPString");
            }
        }

        public ImageSource PrimaryUserAvatarImage => _customer != null
            ? _customer.AvatarImage
            : new ImageResourceExtension
                {
                    Source = "Resources.Images.General.no_image.jpg"
                }
                .ProvideValue();

        public ImageSource StatusImage
        {
            get
            {
                // The image is derived from AssetStatus, so an empty status is drawn as "N/A",
                // using the app's Secondary and Primary resources cast to Color.
                if (_configurationItem != null)
                    return Incident.StatusImage(AssetStatus, (Color) Application.Current.Resources["Secondary"],
                        (Color) Application.Current.Resources["Primary"]);
                return new ImageResourceExtension
                    {
                        Source = "Resources.Images.General.no_image.jpg"
                    }
                    .ProvideValue();
            }
        }

        /// <summary>
        /// Visibility is tracked apart from the image: the constructor, a search hit and a status
        /// pick set it true, and Clear sets it false.
        /// </summary>
        public bool StatusImageVisible
        {
            get => _statusImageVisible;
            set
            {
                _statusImageVisible = value;
                OnPropertyChanged("StatusImageVisible");
            }
        }

        /// <summary>
        ///     The OpenBarCode command
        /// </summary>
        public ICommand OpenBarCodeScanner => new Command(async () =>
        {
            // Each read of the command property creates a new Command, and each run creates a new
            // scanner page.
            var page = new BarcodeScannerPage();

            // Subscribe before pushing the scanner so a scan result cannot arrive unheard. The
            // handler unsubscribes after the first message, even if it was empty; the scanner
            // closes itself.
            MessagingCenter.Subscribe<string>(this, "ScanConfigurationItem", messageSender =>
            {
                if (!string.IsNullOrEmpty(messageSender))
                {
                    SearchText = messageSender;

                    // The search is queued on the main thread rather than awaited here, so the
                    // handler reaches its Unsubscribe straight away.
                    Device.BeginInvokeOnMainThread(async () => await Process());
                }

                MessagingCenter.Unsubscribe<string>(this, "ScanConfigurationItem");
            });

            await PopupNavigation.Instance.PushAsync(page);
        });

        /// <summary>
        ///     The search command
        /// </summary>
        public ICommand Search => new Command(async () => { await Process(); });

        /// <summary>
        /// Offers only the statuses defined for the item's type, and does nothing when no item is
        /// loaded.
        /// </summary>
        public ICommand StatusTapped => new Command(async () =>
        {
            if (_configurationItem == null) return;

            // A fresh Guid as the message name keeps replies from this list apart from those of
            // any other open list.
            var id = Guid.NewGuid().ToString();

            // Rows come from the local CIStatus table, filtered by the item's type name and sorted
            // by StatusOrder; each row is paired with its status image in the theme colors.
            var status =
                SqlDbBase.Instance.DatabaseConnection.Table<CIStatus>().Where(x =>
                        x.CIType == _configurationItem.ConfigurationItemTypeName)
                    .OrderBy(x => x.StatusOrder)
                    .Select(item => new StatusListItem
                    {
                        Status = item.Status,
                        StatusImage =
                            ConfigurationItem.StatusImage(item.Status, (Color) Application.Current.Resources["Secondary"],
                                (Color) Application.Current.Resources["Primary"])
                    }).ToList();

            MessagingCenter.Subscribe<object>(this, id, messageSender =>
            {
                // Any reply that is not a StatusListItem, including null, only ends the
                // subscription and changes nothing.
                var listItems = messageSender as StatusListItem;

                if (listItems != null)
                {
                    // The AssetStatus setter raises its own notification; the status image needs a
                    // separate refresh because it is computed.
                    AssetStatus = listItems.Status;
                    StatusImageVisible = true;
                    OnPropertyChanged("StatusImage");
                    _configurationItemDataChanged = true;
                }

                MessagingCenter.Unsubscribe<object>(this, id);
            });

            // The same id is handed to ListViewPage, matching the subscription above.
            await PopupNavigation.Instance.PushAsync(new BasePopUpPage("CI Status",
                new ListViewPage(new StatusViewCell(), status, id, "Status")));
        });

        /// <summary>
        /// Applies the outcome of searching for SearchText. Empty text only shows and removes the
        /// activity popup. One match becomes the current item, several open a picker, and none
        /// shows a message. Any exception thrown along the way becomes a message box.
        /// </summary>
        private async Task Process()
        {
            var activityPopup = new ActivityPopup();
            try
            {
                // The activity popup is pushed first and always removed at the end of Process,
                // whether the search found items, found none, or threw.
                await PopupNavigation.Instance.PushAsync(activityPopup).ConfigureAwait(false);
                ActivityPopupViewModel.Instance.Message = $"{AppResources.Searching}...";

                if (!string.IsNullOrEmpty(SearchText))
                {
                    List<ConfigurationItem> configurationItems = null;
                    var tokenSource = new CancellationTokenSource();

                    try
                    {
                        // The query runs on a thread-pool thread and assigns configurationItems
                        // there; the variable is read only after the await returns.
                        var task = Task.Run(() => { configurationItems = SearchConfigItem(SearchText); },
                            tokenSource.Token);
                        if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                        {
                            tokenSource.Cancel();
                            task.Wait(tokenSource.Token);
                        }
                    }
                    finally
                    {
                        // Disposing in finally releases the token source whether the search
                        // completed or threw.
                        tokenSource.Dispose();
                    }

                    // SearchConfigItem returns null after an SQL error, so a failed query also
                    // lands in the not-found branch below.
                    if (configurationItems != null && configurationItems.Any())
                    {
                        if (configurationItems.Count == 1)
                        {
                            // Customer and user are looked up again by the item's ids with
                            // FirstOrDefault; a missing record leaves the field null, and the
                            // avatar falls back to the placeholder.
                            _configurationItem = configurationItems[0];
                            _customer =
                                SqlDbBase.Instance.DatabaseConnection.Table<Customer>().FirstOrDefault(x =>
                                    x.BusObRecId == _configurationItem.PrimaryUserRecID);
                            _user = SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().FirstOrDefault(x =>
                                x.BusObRecId == _configurationItem.AssignedToID);
                            StatusImageVisible = true;
                            OnPropertyChanged("StatusImage");

                            // A freshly loaded item has no local edits but counts as a new
                            // selection, so Save broadcasts it without uploading anything.
                            _configurationItemDataChanged = false;
                            _configurationItemChanged = true;

                            // Raising a change for every public property refreshes all bindings at
                            // once, command properties included, instead of naming each one.
                            foreach (var prop in typeof(CmdbPopUpViewModel).GetProperties()) OnPropertyChanged(prop.Name);
                        }
                        else
                        {
                            // With several matches, the choice arrives later on the fixed
                            // "ConfigurationSelected" channel. The handler repeats the
                            // single-match steps and unsubscribes after the first message, even a
                            // null one.
                            MessagingCenter.Subscribe<ConfigurationItem>(this, "ConfigurationSelected", selectedConfig =>
                            {
                                if (selectedConfig != null)
                                {
                                    _configurationItem = selectedConfig;
                                    _customer = SqlDbBase.Instance.DatabaseConnection.Table<Customer>().FirstOrDefault(
                                        x => x.BusObRecId == _configurationItem.PrimaryUserRecID);
                                    _user = SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().FirstOrDefault(
                                        x => x.BusObRecId == _configurationItem.AssignedToID);
                                    StatusImageVisible = true;
                                    OnPropertyChanged("StatusImage");


                                    _configurationItemDataChanged = false;
                                    _configurationItemChanged = true;

                                    foreach (var prop in typeof(CmdbPopUpViewModel).GetProperties())
                                        OnPropertyChanged(prop.Name);
                                }

                                MessagingCenter.Unsubscribe<ConfigurationItem>(this, "ConfigurationSelected");
                            });

                            // Process does not wait for a choice here, so the activity popup is
                            // removed while the list stays open.
                            await PopupNavigation.Instance.PushAsync(new CMDBPopUpList(configurationItems))
                                .ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        // Reached both when nothing matched and when the query failed.
                        Display.DisplayMessage(AppResources.Attention, AppResources.NoConfigItemsFound,
                            AppResources.OK);
                    }
                }
            }
            catch (Exception exception)
            {
                Display.DisplayMessage(AppResources.LoginError, exception.Message, AppResources.OK);
            }

            // This removal balances the ActivityPopup pushed at the start of Process; the list of
            // several matches may be on top of it by now.
            await PopupNavigation.Instance.RemovePageAsync(activityPopup);
        }

        /// <summary>
        /// Builds one query comparing searchText with every filtered property of ConfigurationItem
        /// except "Name", joined by OR. For example, properties A, Name and B give "A=? OR B=?"
        /// with two arguments, both equal to searchText. The text is bound as parameters rather
        /// than spliced into the SQL.
        /// </summary>
        private static List<ConfigurationItem> SearchConfigItem(string searchText)
        {
            try
            {
                var find = string.Empty;
                var args = new List<object>();

                /* add each search criteria here. Do not search for a Name of the model (static variable of the class) */
                var filteredProperties = typeof(ConfigurationItem).GetFilteredProperties();
                for (var i = 0; i < filteredProperties.Length; i++)
                {
                    // Skipping "Name" can leave the first clause at i == 1, so the separator test
                    // looks at what is already emitted and puts " OR " only between clauses.
                    if (filteredProperties[i].Name == "Name")
                        continue;

                    if (find.Length > 0)
                        find += " OR ";
                    find += filteredProperties[i].Name + "=?";
                    // Adds one argument per placeholder, in the same order as the clauses.
                    args.Add(searchText);
                }

                var query = "SELECT * FROM ConfigurationItem WHERE " + find + " COLLATE NOCASE";
                return SqlDbBase.Instance.DatabaseConnection.Query<ConfigurationItem>(query, args.ToArray());
            }
            catch (SQLite.SQLiteException ex)
            {
                // SQL errors are shown here and become null; other exception types propagate to
                // the catch in Process.
                Display.DisplayMessage("SQL Error", ex.Message, "OK");
                return null;
            }
        }

        /// <summary>
        /// A picked customer with a record id replaces the item's primary user fields and marks the
        /// data as changed; only the first reply on the channel is handled.
        /// </summary>
        public ICommand CustomerTapped => new Command(async () =>
        {
            if (_configurationItem == null) return;

            var id = Guid.NewGuid().ToString();

            MessagingCenter.Subscribe<Customer>(this, id, messageSender =>
            {
                if (messageSender != null && !string.IsNullOrEmpty(messageSender.BusObRecId))
                {
                    _customer = messageSender;
                    // These setters write into the loaded item, which the check at the top of the
                    // command required before the list opened.
                    PrimaryUserRecID = _customer.BusObRecId;
                    PrimaryUserName = _customer.FullName;
                    PrimaryUserVIP = _customer.VIP;
                    OnPropertyChanged("PrimaryUserAvatarImage");
                    OnPropertyChanged("PrimaryUserEmail");
                    _configurationItemDataChanged = true;
                }

                MessagingCenter.Unsubscribe<Customer>(this, id);
            });

            await PopupNavigation.Instance.PushAsync(new CustomerList(id));
        });

        public ICommand UserTapped => new Command(async () =>
        {
            if (_configurationItem == null) return;

            var id = Guid.NewGuid().ToString();

            MessagingCenter.Subscribe<UserInfo>(this, id, messageSender =>
            {
                if (messageSender != null && !string.IsNullOrEmpty(messageSender.BusObRecId))
                {
                    _user = messageSender;
                    OwnedBy = _user.FullName;
                    OwnedByID = _user.BusObRecId;
                    // Picking a user also moves the item's team to that user's default team.
                    OwnedByTeamID = _user.DefaultTeamID;
                    OwnedByTeam = _user.DefaultTeamName;
                    OnPropertyChanged("UserAvatarImage");
                    OnPropertyChanged("OwnedByEmail");
                    _configurationItemDataChanged = true;
                }

                MessagingCenter.Unsubscribe<UserInfo>(this, id);
            });
            await PopupNavigation.Instance.PushAsync(new UserList(id));
        });

        /// <summary>
        /// Blanks the primary user, owner, team, friendly name and status, then drops the item
        /// itself. Every setter above writes into the item, so they must run before it is set to
        /// null.
        /// </summary>
        public ICommand Clear => new Command(() =>
        {
            try
            {
                if (_configurationItem == null) return;

                PrimaryUserRecID = string.Empty;
                PrimaryUserName = string.Empty;
                PrimaryUserVIP = null;
                // _customer and _user are nulled directly, which raises no notification; the
                // avatar and email properties are refreshed by hand below.
                _customer = null;

                OwnedBy = string.Empty;
                OwnedByID = string.Empty;
                OwnedByTeamID = string.Empty;
                OwnedByTeam = string.Empty;
                _user = null;

                FriendlyName = string.Empty;
                AssetStatus = string.Empty;
                StatusImageVisible = false;

                // From here the getters return fallbacks: names and status read "N/A", and
                // FriendlyName reads null.
                _configurationItem = null;
                // Marking the item as changed lets the next Save run past its first check; the
                // cleared (null) selection itself is not broadcast.
                _configurationItemChanged = true;


                OnPropertyChanged("PrimaryUserAvatarImage");
                OnPropertyChanged("UserAvatarImage");
                OnPropertyChanged("PrimaryUserEmail");
                OnPropertyChanged("OwnedByEmail");
                OnPropertyChanged(AssetStatus);
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Clearing Error", ex.Message);
            }
        });

        public ICommand Save => new Command(async () =>
        {
            // Does nothing when neither a field edit nor a new selection is pending.
            if (!_configurationItemDataChanged && !_configurationItemChanged) return;

            if (_configurationItemDataChanged && _configurationItem != null)
            {
                // The upload template is found by business-object id. SingleOrDefault throws if
                // several templates match, and a missing template leaves Fields null.
                var template = SqlDbBase.Instance.DatabaseConnection.Table<TemplateResponse>()
                    .SingleOrDefault(x => x.BusObId == _configurationItem.BusObId);

                var uploadModel = new BusinessObjectUploadModel
                {
                    BusObRecId = _configurationItem.BusObRecId,
                    BusObId = _configurationItem.BusObId,
                    Fields = template?.Fields
                };

                // Names are mapped from "N/A" back to empty because the getters substitute "N/A"
                // for empty values; the ids are sent unchanged.
                uploadModel.SetFieldInformation(PrimaryUserName != "N/A" ? PrimaryUserName : string.Empty,
                    "PrimaryUserName");
                uploadModel.SetFieldInformation(PrimaryUserRecID, "PrimaryUserRecID");
                uploadModel.SetFieldInformation(PrimaryUserVIP.ToString(), "PrimaryUserVIP");
                uploadModel.SetFieldInformation(OwnedBy != "N/A" ? OwnedBy : string.Empty, "OwnedBy");
                uploadModel.SetFieldInformation(OwnedByID, "OwnedByID");
                uploadModel.SetFieldInformation(OwnedByTeam != "N/A" ? OwnedByTeam : string.Empty, "OwnedByTeam");
                uploadModel.SetFieldInformation(OwnedByTeamID, "OwnedByTeamID");
                uploadModel.SetFieldInformation(AssetStatus, "AssetStatus");
                uploadModel.SetFieldInformation(FriendlyName, "FriendlyName");


                await new LanneviaUpload().UploadBusinessObject(uploadModel, null, null, _configurationItem)
                    .ConfigureAwait(false);
                // The edit flag is cleared only after the upload returns, so an upload that throws
                // leaves it set for the next Save.
                _configurationItemDataChanged = false;
            }

            if (_configurationItemChanged)
            {
                // The item may be null here after Clear; the messaging center takes no null
                // sender, so a cleared selection is not sent and the listeners keep their item.
                if (_configurationItem != null) MessagingCenter.Send(_configurationItem, "ConfigurationItemSelected");
                _configurationItemChanged = false;
            }
        });

        /// <summary>
        /// No match gives null, which the constructor checks; SingleOrDefault throws if two rows
        /// share the record id.
        /// </summary>
        private void GetConfigItem()
        {
            _configurationItem =
                SqlDbBase.Instance.DatabaseConnection.Table<ConfigurationItem>()
                    .SingleOrDefault(x => x.BusObRecId == _configItemRecId);
        }

        /// <summary>
        /// The lookup is keyed on the owner id already stored on the item; no match leaves _user
        /// null.
        /// </summary>
        private void GetUser()
        {
            _user = SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().SingleOrDefault(x =>
                x.BusObRecId == OwnedByID);
        }

        /// <summary>
        /// The lookup is keyed on the item's primary user id; no match leaves _customer null.
        /// </summary>
        private void GetCustomer()
        {
            _customer = SqlDbBase.Instance.DatabaseConnection.Table<Customer>()
                .SingleOrDefault(x => x.BusObRecId == PrimaryUserRecID);
        }

        #region Fields

        private string _searchText;
        private bool _statusImageVisible;


        /// <summary>
        /// Set when a different item, or none after Clear, has been chosen; Save broadcasts a
        /// non-null item and then resets the flag.
        /// </summary>
        private bool _configurationItemChanged;
        /// <summary>
        /// Set by edits to the loaded item's fields and reset after a search loads a new item or
        /// after Save uploads the edits.
        /// </summary>
        private bool _configurationItemDataChanged;

        #endregion
    }
}
