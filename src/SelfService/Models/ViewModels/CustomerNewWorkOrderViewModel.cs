/*
 * Builds a new customer work order in memory, lets the user fill it in, and saves it together with
 * any collected attachments. The constructor schedules SetNewWorkOrder on the main thread. Under
 * an activity popup, it reads the blank template of the customer-selected object type into
 * ReadResponse, presets priority, call source and customer fields, loads teams, and searches
 * IncidentSubCategory records of the Facilities Management service. The details sub page is
 * created only once ReadResponse exists, and its bound field properties read and write straight
 * into ReadResponse's fields. OpenSubCategory offers the search rows as a pick list and copies the
 * chosen row's category, service and owning team; Save validates, sends the dirty fields, then
 * uploads attachments against the new record id.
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
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views;
using iService.Views.Attachment;
using iService.Views.ConfigurationItem;
using iService.Views.Popup;
using iService.Controls;
using iService.Models.ViewCells;
using iService.SelfService.Views.WorkOrder.NewWorkOrder;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerNewWorkOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// Attachments collected through the attachments taskbar item; the list is created on the
        /// first tap of that item and its entries are uploaded by Save once the record exists.
        /// </summary>
        private List<AttachmentsModel> _attachmentsModels;
        private ContentView _subPage;
        private bool _closeVisible;
        private bool _saveVisible = true;
        /// <summary>
        /// IncidentSubCategory rows found during setup and the only source of the OpenSubCategory
        /// pick list; stays null if any setup lookup returned null before the search ran.
        /// </summary>
        private SearchResultsResponse _searchResultsResponse;
        /// <summary>
        /// Teams loaded during setup, used to pick the owning team when a subcategory is chosen.
        /// </summary>
        private TeamsV2Response _teams;


        public CustomerNewWorkOrderViewModel()
        {
            // Setup is queued on the main thread, so the constructor returns before ReadResponse
            // is filled and bindings may first see it as null.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await SetNewWorkOrder();
            });
        }
        private async Task SetNewWorkOrder()
        {
            ActivityPopup page = new();
            try
            {
                // Add the page to the navigation stack
                await PopupNavigation.Instance.PushAsync(page, true);
                ActivityPopupViewModel.Instance.Message = $"{AppResources.SettingUpNewWorkOrder}...";

                using CancellationTokenSource tokenSource = new();

                // The server calls run on a worker thread so the UI can keep showing the activity
                // popup while they block.
                Task task = Task.Run(() =>
                {
                    // Looks up the type summary by the runtime class name of the customer-selected
                    // object, so the template matches whatever object type is currently selected.
                    Summary founds = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name, true);
                    // Each null lookup ends the worker early, but whatever was assigned before it
                    // stays, so ReadResponse can exist without teams or search results.
                    if (founds == null)
                    {
                        return;
                    }

                    // Asking for all and required fields gives the full blank field list that the
                    // new record is edited in.
                    TemplateRequest templateRequest = new(busObId: founds.BusObId, includeAll: true, includeRequired: true);
                    TemplateResponse responseTest = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectTemplateV1(templateRequest);
                    if (responseTest == null)
                    {
                        return;
                    }

                    // ReadResponse holds the template fields for the new record; every field
                    // property below reads from and writes to it.
                    ReadResponse = new ReadResponse
                    {
                        BusObId = founds.BusObId,
                        Fields = responseTest.Fields
                    };

                    _teams = LanneviaTeamsApi.Instance.TeamsGetTeamsV2Async(true);

                    founds = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Service");
                    if (founds == null)
                    {
                        return;
                    }

                    // The Service schema result only gates the steps below: a null result ends
                    // setup before the default fields are set.
                    SchemaResponse responseSchemaBoTest = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(founds.BusObId, false, true);
                    if (responseSchemaBoTest == null)
                    {
                        return;
                    }
                    // Defaults for every new order: priority Low, call source Portal, and the
                    // active customer's full name, record id and type id.
                    ReadResponse.SetFieldInformation("Low", "Priority");
                    ReadResponse.SetFieldInformation("Portal", "CallSource");
                    ReadResponse.SetFieldInformation(StaticData.Instance.ActiveCustomer.ReadFieldInformation("FullName"), "CustomerDisplayName");
                    ReadResponse.SetFieldInformation(StaticData.Instance.ActiveCustomer.BusObRecId, "CustomerID");
                    ReadResponse.SetFieldInformation(StaticData.Instance.ActiveCustomer.BusObId, "CustomerTypeId");

                    founds = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("IncidentSubCategory");
                    if (founds == null)
                    {
                        return;
                    }

                    SchemaResponse responseSchemaBoTest1 = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(founds.BusObId, false, true);
                    if (responseSchemaBoTest1 == null)
                    {
                        return;
                    }

                    // Matches subcategory records whose Service field equals Facilities
                    // Management; SingleOrDefault gives a null FieldId when the schema has no
                    // field named Service and throws when it has more than one.
                    FilterInfo filterInfo = new()
                    {
                        FieldId = responseSchemaBoTest1.FieldDefinitions.SingleOrDefault(x => x.Name == "Service")?.FieldId,
                        Operator = "eq",
                        Value = "Facilities Management"
                    };

                    SearchResultsRequest searchResultsRequest = new()
                    {
                        BusObId = founds.BusObId,
                        IncludeAllFields = true,
                        IncludeSchema = false,
                        Filters = new List<FilterInfo> { filterInfo }
                    };

                    _searchResultsResponse = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, true);
                }, tokenSource.Token);

                if (await Task.WhenAny(task) != task)
                {
                    // Our Task is not finished yet
                    tokenSource.Cancel(); // We cancel it
                    task.Wait(tokenSource.Token); // Pass the Cancellation token so the task is really cancelled
                }
            }
            catch (Exception e)
            {
                // Any exception caught here is shown with its message under the login-error title;
                // setup is not retried.
                Display.DisplayMessage(AppResources.LoginError, e.Message, AppResources.OK);
            }
            finally
            {
                // The details page binds to properties that dereference ReadResponse, so it is
                // created only when the template was read, even after an error.
                if (ReadResponse != null)
                {
                    SubPage = new CustomerNewWorkOrderDetails(this);
                }

                // The activity popup is removed on every path, including failure.
                await PopupNavigation.Instance.RemovePageAsync(page, true);
            }
        }

        public string BusObPublicId => AppResources.NewWorkOrder;

        public ContentView SubPage
        {
            get => _subPage;
            set
            {
                _subPage = value;
                OnPropertyChanged(nameof(SubPage));
            }
        }

        public string Category
        {
            get => ReadResponse.ReadFieldInformation("Category");
            set => ReadResponse.SetFieldInformation(value, "Category");
        }

        public string SubCategory
        {
            get
            {
                // Returns the select-category prompt until a subcategory is stored, so the picker
                // always has text; while ReadResponse is still null the check sees null and the
                // prompt is returned.
                return !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("SubCategory"))
                    ? ReadResponse?.ReadFieldInformation("SubCategory")
                    : AppResources.SelectCategory;
            }
            set
            {
                ReadResponse?.SetFieldInformation(value, "SubCategory");
                OnPropertyChanged(nameof(SubCategory));
            }
        }


        /// <summary>
        /// Validation runs on the UI thread before any popup opens; the worker then saves and
        /// uploads, and the finally block alone decides what the user is told on success.
        /// </summary>
        public ICommand Save => new Command(async () =>
        {
            if (!CheckValues())
            {
                return;
            }

            ActivityPopup page = new();

            SaveResponse saveResponse = null;
            try
            {
                // Add the page to the navigation stack
                await PopupNavigation.Instance.PushAsync(page, true);
                ActivityPopupViewModel.Instance.Message = $"{AppResources.Uploading} {AppResources.New} {StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name}...";

                using CancellationTokenSource tokenSource = new();

                Task task = Task.Run(() =>
                {
                    // Empty record id and public id, with Persist true, ask the server to create a
                    // new record from the template's business object id.
                    SaveRequest saveRequest = new()
                    {
                        BusObId = ReadResponse.BusObId,
                        Fields = ReadResponse.Fields,
                        CacheKey = null,
                        CacheScope = null,
                        Persist = true,
                        BusObRecId = string.Empty,
                        BusObPublicId = string.Empty
                    };

                    // Only fields whose Dirty flag is explicitly false are dropped; a null flag
                    // still counts, so such fields are sent.
                    saveRequest.Fields = saveRequest.Fields.Where(field => field.Dirty != false).ToList();

                    saveResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(saveRequest, true);
                    // A response with HasError true stops before the uploads, so no attachment is
                    // posted to a failed record; a null HasError is handled like success.
                    if (saveResponse?.HasError != null)
                    {
                        if ((bool)saveResponse.HasError)
                        {
                            return;
                        }
                    }

                    // One upload request per attachment, in the order they were added, each
                    // against the record id returned by the save.
                    foreach (AttachmentsModel attachmentsModel in _attachmentsModels)
                    {
                        LanneviaBusinessObjectApi.Instance.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(attachmentsModel.Body, attachmentsModel.FileName, attachmentsModel.BusObId, saveResponse?.BusObRecId, attachmentsModel.Offset, attachmentsModel.TotalSize, attachmentsModel.AttachmentId, attachmentsModel.DisplayText, true);
                    }
                }, tokenSource.Token);

                if (await Task.WhenAny(task) != task)
                {
                    // Our Task is not finished yet
                    tokenSource.Cancel(); // We cancel it
                    task.Wait(tokenSource.Token); // Pass the Cancellation token so the task is really cancelled
                }
            }
            catch (Exception ex)
            {
                // Errors are shown under the attention title; the Save button stays visible so the
                // user can try again.
                Display.DisplayMessage(AppResources.Attention, ex.Message, AppResources.OK);
            }
            finally
            {
                // Only a response without an error counts as completed here.
                if (saveResponse != null && saveResponse.HasError != true)
                {
                    // Only here does the screen swap Save for Close, so a failed or refused save
                    // leaves Save available.
                    Display.DisplayMessage(AppResources.Completed, $"Workorder {saveResponse.BusObPublicId} {AppResources.SuccessfullyUploadedToLannevia}", AppResources.OK);
                    SaveVisible = false;
                    CloseVisible = true;
                }
                await PopupNavigation.Instance.RemovePageAsync(page, true);
            }
        });

        /// <summary>
        /// Builds the pick list from the setup search and opens it; does nothing when no search
        /// results were stored.
        /// </summary>
        public ICommand OpenSubCategory => new Command(async () =>
        {
            // A fresh message id per opening ties the list page's reply to this subscription only.
            var id = Guid.NewGuid().ToString();
            if (_searchResultsResponse == null)
            {
                return;
            }

            List<LookupTableListItem> ltListItems = new();

            foreach (ReadResponse response in _searchResultsResponse.BusinessObjects)
            {
                // Each row carries category, default team, service and service record id in
                // Variable1 to Variable4, so the reply handler can fill the order without another
                // lookup.
                ltListItems.Add(new LookupTableListItem
                {
                    LookupTableItem = response.ReadFieldInformation("Subcategory"),
                    LookupTableItemID = response.ReadFieldInformation("RecID"),
                    Variable1 = response.ReadFieldInformation("Category"),
                    Variable2 = response.ReadFieldInformation("TeamDefault"),
                    Variable3 = response.ReadFieldInformation("Service"),
                    Variable4 = response.ReadFieldInformation("ServiceRecID"),
                });
            }

            // The list page sends the chosen item under the id; a null sender leaves the fields
            // unchanged, and either way the subscription is removed after the first message.
            MessagingCenter.Subscribe<Object>(this, id, (MessageSender) =>
            {
                if (MessageSender != null)
                {
                    SubCategory = ((LookupTableListItem)MessageSender).LookupTableItem;
                    Category = ((LookupTableListItem)MessageSender).Variable1;
                    Service = ((LookupTableListItem)MessageSender).Variable3;
                    ServiceID = ((LookupTableListItem)MessageSender).Variable4;
                    // The owning team is the team named like the chosen service; if none matches,
                    // Facilities Dispatch is used, and if neither exists both team fields are set
                    // to null. E.g. service HVAC with no team of that name gives Facilities
                    // Dispatch.
                    Team s = _teams?.Teams.SingleOrDefault(x => x.TeamName == ((LookupTableListItem)MessageSender).Variable3) ?? _teams?.Teams.SingleOrDefault(x => x.TeamName == "Facilities Dispatch");
                    ReadResponse.SetFieldInformation(s?.TeamName, "OwnedByTeam");
                    ReadResponse.SetFieldInformation(s?.TeamId, "OwnedByTeamID");
                }

                MessagingCenter.Unsubscribe<Object>(this, id);
            });


            // Add the page to the navigation stack
            await PopupNavigation.Instance.PushAsync(new BasePopUpPage(@"Select Service", new ListViewPage(new LookupTableViewCell(), ltListItems, id, "LookupTableItem")), true);
        });

        /// <summary>
        /// Title, Description and Category must all be non-empty; the names of the missing ones are
        /// gathered into a single message.
        /// </summary>
        private bool CheckValues()
        {
            List<string> missingChecks = new();
            if (string.IsNullOrEmpty(Title))
            {
                missingChecks.Add("Title");
            }

            if (string.IsNullOrEmpty(Description))
            {
                missingChecks.Add("Description");
            }

            if (string.IsNullOrEmpty(Category))
            {
                missingChecks.Add("Category");
            }

            if (!missingChecks.Any())
            {
                return true;
            }

            // E.g. missing Title and Category gives "\nTitle\nCategory", so each name starts its
            // own line after the prompt text.
            string result = missingChecks.Aggregate(string.Empty, (current, item) => current + "\n" + item);

            Display.DisplayMessage(AppResources.MissingFields, AppResources.TheFollowingField + " " + result, AppResources.OK);
            return false;
        }

        public string Service
        {
            get => ReadResponse.ReadFieldInformation("Service");
            set
            {
                ReadResponse.SetFieldInformation(value, "Service");
                OnPropertyChanged(nameof(Service));
            }
        }

        /// <summary>
        /// Unlike Service, setting ServiceID raises no change notification.
        /// </summary>
        public string ServiceID
        {
            get => ReadResponse.ReadFieldInformation("ServiceID");
            set
            {
                ReadResponse.SetFieldInformation(value, "ServiceID");
            }
        }

        /// <summary>
        /// Starts true; a successful save sets it false and sets CloseVisible true.
        /// </summary>
        public bool SaveVisible
        {
            get => _saveVisible;
            set
            {
                _saveVisible = value;
                OnPropertyChanged(nameof(SaveVisible));
            }
        }

        public bool CloseVisible
        {
            get => _closeVisible;
            set
            {
                _closeVisible = value;
                OnPropertyChanged(nameof(CloseVisible));
            }
        }

        public string CostCenter
        {
            get => ReadResponse.ReadFieldInformation("CostCenter");
            set => ReadResponse.SetFieldInformation(value, "CostCenter");
        }

        public string Description
        {
            get => ReadResponse.ReadFieldInformation("Description");
            set => ReadResponse.SetFieldInformation(value, "Description");
        }

        public string Title
        {
            get => ReadResponse.ReadFieldInformation("Title");
            set => ReadResponse.SetFieldInformation(value, "Title");
        }

        /// <summary>
        /// Each read builds a new layout with two new taskbar items and new commands.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                TaskBarItem configurationTaskBarItem = new()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TapCommand = new Command(async () =>
                    {
                        // The popup is handed the configuration item record id currently stored in
                        // the order.
                        CMDBPopUp page = new(new CustomerCmdbPopUpViewModel(ConfigItemRecID));
                        // One selection is taken per opening: the handler stores the item's record
                        // id, display name, type and type id, then unsubscribes and closes the
                        // popup even when the sender is null.
                        MessagingCenter.Subscribe<ConfigurationItem>(this, "ConfigurationItemSelected", messageSender =>
                        {
                            if (messageSender != null)
                            {
                                ConfigItemRecID = messageSender.BusObRecId;
                                ReadResponse.SetFieldInformation(messageSender.FriendlyName, "ConfigItemDisplayName");
                                ConfigItemType = messageSender.ConfigurationItemTypeName;
                                ConfigItemTypeID = messageSender.ConfigurationItemTypeID;
                            }

                            MessagingCenter.Unsubscribe<ConfigurationItem>(this, "ConfigurationItemSelected");

                            PopupNavigation.Instance.RemovePageAsync(page, true);
                        });
                        await PopupNavigation.Instance.PushAsync(page, true);
                    }),

                    Label = AppResources.ConfigItem,
                    Source = new SvgImageResourceExtension { Source = @"Resources.Images.Incident.Taskbar.config.svg", ImageColor = (Color)Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                };

                TaskBarItem attachmentsTaskBarItem = new()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TapCommand = new Command(async () =>
                    {
                        // The list is created once and kept, so attachments added in earlier
                        // openings are still uploaded by Save.
                        if (_attachmentsModels == null)
                        {
                            _attachmentsModels = new List<AttachmentsModel>();
                        }
                        // Each attachment added while the view is open is taken; the next
                        // opening replaces this subscription.
                        MessagingCenter.Unsubscribe<AttachmentsModel>(this, "AttachmentAdded");
                        MessagingCenter.Subscribe<AttachmentsModel>(this, "AttachmentAdded", messageSender =>
                        {
                            if (messageSender != null)
                            {
                                _attachmentsModels.Add(messageSender);
                                Display.DisplayMessage(AppResources.AttachementAdded, AppResources.AttachementAddedToTheList, AppResources.OK);
                            }
                        });

                        // The attachments view gets the same list instance that the subscription
                        // fills.
                        await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Attachments", new Attachments(ReadResponse, _attachmentsModels)), true);
                    }),

                    Label = AppResources.Attachments,
                    Source = new SvgImageResourceExtension { Source = @"Resources.Images.Incident.Taskbar.attachment.svg", ImageColor = (Color)Application.Current.Resources["ElementBackground"] }.ProvideValue(),
                };

                StackLayout mainLayout = new()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        configurationTaskBarItem,
                        attachmentsTaskBarItem,
                    }
                };
                return mainLayout;
            }
        }

        public string ConfigItemType
        {
            get => ReadResponse.ReadFieldInformation("ConfigItemType");
            set => ReadResponse.SetFieldInformation(value, "ConfigItemType");
        }

        public string ConfigItemRecID
        {
            get => ReadResponse.ReadFieldInformation("ConfigItemRecID");
            set => ReadResponse.SetFieldInformation(value, "ConfigItemRecID");
        }

        public string ConfigItemTypeID
        {
            get => ReadResponse.ReadFieldInformation("ConfigItemTypeID");
            set => ReadResponse.SetFieldInformation(value, "ConfigItemTypeID");
        }

        public ICommand Close => new Command(() =>
        {
            // Returns to the main screen of the customer-selected object type.
            StaticData.Instance.SetMainScreen(StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name, false, true);
        });
    }
}
