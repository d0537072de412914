/*
 * Builds a new work order in memory and backs the view used to fill it in and save it. When
 * constructed, it shows an activity popup and, on a background thread, finds the template for the
 * selected business object type in the local SQLite database, then seeds a ReadResponse with a
 * fresh record ID and the active user as owner. Nearly all properties read and write named fields
 * of that shared ReadResponse. The task-bar commands open selection popups and take their results
 * through one-shot MessagingCenter subscriptions. Save validates the required fields, stamps the
 * creation time and hands the record and any collected attachments to the uploader.
 */
using iService.Connector.Model;
using iService.Controls;
using iService.Enum;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.BusinessObjects.Major;
using iService.Resources;
using iService.Views.Attachment;
using iService.Views.ConfigurationItem;
using iService.Views.Customer;
using iService.Views.Popup;
using iService.Views.User;
using iService.Views.WorkOrder;
using iService.Views.WorkOrder.NewWorkOrder;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace iService.Models.ViewModels
{
    /// <summary>
    /// Most field-backed properties call ReadResponse without a null check, so they throw until
    /// SetNewWorkOrder has assigned it; only those written with ?. tolerate a missing record.
    /// </summary>
    public class NewWorkOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first use of the Attachments command, so it stays null if the user never
        /// opens the attachments view, and Save then passes null to the uploader.
        /// </summary>
        List<AttachmentsModel> _attachmentsModels;
        /// <summary>
        /// Holds the details view, which is assigned only once the record has been set up.
        /// </summary>
        ContentView _subPage;
        bool _closeVisible;
        /// <summary>
        /// Starts true, so the save button is shown by default, while the close button starts
        /// hidden.
        /// </summary>
        bool _saveVisible = true;
        /// <summary>
        /// The selected owner, taken from the local UserInfo table at setup or from the user
        /// picker; it feeds AvatarImage and the picker's initial selection.
        /// </summary>
        UserInfo _userInfo;

        public NewWorkOrderViewModel()
        {
            // Setup is queued on the main thread instead of awaited, so the constructor returns at
            // once and SubPage stays null until setup finishes.
            Device.BeginInvokeOnMainThread(async () => await SetNewWorkOrder());
        }

        /// <summary>
        /// Runs one setup pass: the popup is shown first, the database work then runs off the UI
        /// thread, and the finally block builds the details view and removes the popup even when an
        /// error occurs.
        /// </summary>
        async Task SetNewWorkOrder()
        {
            var page = new ActivityPopup();

            try
            {
                // The rest of this method, including the finally block that sets SubPage and
                // removes the popup, resumes on the main thread.
                await PopupNavigation.Instance.PushAsync(page, true);

                ActivityPopupViewModel.Instance.Message = AppResources.SettingUpNewWorkOrder + "...";

                using (var tokenSource = new CancellationTokenSource())
                {
                    var workTask = Task.Run(() =>
                    {
                        // The lookup key is the runtime type name of the object the user selected,
                        // so a type without a Summary row gets no template and setup stops here.
                        var pbo = SqlDbBase.Instance.DatabaseConnection.Table<Summary>().SingleOrDefault(x => x.Name == StaticData.Instance.UserSelectLanneviaObjects.GetType().Name)?.BusObId;
                        if (string.IsNullOrEmpty(pbo))
                        {
                            return;
                        }

                        // SingleOrDefault throws if more than one template shares this BusObId;
                        // the catch block then shows the error message.
                        var res = SqlDbBase.Instance.DatabaseConnection.Table<TemplateResponse>().SingleOrDefault(x => x.BusObId == pbo);
                        if (res == null)
                        {
                            return;
                        }

                        // The template's fields become the field set of the new record, and a new
                        // GUID serves as its record ID until it is uploaded.
                        ReadResponse = new ReadResponse
                        {
                            BusObId = pbo,
                            BusObRecId = Guid.NewGuid().ToString(),
                            Fields = res.Fields
                        };

                        // Copies the active user's name, record ID, default team and team ID into
                        // the four owner fields, so an unedited work order belongs to whoever
                        // created it.
                        ReadResponse.SetFieldInformation(ReadResponse: StaticData.Instance.ActiveUser.ReadFieldInformation(fieldname: "FullName"), fieldname: "OwnedBy");
                        ReadResponse.SetFieldInformation(ReadResponse: StaticData.Instance.ActiveUser.RecordId, fieldname: "OwnedByID");
                        ReadResponse.SetFieldInformation(ReadResponse: StaticData.Instance.ActiveUser.ReadFieldInformation(fieldname: "DefaultTeamName"), fieldname: "OwnedByTeam");
                        ReadResponse.SetFieldInformation(ReadResponse: StaticData.Instance.ActiveUser.ReadFieldInformation(fieldname: "DefaultTeamID"), fieldname: "OwnedByTeamID");
                        Status = "New";

                        // Loads the owner's UserInfo so the avatar and the user picker can start
                        // from the current owner.
                        _userInfo = SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().SingleOrDefault(x => x.BusObRecId == StaticData.Instance.ActiveUser.RecordId);

                        // Preselects the service whose public ID is "Facilities Management"; if
                        // none exists, both fields are set to null.
                        var service = SqlDbBase.Instance.DatabaseConnection.Table<Services>().SingleOrDefault(x => x.BusObPublicId == "Facilities Management");
                        Service = service?.BusObPublicId;
                        ServiceID = service?.BusObRecId;
                    }, tokenSource.Token);

                    if (await Task.WhenAny(workTask) != workTask)
                    {
                        tokenSource.Cancel();
                        workTask.Wait(tokenSource.Token);
                    }

                    await workTask;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookups, including one thrown inside the background task and
                // rethrown by the await, ends up here as a message box.
                Display.DisplayMessage(AppResources.LoginError, ex.Message, AppResources.OK);
            }
            finally
            {
                // If setup returned early or failed before the record was built, no details view
                // is created and the page shows no form.
                if (ReadResponse != null)
                {
                    SubPage = new NewWorkOrderDetails(this);
                }

                await PopupNavigation.Instance.RemovePageAsync(page, true);
            }
        }

        public string BusObPublicId => AppResources.NewWorkOrder;

        /// <summary>
        /// Raises change notification so the hosting page swaps in the details view when setup
        /// completes.
        /// </summary>
        public ContentView SubPage
        {
            get => _subPage;
            set
            {
                _subPage = value;
                OnPropertyChanged(propertyName: "SubPage");
            }
        }

        public string Category
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "Category");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "Category");
        }

        public string SubCategory
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "SubCategory");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "SubCategory");
        }

        /// <summary>
        /// Unlike Category and SubCategory, this setter raises a change notification, so bindings
        /// on the service name update when setup or a picker sets it.
        /// </summary>
        public string Service
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "Service");
            set
            {
                ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "Service");
                OnPropertyChanged(propertyName: "Service");
            }
        }

        public string ServiceID
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "ServiceID");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "ServiceID");
        }

        public bool SaveVisible
        {
            get => _saveVisible;
            set
            {
                _saveVisible = value;
                OnPropertyChanged(propertyName: "SaveVisible");
            }
        }

        public bool CloseVisible
        {
            get => _closeVisible;
            set
            {
                _closeVisible = value;
                OnPropertyChanged(propertyName: "CloseVisible");
            }
        }

        public string CostCenter
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "CostCenter");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "CostCenter");
        }

        public string Description
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "Description");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "Description");
        }

        public string Status
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "Status");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "Status");
        }

        public string Title
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "Title");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "Title");
        }

        /// <summary>
        /// Priority tolerates a missing record and notifies on change, so a classification update
        /// refreshes its binding.
        /// </summary>
        public string Priority
        {
            get => ReadResponse?.ReadFieldInformation(fieldname: "Priority");
            set
            {
                ReadResponse?.SetFieldInformation(ReadResponse: value, fieldname: "Priority");
                OnPropertyChanged(propertyName: "Priority");
            }
        }

        public string CustomerID
        {
            get => ReadResponse?.ReadFieldInformation(fieldname: "CustomerID");
            set => ReadResponse?.SetFieldInformation(ReadResponse: value, fieldname: "CustomerID");
        }

        public string CustomerTypeId
        {
            get => ReadResponse?.ReadFieldInformation(fieldname: "CustomerTypeId");
            set => ReadResponse?.SetFieldInformation(ReadResponse: value, fieldname: "CustomerTypeId");
        }

        public string WorkOrderType
        {
            get => ReadResponse?.ReadFieldInformation(fieldname: "WorkOrderType");
            set => ReadResponse?.SetFieldInformation(ReadResponse: value, fieldname: "WorkOrderType");
        }

        /// <summary>
        /// The four owner properties are set together by setup and by the user picker; OwnedBy,
        /// OwnedByID and OwnedByTeam notify, while OwnedByTeamID updates silently.
        /// </summary>
        public string OwnedBy
        {
            get => ReadResponse?.ReadFieldInformation(fieldname: "OwnedBy");
            set
            {
                ReadResponse?.SetFieldInformation(ReadResponse: value, fieldname: "OwnedBy");
                OnPropertyChanged(propertyName: "OwnedBy");
            }
        }

        public string OwnedByID
        {
            get => ReadResponse?.ReadFieldInformation(fieldname: "OwnedByID");
            set
            {
                ReadResponse?.SetFieldInformation(ReadResponse: value, fieldname: "OwnedByID");
                OnPropertyChanged(propertyName: "OwnedByID");
            }
        }

        public string OwnedByTeam
        {
            get => ReadResponse?.ReadFieldInformation(fieldname: "OwnedByTeam");
            set
            {
                ReadResponse?.SetFieldInformation(ReadResponse: value, fieldname: "OwnedByTeam");
                OnPropertyChanged(propertyName: "OwnedByTeam");
            }
        }

        public string OwnedByTeamID
        {
            get => ReadResponse?.ReadFieldInformation(fieldname: "OwnedByTeamID");
            set => ReadResponse?.SetFieldInformation(ReadResponse: value, fieldname: "OwnedByTeamID");
        }

        /// <summary>
        /// Falls back to the bundled no_image picture when no owner info is known or the user has
        /// no avatar.
        /// </summary>
        public ImageSource AvatarImage => _userInfo?.AvatarImage ?? new ImageResourceExtension { Source = "Resources.Images.General.no_image.jpg" }.ProvideValue();

        /// <summary>
        /// Returns a new command on every read; each run subscribes for a single UserSelected
        /// message and then opens the user picker.
        /// </summary>
        public ICommand User => new Command(async () =>
        {
            // The handler unsubscribes after its first message, even a null one, so each run takes
            // at most one selection.
            MessagingCenter.Subscribe<UserInfo>(this, "UserSelected", (messageSender) =>
            {
                if (messageSender != null)
                {
                    // A selected user replaces all four owner fields and the avatar, keeping name,
                    // ID and team consistent with one another.
                    _userInfo = messageSender;
                    OwnedBy = messageSender.FullName;
                    OwnedByID = messageSender.BusObRecId;
                    OwnedByTeam = messageSender.DefaultTeamName;
                    OwnedByTeamID = messageSender.DefaultTeamID;
                    OnPropertyChanged("AvatarImage");
                }

                MessagingCenter.Unsubscribe<UserInfo>(this, "UserSelected");
            });

            // The picker starts from the current owner's record ID and the current team so it can
            // show the existing choice.
            await PopupNavigation.Instance.PushAsync(new iService.Views.User.User(_userInfo?.BusObRecId, OwnedByTeamID, OwnedByTeam));
        });

        public string ConfigItemDisplayName
        {
            get => ReadResponse?.ReadFieldInformation(fieldname: "ConfigItemDisplayName");
            set => ReadResponse?.SetFieldInformation(ReadResponse: value, fieldname: "ConfigItemDisplayName");
        }

        /// <summary>
        /// Each read builds a fresh row of four task-bar buttons: customer, classification,
        /// configuration item and attachments.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                var customer = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Taskbar.customer.svg",
                        ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {
                        // A selected customer sets both the customer ID and its customer type ID;
                        // a null message leaves them unchanged.
                        MessagingCenter.Subscribe<iService.Models.BusinessObjects.Major.Customer>(this, "CustomerSelected", (messageSender) =>
                        {
                            if (messageSender != null)
                            {
                                CustomerID = messageSender.BusObRecId;
                                CustomerTypeId = messageSender.CustomerTypeID;
                            }

                            MessagingCenter.Unsubscribe<object>(this, "CustomerSelected");
                        });

                        // The customer view gets the current customer ID and the record itself, so
                        // it can show the existing choice.
                        await PopupNavigation.Instance.PushAsync(new BasePopUpPage(header: "Customer", subPage: new iService.Views.Customer.Customer(CustomerID, ReadResponse)));
                    }),
                    Label = AppResources.Customer
                };

                var classification = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Taskbar.classification.svg",
                        ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {
                        // The classification page is created before subscribing so the handler can
                        // close this same instance once a result arrives.
                        var page = new WorkOrderClassification(ReadResponse);

                        MessagingCenter.Subscribe<ReadResponse>(this, "ClassificationChanged", (messageSender) =>
                        {
                            if (messageSender != null)
                            {
                                // Nine classification fields are copied straight into the record
                                // with no change notification; Priority and WorkOrderType then go
                                // through their properties, so only Priority raises a
                                // notification.
                                ReadResponse.SetFieldInformation(ReadResponse: messageSender.ReadFieldInformation(fieldname: "ServiceID"), fieldname: "ServiceID");
                                ReadResponse.SetFieldInformation(ReadResponse: messageSender.ReadFieldInformation(fieldname: "Service"), fieldname: "Service");
                                ReadResponse.SetFieldInformation(ReadResponse: messageSender.ReadFieldInformation(fieldname: "Category"), fieldname: "Category");
                                ReadResponse.SetFieldInformation(ReadResponse: messageSender.ReadFieldInformation(fieldname: "SubCategory"), fieldname: "SubCategory");
                                ReadResponse.SetFieldInformation(ReadResponse: messageSender.ReadFieldInformation(fieldname: "SubCategoryID"), fieldname: "SubCategoryID");
                                ReadResponse.SetFieldInformation(ReadResponse: messageSender.ReadFieldInformation(fieldname: "Impact"), fieldname: "Impact");
                                ReadResponse.SetFieldInformation(ReadResponse: messageSender.ReadFieldInformation(fieldname: "Urgency"), fieldname: "Urgency");
                                ReadResponse.SetFieldInformation(ReadResponse: messageSender.ReadFieldInformation(fieldname: "CallSource"), fieldname: "CallSource");
                                ReadResponse.SetFieldInformation(ReadResponse: messageSender.ReadFieldInformation(fieldname: "CostCenter"), fieldname: "CostCenter");

                                Priority = messageSender.ReadFieldInformation(fieldname: "Priority");
                                WorkOrderType = messageSender.ReadFieldInformation(fieldname: "WorkOrderType");
                                OnPropertyChanged("AvatarImage");
                            }

                            // Each classification session ends after one message: the subscription
                            // is dropped and the page is closed, whether or not the result was
                            // null.
                            MessagingCenter.Unsubscribe<ReadResponse>(this, "ClassificationChanged");
                            PopupNavigation.Instance.RemovePageAsync(page, true);
                        });

                        await PopupNavigation.Instance.PushAsync(page);
                    }),
                    Label = AppResources.Classification
                };

                var configItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Taskbar.config.svg",
                        ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(async () =>
                    {
                        MessagingCenter.Subscribe<iService.Models.BusinessObjects.Major.ConfigurationItem>(this, "ConfigurationItemSelected", (messageSender) =>
                        {
                            if (messageSender != null)
                            {
                                // A selected configuration item fills the record ID, display name,
                                // type name and type ID together.
                                ConfigItemRecID = messageSender.BusObRecId;
                                ConfigItemDisplayName = messageSender.FriendlyName;
                                ConfigItemType = messageSender.ConfigurationItemTypeName;
                                ConfigItemTypeID = messageSender.ConfigurationItemTypeID;
                            }

                            MessagingCenter.Unsubscribe<iService.Models.BusinessObjects.Major.ConfigurationItem>(this, "ConfigurationItemSelected");
                        });

                        // The picker opens with the current configuration item ID so the existing
                        // selection can be shown.
                        await PopupNavigation.Instance.PushAsync(new CMDBPopUp(new CmdbPopUpViewModel(ConfigItemRecID)));
                    }),
                    Label = AppResources.ConfigItem
                };

                var attachment = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Taskbar.attachment.svg",
                        ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = Attachments,
                    Label = AppResources.Attachments
                };

                return new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = { customer, classification, configItem, attachment }
                };
            }
        }

        /// <summary>
        /// Opens the attachments view over the same list the record will upload, so attachments
        /// gathered here are sent when the work order is saved.
        /// </summary>
        public ICommand Attachments => new Command(async () =>
        {
            if (_attachmentsModels == null)
            {
                _attachmentsModels = new List<AttachmentsModel>();
            }

            // Each attachment added while the view is open is taken; opening the attachments
            // view again replaces this subscription.
            MessagingCenter.Unsubscribe<AttachmentsModel>(this, "AttachmentAdded");
            MessagingCenter.Subscribe<AttachmentsModel>(this, "AttachmentAdded", (messageSender) =>
            {
                if (messageSender != null)
                {
                    // Each new attachment goes into the shared list and is confirmed to the user
                    // with a message box.
                    _attachmentsModels.Add(messageSender);
                    Display.DisplayMessage(header: AppResources.AttachementAdded, body: AppResources.AttachementAddedToTheList, ok: AppResources.OK);
                }
            });

            await PopupNavigation.Instance.PushAsync(new BasePopUpPage(header: "Attachments", subPage: new iService.Views.Attachment.Attachments(ReadResponse, _attachmentsModels)));
        });

        public string CallSource
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "CallSource");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "CallSource");
        }

        public string ConfigItemType
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "ConfigItemType");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "ConfigItemType");
        }

        public string ConfigItemRecID
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "ConfigItemRecID");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "ConfigItemRecID");
        }

        public string ConfigItemTypeID
        {
            get => ReadResponse.ReadFieldInformation(fieldname: "ConfigItemTypeID");
            set => ReadResponse.SetFieldInformation(ReadResponse: value, fieldname: "ConfigItemTypeID");
        }

        /// <summary>
        /// Nothing is sent unless all required fields are present; CheckValues has already told the
        /// user what is missing.
        /// </summary>
        public ICommand Save => new Command(async () =>
        {
            if (!CheckValues())
            {
                return;
            }

            // The creation time is stamped just before the upload so it reflects the save, not
            // when the form was opened.
            CreatedDateTime = DateTime.Now;

            // UploadType.New builds the upload model for the new record from its fields and its
            // GUID.
            var upload = LanneviaUpload.CreateBusinessObjectUploadModel(readResponse: ReadResponse, uploadType: UploadType.New);

            // The attachment list may still be null if the attachments view was never opened.
            await new LanneviaUpload().UploadBusinessObject(upload, null, _attachmentsModels);

            // After the upload, the app returns to the work order main screen.
            StaticData.Instance.SetMainScreen("WorkOrder", false, true);
        });

        /// <summary>
        /// The timestamp is stored as text in the record, formatted and parsed with the service's
        /// configured culture, so reading and writing must use the same culture.
        /// </summary>
        public DateTime CreatedDateTime
        {
            get
            {
                // An empty field or text that does not parse yields default(DateTime),
                // DateTime.MinValue, instead of an exception.
                if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation(fieldname: "CreatedDateTime")))
                {
                    if (!DateTime.TryParse(ReadResponse?.ReadFieldInformation(fieldname: "CreatedDateTime"), provider: CultureInfo.GetCultureInfo(name: StaticData.Instance.ActiveServiceInfo.CsmCulture), styles: DateTimeStyles.RoundtripKind, out DateTime result))
                    {
                        return default;
                    }

                    return result;
                }

                return default;
            }
            set
            {
                // ToString with only a provider uses that culture's general date and time pattern,
                // which keeps whole seconds but drops any fraction of a second.
                ReadResponse?.SetFieldInformation(ReadResponse: value.ToString(provider: CultureInfo.GetCultureInfo(name: StaticData.Instance.ActiveServiceInfo.CsmCulture)), fieldname: "CreatedDateTime");
                OnPropertyChanged("CreatedDateTime");
            }
        }

        /// <summary>
        /// Collects the label of each missing required field; returns true when none are missing
        /// and otherwise shows one message that lists them all.
        /// </summary>
        bool CheckValues()
        {
            var message = new List<string>();

            // The owner counts as present when a team ID is set, whatever the owner name field
            // holds.
            if (string.IsNullOrEmpty(OwnedByTeamID))
            {
                message.Add(item: "Owner");
            }

            if (string.IsNullOrEmpty(CustomerID))
            {
                message.Add(item: "Customer");
            }

            if (string.IsNullOrEmpty(CallSource))
            {
                message.Add(item: "Call Source");
            }

            if (string.IsNullOrEmpty(Title))
            {
                message.Add(item: "Title");
            }

            if (string.IsNullOrEmpty(Description))
            {
                message.Add(item: "Description");
            }

            if (string.IsNullOrEmpty(Priority))
            {
                message.Add(item: "Priority");
            }

            if (string.IsNullOrEmpty(CostCenter))
            {
                message.Add(item: "CostCenter");
            }

            // Service is read straight from the record here, unlike the other checks, which go
            // through their properties.
            if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation(fieldname: "Service")))
            {
                message.Add(item: "Service");
            }

            // Sub Category is required only when a category is set, no subcategory is chosen, and
            // the local IncidentSubCategory table has at least one entry for that category.
            if (!string.IsNullOrEmpty(ReadResponse.ReadFieldInformation(fieldname: "Category")))
            {
                var category = ReadResponse.ReadFieldInformation(fieldname: "Category");
                if (string.IsNullOrEmpty(SubCategory))
                {
                    var subCategoryCheck = SqlDbBase.Instance.DatabaseConnection.Table<IncidentSubCategory>().Where(x => x.Category == category).Any();
                    if (subCategoryCheck)
                    {
                        message.Add(item: "Sub Category");
                    }
                }
            }

            if (!message.Any())
            {
                return true;
            }

            // Each label is appended after a line break, so missing Title and Priority give
            // "\nTitle\nPriority" and every name appears on its own line below the header text.
            var result = message.Aggregate(string.Empty, (current, item) => current + "\n" + item);
            Display.DisplayMessage(header: AppResources.MissingFields, body: AppResources.TheFollowingField + " " + result, ok: AppResources.OK);

            return false;
        }
    }
}
