/*
 * Runs the self-service screen where a customer files a new incident. The constructor queues a
 * setup step on the main thread. That step loads the incident template on a background task, fills
 * default and customer fields into ReadResponse, loads the list of services (falling back to an
 * embedded JSON file), and then shows the details subview. The bound properties read and write
 * named fields of ReadResponse, while the task bar items and OpenService open popups and receive
 * the user's choice through MessagingCenter. Save checks three required fields, saves the record,
 * uploads the attachments collected on this screen against the new record id, and hides itself
 * after a save without error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewCells;
using iService.Models.ViewModels;
using iService.Resources;
using iService.SelfService.Views.Incident.NewIncident;
using iService.Views.Attachment;
using iService.Views.ConfigurationItem;
using iService.Views.Popup;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Task = System.Threading.Tasks.Task;

namespace iService.SelfService.Models.ViewModels
{
    /// <summary>
    /// View model for a customer's new incident, bound to the new incident view and passed as the
    /// binding context of the CustomerNewIncidentDetails subview created once setup has built
    /// ReadResponse.
    /// </summary>
    public class CustomerNewIncidentViewModel
        : ViewModelBase

    {
        /// <summary>
        /// Attachments chosen on this screen, in the order their AttachmentAdded messages arrived.
        /// The list is created on the first tap of the attachments item, and Save uploads each
        /// entry after the incident exists. While it is still null, Save uploads nothing.
        /// </summary>
        private List<AttachmentsModel> _attachmentsModels;
        /// <summary>
        /// Backing field for SubPage; it stays null until setup has produced a ReadResponse.
        /// </summary>
        private ContentView            _subPage;
        /// <summary>
        /// Service records offered by OpenService. Setup fills this from an ad hoc search or from
        /// the embedded lookup file, and it is null until that point, so OpenService does nothing
        /// before then.
        /// </summary>
        private SearchResultsResponse  _services;
        /// <summary>
        /// Backing field for SaveVisible. It is set to true in the constructor and to false after a
        /// save without error.
        /// </summary>
        private bool                   _saveVisible;

        /// <summary>
        /// Title text for the screen; this is the localized "new incident" caption rather than a
        /// record id, because the record has no public id until it is saved.
        /// </summary>
        public string BusObPublicId
            => AppResources.NewIncident;

        /// <summary>
        /// The content shown under the header. Setup assigns it once, with a
        /// CustomerNewIncidentDetails built on this view model, and raises PropertyChanged so the
        /// bound view swaps it in.
        /// </summary>
        public ContentView SubPage
        {
            get => _subPage;
            set
            {
                _subPage = value;
                OnPropertyChanged(nameof(SubPage));
            }
        }

        /// <summary>
        /// Setup is queued rather than awaited, so the constructor returns before any template
        /// exists. ReadResponse and SubPage are filled in later, once the queued work finishes on
        /// the main thread.
        /// </summary>
        public CustomerNewIncidentViewModel()
        {
            // Running setup on the main thread lets it push the busy popup and later assign
            // SubPage, both of which touch the UI; the network calls themselves are moved off that
            // thread inside SetNewIncident.
            Device.BeginInvokeOnMainThread
            (
             async () =>
             {
                 await SetNewIncident();
             }
            );

            // Save is shown from the start; the Save command's own check and the later false value
            // are what control submitting.
            SaveVisible = true;
        }

        /// <summary>
        /// Builds the blank incident. It looks up the business object for the selected customer
        /// object type, fetches its template with all and required fields, wraps the template
        /// fields in a new ReadResponse and fills defaults and customer links, then loads the
        /// service list. An exception anywhere in the background work surfaces through the awaited
        /// task and is shown in a message; the popup is removed on every path.
        /// </summary>
        private async Task SetNewIncident()
        {
            // One popup instance is kept so the finally block can remove exactly the page that was
            // pushed.
            ActivityPopup page = new ActivityPopup();

            try
            {
                // The lookups below are run through Task.Run, so the busy popup stays responsive
                // while the template loads.
                await PopupNavigation.Instance.PushAsync(page);

                // The busy popup shows this text through the shared ActivityPopupViewModel
                // instance, so it replaces whatever message the previous activity left there.
                ActivityPopupViewModel.Instance.Message =
                    $"{AppResources.SettingUpNewIncident}...";

                using (CancellationTokenSource tokenSource = new CancellationTokenSource())
                {
                    Task task = Task.Run(() =>
                                         {
                                             // The business object is looked up by the runtime
                                             // type name of the currently selected object kind in
                                             // StaticData, so the same screen follows whichever
                                             // object type is selected there.
                                             iService.Connector.Model.Summary customerAssistanceSummary =
                                                 LanneviaBusinessObjectApi.Instance
                                                                          .BusinessObjectGetBusinessObjectSummaryByNameV1(StaticData.Instance.CustomerSelectLanneviaObjects.GetType()
                                                                                                                                   .Name, true);

                                             // With no summary there is nothing to build;
                                             // returning leaves ReadResponse untouched, so the
                                             // finally block creates no SubPage and the screen
                                             // stays empty apart from the removed popup.
                                             if (customerAssistanceSummary == null)
                                             {
                                                 return;
                                             }

                                             // The constructor arguments are all null and only the
                                             // object id and the two include flags are set, so the
                                             // template comes back with every field of the object,
                                             // required ones included.
                                             TemplateRequest request = new TemplateRequest
                                                                       (null, null, null, null, null)
                                                                       {
                                                                           BusObId        = customerAssistanceSummary.BusObId,
                                                                           IncludeAll     = true,
                                                                           IncludeRequired = true
                                                                       };

                                             TemplateResponse response =
                                                 LanneviaBusinessObjectApi.Instance
                                                                          .BusinessObjectGetBusinessObjectTemplateV1
                                                                              (request, false);

                                             // A missing template also ends setup with no
                                             // ReadResponse and no subview.
                                             if (response == null)
                                             {
                                                 return;
                                             }

                                             // ReadResponse is assigned before any further
                                             // lookups. From here on, a failure in the team or
                                             // service lookups still leaves a populated
                                             // ReadResponse, so the finally block shows the
                                             // details subview even though an error message was
                                             // displayed.
                                             ReadResponse = new ReadResponse
                                                            {
                                                                BusObId = customerAssistanceSummary.BusObId, Fields = response.Fields
                                                            };

                                             // The team is matched by its exact name. No match
                                             // gives null, and the team name and id fields are
                                             // then set to null. Two teams with that name make
                                             // SingleOrDefault throw, which ends the background
                                             // work and reaches the catch block.
                                             var team = LanneviaTeamsApi.Instance.TeamsGetTeamsV2Async(true)
                                                                        .Teams.SingleOrDefault(x => x.TeamName == "1st Level Support");

                                             ReadResponse.SetFieldInformation(team?.TeamName, "AssignedTeam");

                                             ReadResponse.SetFieldInformation(team?.TeamId, "AssignedTeamID");

                                             // Fixed defaults for an incident raised from the
                                             // mobile self-service screen. Each value is written
                                             // into the template field of the given name.
                                             ReadResponse.SetFieldInformation("Mobile",           "Source");
                                             ReadResponse.SetFieldInformation("Standard",         "Urgency");
                                             ReadResponse.SetFieldInformation("Whenever Possible", "Impact");
                                             ReadResponse.SetFieldInformation("3",                "Priority");
                                             ReadResponse.SetFieldInformation("Service Request",  "IncidentType");

                                             // The incident is tied to the signed-in customer
                                             // through three fields: the display name read from
                                             // the customer record's FullName field, that record's
                                             // id, and its business object type id.
                                             ReadResponse.SetFieldInformation
                                                 (StaticData.Instance.ActiveCustomer.ReadFieldInformation("FullName"),
                                                  "CustomerDisplayName");

                                             ReadResponse.SetFieldInformation(StaticData.Instance.ActiveCustomer.BusObRecId,
                                                                              "CustomerRecID");

                                             ReadResponse.SetFieldInformation(StaticData.Instance.ActiveCustomer.BusObId,
                                                                              "CustomerTypeID");

                                             // The summary variable is reused for the Service
                                             // object; only its BusObId is read from here on.
                                             customerAssistanceSummary =
                                                 LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Service", false);

                                             // An empty filter list together with IncludeAllFields
                                             // asks for every Service record with all fields,
                                             // which OpenService later filters by Status.
                                             SearchResultsRequest servicesRequest = new SearchResultsRequest
                                                                                    {
                                                                                        BusObId            = customerAssistanceSummary.BusObId,
                                                                                        IncludeAllFields   = true,
                                                                                        IncludeSchema      = false,
                                                                                        Filters            = new List<FilterInfo>()
                                                                                    };

                                             _services = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(servicesRequest, true);

                                             // When the search returns no services, the list is
                                             // filled from a JSON file embedded in this assembly.
                                             // The resource name is the assembly name followed by
                                             // ".Resources.Json.Lookup.Service.json".
                                             if (!_services.BusinessObjects.Any())
                                             {
                                                 Assembly assembly = Assembly.GetExecutingAssembly();

                                                 using (Stream stream =
                                                        assembly.GetManifestResourceStream($"{assembly.GetName().Name}" +
                                                                                           ".Resources.Json.Lookup" +
                                                                                           ".Service.json"))
                                                 {
                                                     using (StreamReader reader = new StreamReader(stream))
                                                     {
                                                         List<ReadResponse>
                                                             services =
                                                                 JsonConvert.DeserializeObject<List<ReadResponse>>(reader
                                                                         .ReadToEnd());

                                                         _services.BusinessObjects = services;

                                                         // The Facilities Management entry is removed from
                                                         // the embedded list. If it is absent,
                                                         // SingleOrDefault gives null and List.Remove(null)
                                                         // just returns false. If it occurs twice,
                                                         // SingleOrDefault throws.
                                                         var incident =
                                                             _services.BusinessObjects.SingleOrDefault(x => x.BusObPublicId ==
                                                                                                           "Facilities Management");

                                                         _services.BusinessObjects.Remove(incident);
                                                     }
                                                 }
                                             }
                                         }, tokenSource.Token);

                    // Task.WhenAny over a single task completes when that task finishes, whether
                    // it ran to completion, faulted or was cancelled, and it does not rethrow the
                    // task's exception, so the task is awaited to hand that to the catch.
                    if (await Task.WhenAny(task) == task)
                    {
                        // Awaiting the finished task rethrows its exception into the catch below.
                        // The return still runs the finally block, which builds the subview and
                        // removes the popup.
                        await task;
                        return;
                    }

                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception e)
            {
                // The message shows only the exception text; setup has no retry, so the user gets
                // whatever ReadResponse was reached before the failure.
                Display.DisplayMessage(AppResources.LoginError, e.Message, AppResources.OK);
            }

            finally
            {
                // ReSharper disable once UseNullPropagation
                if (ReadResponse != null)
                {
                    // Creating the details view only when ReadResponse exists keeps its bindings
                    // away from the field getters below, which all read ReadResponse directly.
                    SubPage = new CustomerNewIncidentDetails(this);
                }

                // ConfigureAwait(false) lets whatever follows this await resume off the main
                // thread; nothing in this method runs after it.
                await PopupNavigation.Instance.RemovePageAsync(page).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Display name of the chosen configuration item, kept in the ReadResponse field of the
        /// same name. It is the only configuration item property that raises PropertyChanged, so it
        /// is the one the view refreshes when a selection arrives.
        /// </summary>
        public string ConfigItemDisplayName
        {
            get => ReadResponse.ReadFieldInformation("ConfigItemDisplayName");
            set
            {
                ReadResponse.SetFieldInformation(value, nameof(ConfigItemDisplayName));
                OnPropertyChanged(nameof(ConfigItemDisplayName));
            }
        }

        /// <summary>
        /// The type, record id and type id of the configuration item are written from the selection
        /// message but do not notify the view; they travel in ReadResponse.Fields when Save builds
        /// its request.
        /// </summary>
        public string ConfigItemType
        {
            get => ReadResponse.ReadFieldInformation(nameof(ConfigItemType));
            set => ReadResponse.SetFieldInformation(value, nameof(ConfigItemType));
        }

        /// <summary>
        /// Also passed to the configuration item popup when it opens, so that popup gets the item
        /// currently linked to the incident.
        /// </summary>
        public string ConfigItemRecID
        {
            get => ReadResponse.ReadFieldInformation(nameof(ConfigItemRecID));
            set => ReadResponse.SetFieldInformation(value, nameof(ConfigItemRecID));
        }

        public string ConfigItemTypeID
        {
            get => ReadResponse.ReadFieldInformation(nameof(ConfigItemTypeID));
            set => ReadResponse.SetFieldInformation(value, nameof(ConfigItemTypeID));
        }

        /// <summary>
        /// Description and ShortDescription are required by CheckValues. Like every field property
        /// here, they read through ReadResponse, which must already exist when the view binds to
        /// them.
        /// </summary>
        public string Description
        {
            get => ReadResponse.ReadFieldInformation(nameof(Description));
            set => ReadResponse.SetFieldInformation(value, nameof(Description));
        }

        public string ShortDescription
        {
            get => ReadResponse.ReadFieldInformation(nameof(ShortDescription));
            set => ReadResponse.SetFieldInformation(value, nameof(ShortDescription));
        }

        /// <summary>
        /// Builds a new horizontal bar with two items every time it is read: one to pick a
        /// configuration item and one to add attachments. Both icons take their colour from the
        /// ElementBackground application resource, and a missing key there makes the indexer throw.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                TaskBarItem confItem = new TaskBarItem
                                       {
                                           HorizontalOptions = LayoutOptions.Start,
                                           TapCommand = new Command(async () =>
                                                                    {
                                                                        // The popup is created before subscribing so the
                                                                        // handler below can close this exact instance.
                                                                        CMDBPopUp page = new CMDBPopUp
                                                                                             (new
                                                                                                  CustomerCmdbPopUpViewModel(ConfigItemRecID));

                                                                        // The subscription is registered before the popup is
                                                                        // pushed, so a selection sent as soon as the popup
                                                                        // appears is not lost. The handler copies the
                                                                        // selected item's id, friendly name, type name and
                                                                        // type id into the incident, then unsubscribes and
                                                                        // closes the popup.
                                                                        MessagingCenter.Subscribe
                                                                            <ConfigurationItem>(this, "ConfigurationItemSelected",
                                                                                                messageSender =>
                                                                                                {
                                                                                                    if (messageSender != null)
                                                                                                    {
                                                                                                        ConfigItemRecID =
                                                                                                            messageSender.BusObRecId;
                                                                                                        ConfigItemDisplayName = messageSender.FriendlyName;
                                                                                                        ConfigItemType = messageSender.ConfigurationItemTypeName;
                                                                                                        ConfigItemTypeID = messageSender.ConfigurationItemTypeID;
                                                                                                    }

                                                                                                    // The handler unsubscribes even for a null message,
                                                                                                    // so each tap listens for at most one selection and
                                                                                                    // later messages with this key no longer change the
                                                                                                    // incident.
                                                                                                    MessagingCenter
                                                                                                        .Unsubscribe
                                                                                                            <ConfigurationItem>
                                                                                                                (this,
                                                                                                                 "ConfigurationItemSelected");

                                                                                                    // This removal is not awaited; the handler returns
                                                                                                    // while the popup is still closing.
                                                                                                    PopupNavigation
                                                                                                        .Instance
                                                                                                        .RemovePageAsync(page);
                                                                                                }
                                                                                              );

                                                                        await PopupNavigation.Instance.PushAsync(page);
                                                                    }),
                                           Label  = AppResources.ConfigItem,
                                           Source = new SvgImageResourceExtension
                                                    {
                                                        Source = "Resources.Images.Incident.Taskbar.config.svg",
                                                        ImageColor =
                                                            (Color)Application.Current
                                                                              .Resources["ElementBackground"]
                                                    }.ProvideValue()
                                       };


                TaskBarItem attachment = new TaskBarItem
                                         {
                                             HorizontalOptions = LayoutOptions.Start,
                                             TapCommand = new Command(async () =>
                                                                      {
                                                                          // The list is created lazily and then kept, so
                                                                          // attachments added across several visits to the
                                                                          // attachments view build up in the same list.
                                                                          if (_attachmentsModels == null)
                                                                          {
                                                                              _attachmentsModels =
                                                                                  new List<AttachmentsModel>();
                                                                          }

                                                                          // Each AttachmentAdded message while the view is
                                                                          // open appends one entry; the next tap replaces
                                                                          // this subscription.
                                                                          MessagingCenter.Unsubscribe
                                                                              <AttachmentsModel>(this, "AttachmentAdded");
                                                                          // Each non-null attachment is appended and confirmed
                                                                          // with a message. Nothing is uploaded here, because
                                                                          // the incident has no record id until Save runs.
                                                                          MessagingCenter.Subscribe
                                                                              <AttachmentsModel>(this, "AttachmentAdded",
                                                                                   messageSender =>
                                                                                   {
                                                                                       if (messageSender != null)
                                                                                       {
                                                                                           _attachmentsModels.Add
                                                                                               (messageSender);

                                                                                           Display.DisplayMessage
                                                                                               (AppResources
                                                                                                    .AttachementAdded,
                                                                                                AppResources
                                                                                                    .AttachementAddedToTheList,
                                                                                                AppResources.OK);
                                                                                       }
                                                                                   }
                                                                                  );

                                                                          // The attachments view receives ReadResponse and the
                                                                          // same list instance this view model uploads from
                                                                          // later.
                                                                          await PopupNavigation.Instance
                                                                              .PushAsync(new BasePopUpPage
                                                                                             ("Attachments",
                                                                                              new Attachments
                                                                                               (ReadResponse,
                                                                                                _attachmentsModels))
                                                                                        );
                                                                      }),
                                             Label = AppResources.Attachments,
                                             Source = new SvgImageResourceExtension
                                                      {
                                                          Source = "Resources.Images.Incident.Taskbar.attachment.svg",
                                                          ImageColor =
                                                              (Color)Application.Current.Resources["ElementBackground"]
                                                      }.ProvideValue()
                                         };

                // The two items sit side by side with no spacing, in the order configuration item
                // then attachments.
                return new StackLayout
                       {
                           HorizontalOptions = LayoutOptions.FillAndExpand,
                           Orientation       = StackOrientation.Horizontal,
                           Spacing           = 0d,
                           VerticalOptions   = LayoutOptions.CenterAndExpand,
                           Children          = {confItem, attachment}
                       };
            }
        }

        /// <summary>
        /// Name of the chosen service, stored in the "Service" field. It raises PropertyChanged so
        /// the view shows a pick from OpenService at once, and CheckValues reads the same field to
        /// decide whether a service is missing.
        /// </summary>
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
        /// Record id of the chosen service; it is set together with Service but does not notify the
        /// view.
        /// </summary>
        public string ServiceID
        {
            get => ReadResponse.ReadFieldInformation("ServiceID");
            set => ReadResponse.SetFieldInformation(value, "ServiceID");
        }

        /// <summary>
        /// Each read returns a new command. On execute it lists the active services, opens a
        /// selection popup, and writes the picked name and id into the incident.
        /// </summary>
        public ICommand OpenService
        {
            get
            {
                return new Command(async () =>
                                   {
                                       // A fresh GUID per run is used as the message key, so the
                                       // reply from this popup reaches only this run's
                                       // subscription and not one left over from an earlier run.
                                       string callBackId = Guid.NewGuid()
                                                               .ToString();

                                       // Before setup has loaded the services, the command does
                                       // nothing and opens no popup.
                                       if (_services == null)
                                       {
                                           return;
                                       }

                                       List<LookupTableListItem> list = new List<LookupTableListItem>();

                                       // Only services whose Status field reads exactly "Active"
                                       // are offered, and Facilities Management is skipped here as
                                       // well, since the search results were not filtered for it.
                                       // For example, three services with Status values Active,
                                       // Retired and Active, none of them Facilities Management,
                                       // give a list of two items.
                                       foreach (var busObItem in _services.BusinessObjects)
                                       {
                                           if (busObItem.ReadFieldInformation("Status") == "Active")
                                           {
                                               if (busObItem.BusObPublicId != "Facilities Management")
                                               {
                                                   list.Add(new LookupTableListItem
                                                            {
                                                                LookupTableItem   = busObItem.BusObPublicId,
                                                                LookupTableItemID = busObItem.BusObRecId
                                                            });
                                               }
                                           }
                                       }

                                       // The message is subscribed as Object. A non-null message
                                       // is cast to LookupTableListItem, and its item text becomes
                                       // Service while its item id becomes ServiceID.
                                       MessagingCenter.Subscribe<Object>(this, callBackId, messageSender =>
                                                                                           {
                                                                                               if (messageSender != null)
                                                                                               {
                                                                                                   Service = ((
                                                                                                                  LookupTableListItem)
                                                                                                              messageSender)
                                                                                                          .LookupTableItem;

                                                                                                   ServiceID = ((
                                                                                                                    LookupTableListItem
                                                                                                                )messageSender)
                                                                                                               .LookupTableItemID;
                                                                                               }

                                                                                               // One reply ends the subscription for this key; a
                                                                                               // null reply also ends it and leaves the current
                                                                                               // service unchanged.
                                                                                               MessagingCenter
                                                                                                   .Unsubscribe<Object>(this,
                                                                                                        callBackId);
                                                                                           }
                                                                        );

                                       // The list view gets the callback key and shows each item's
                                       // LookupTableItem property, which holds the service's
                                       // public id.
                                       await PopupNavigation.Instance.PushAsync(new BasePopUpPage
                                                                                    ("Select Service",
                                                                                     new ListViewPage
                                                                                         (new LookupTableViewCell(), list,
                                                                                          callBackId, "LookupTableItem")
                                                                                    )
                                                                               );
                                   }
                                  );
            }
        }

        /// <summary>
        /// Each read returns a new command. On execute it validates the required fields, saves
        /// ReadResponse as a new record in the background, and then uploads each collected
        /// attachment against the record id returned by the save.
        /// </summary>
        public ICommand Save
        {
            get
            {
                return new Command(async () =>
                                   {
                                       // A failed check has already shown the missing fields to
                                       // the user, so the command just stops without a popup.
                                       if (!CheckValues())
                                       {
                                           return;
                                       }

                                       ActivityPopup page         = new ActivityPopup();
                                       // Declared outside the task so the finally block can decide
                                       // on the completion message from what the save returned.
                                       SaveResponse  saveResponse = null;

                                       try
                                       {
                                           await PopupNavigation.Instance.PushAsync(page);

                                           // The message names the runtime type of the selected
                                           // object kind, the same name setup used to find the
                                           // business object.
                                           ActivityPopupViewModel.Instance.Message =
                                               $"{AppResources.Uploading} {AppResources.New} {StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name}...";

                                           using (CancellationTokenSource tokenSource = new CancellationTokenSource())
                                           {
                                               Task task = Task.Run(() =>
                                                                    {
                                                                        // The request sends every field of ReadResponse, so
                                                                        // template defaults, customer links, service and
                                                                        // configuration item values are all included.
                                                                        SaveRequest request = new SaveRequest
                                                                                              {
                                                                                                  BusObId =
                                                                                                      ReadResponse.BusObId,
                                                                                                  Fields = ReadResponse
                                                                                                      .Fields
                                                                                              };

                                                                        saveResponse =
                                                                            LanneviaBusinessObjectApi.Instance
                                                                            .BusinessObjectSaveBusinessObjectV1(request, true);

                                                                        // Only an explicit true HasError stops the work
                                                                        // here, and attachments are then not uploaded.
                                                                        if (saveResponse?.HasError != null &&
                                                                            saveResponse.HasError.Value)
                                                                        {
                                                                            return;
                                                                        }

                                                                        // Attachments are uploaded one at a time, in the
                                                                        // order they were added, each against the BusObRecId
                                                                        // from the save response. A null list uploads
                                                                        // nothing. An exception from one upload stops the
                                                                        // rest and reaches the catch block.
                                                                        foreach (var attachmentsModel in
                                                                            _attachmentsModels ?? new List<AttachmentsModel>())
                                                                        {
                                                                            LanneviaBusinessObjectApi.Instance
                                                                                                     .BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(attachmentsModel.Body,
                      attachmentsModel.FileName, attachmentsModel.BusObId,
                      saveResponse?.BusObRecId, attachmentsModel.Offset, attachmentsModel.TotalSize,
                      attachmentsModel.AttachmentId, attachmentsModel.DisplayText, true);

                                                                        }
                                                                    }, tokenSource.Token);

                                               // As in setup, this completes once the save and
                                               // upload work has finished, and rethrows its error.
                                               if (await Task.WhenAny(task) == task)
                                               {
                                                   // The return still runs the finally block, which
                                                   // shows the result and removes the popup.
                                                   await task;
                                                   return;
                                               }

                                               tokenSource.Cancel();
                                               task.Wait(tokenSource.Token);
                                           }
                                       }
                                       catch (Exception e)
                                       {
                                           // Errors from the save or from an upload are shown with
                                           // their exception text.
                                           Display.DisplayMessage(AppResources.Attention, e.Message, AppResources.OK);
                                       }

                                       finally
                                       {
                                           // Only a save without an error shows the completion
                                           // message. Hiding Save stops the same incident from
                                           // being submitted twice.
                                           if (saveResponse != null && saveResponse.HasError != true)
                                           {
                                               // The message shows the public id from the save
                                               // response. If an attachment upload threw after the
                                               // record was saved, the user sees both the error and
                                               // this completion message.
                                               Display.DisplayMessage(AppResources.Completed,
                                                                      $"{"Incident"} {saveResponse.BusObPublicId} {AppResources.SuccessfullyUploadedToLannevia}",
                                                                      AppResources.OK);

                                               SaveVisible = false;
                                           }

                                           // The popup is removed on every path.
                                           await PopupNavigation.Instance.RemovePageAsync(page);
                                       }
                                   }
                                  );
            }

        }

        /// <summary>
        /// Returns true when ShortDescription, Description and the Service field are all non-empty.
        /// Otherwise it shows one message listing every missing field and returns false.
        /// </summary>
        private bool CheckValues()
        {
            List<string> missingInformation = new List<string>();

            if (string.IsNullOrEmpty(ShortDescription))
                missingInformation.Add("Short Description");

            if (string.IsNullOrEmpty(Description))
                missingInformation.Add("Description");

            // The service is checked through the "Service" field itself, the same field the
            // Service property reads.
            if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Service")))
                missingInformation.Add("Service");


            if (!missingInformation.Any())
            {
                return true;
            }

            // Each missing name is prefixed with a newline, so each appears on its own line. With
            // ShortDescription and Service both empty the text becomes "\nShort
            // Description\nService", shown after the TheFollowingField prefix.
            string field = missingInformation.Aggregate(string.Empty, (current, item) => current + "\n" + item);
            Display.DisplayMessage(AppResources.MissingFields, $"{AppResources.TheFollowingField} {field}", AppResources.OK);
            return false;
        }

        /// <summary>
        /// Controls whether the Save action is visible. The setter always raises PropertyChanged,
        /// even when the value does not change.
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
    }
}
