/*
 * Builds and saves a new customer request journal linked to a parent record. The constructor
 * schedules SetNewCustomerRequest on the main thread. That method fetches the
 * JournalCustomerRequest type, the parent's schema and a field template, and from them builds a
 * RelatedSaveRequest kept in _relatedSaveRequest. The field properties from Details to
 * ShowInSelfService read and write named fields of that request, so they read null until it
 * exists. OpenRequestType fills RequestType from a popup list. SaveJournal checks the required
 * fields, saves the request and then sends NewJournalCompleted so the journal list reloads.
 */
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.ViewCells;
using iService.Models.ViewModels;
using iService.Resources;
using iService.SelfService.Views.Journals;
using iService.Views.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerJournalRequestViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until SetNewCustomerRequest finishes building it; the ?. getters return null in the
        /// meantime.
        /// </summary>
        private RelatedSaveRequest _relatedSaveRequest;
        /// <summary>
        /// Holds the view created by reflection. Until it is set, SubPage returns a new
        /// JournalCustomerRequest on each read.
        /// </summary>
        private ContentView _subPage;
        public CustomerJournalRequestViewModel(string parentBusObId, string parentBusObRecId, string relationshipName)
        {
            // Loading is posted to the main thread because a constructor cannot await. The object
            // is returned to the caller before the request exists.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await SetNewCustomerRequest(parentBusObId, parentBusObRecId, relationshipName);
            });
        }
        // Set new journal
        private async Task SetNewCustomerRequest(string parentBusObId, string parentBusObRecId, string relationshipName)
        {
            ActivityPopup page = new ActivityPopup();
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    await PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);
                    ActivityPopupViewModel.Instance.Message = "Create new empty journal entry...";

                    var task = Task.Run(() =>
                    {
                        // summary describes the journal type being created. schema belongs to the
                        // parent and is used only to find the relationship id.
                        var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("JournalCustomerRequest", false);
                        var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(parentBusObId, true, false);

                        if (schema == null)
                        {
                            return;
                        }
                        
                        // The template supplies the journal type's field list, including all
                        // fields and the required ones. That list becomes the save request's
                        // Fields.
                        var template = LanneviaBusinessObjectApi.Instance
                            .BusinessObjectGetBusinessObjectTemplateV1(
                                    new TemplateRequest(null, null, null, null, null)
                                    {
                                        BusObId = summary?.BusObId,
                                        IncludeAll = true,
                                        IncludeRequired = true,
                                    }, true);
                        if (template == null)
                        {
                            return;
                        }

                        // The view type name is built from the running assembly's name. If no such
                        // type resolves, SubPage keeps its default view.
                        var type = Type.GetType(Assembly.GetExecutingAssembly().GetName().Name + ".SelfService.Views.Journals.JournalCustomerRequest");
                        if (type != null)
                        {
                            // Setting SubPage raises a change notice, so the assignment is posted
                            // to the main thread from this background task.
                            Device.BeginInvokeOnMainThread(() => SubPage = (ContentView)Activator.CreateInstance(type, this));
                        }

                        // relationshipName is compared with each relationship's DisplayName in the
                        // parent schema; if none matches, RelationshipId stays null.
                        var relationshipId = schema.Relationships.SingleOrDefault(x => x.DisplayName == relationshipName)?.RelationshipId;
                        // Persist is true, so the save stores the record. The request must exist
                        // before the property assignments below, because they write their values
                        // into it.
                        _relatedSaveRequest = new RelatedSaveRequest
                        {
                            BusObId = summary.BusObId,
                            ParentBusObRecId = parentBusObRecId,
                            ParentBusObId = parentBusObId,
                            RelationshipId = relationshipId,
                            Fields = template.Fields,
                            Persist = true,
                            CacheScope = null,
                            CacheKey = null,
                        };
                        // The creator fields take the active customer's FullName and record id.
                        // The type fields take the JournalCustomerRequest summary's id and display
                        // name.
                        CreatedBy = StaticData.Instance.ActiveCustomer.ReadFieldInformation("FullName");
                        CreatedByID = StaticData.Instance.ActiveCustomer.BusObRecId;
                        JournalTypeID = summary.BusObId;
                        JournalTypeName = summary.DisplayName;
                        ParentTypeID = parentBusObId;
                        ParentRecID = parentBusObRecId;
                    }, tokenSource.Token);

                    if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                    {
                        tokenSource.Cancel();

                        task.Wait(tokenSource.Token);
                    }
                    // Awaiting the task rethrows any failure from the background calls, so it
                    // reaches the catch block below and is shown as a message.
                    await task.ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Display.DisplayMessage("Journals Error", e.Message, "OK");
            }
            finally
            {
                await PopupNavigation.Instance.RemovePageAsync(page);
            }
        }

        /// <summary>
        /// The fixed choices offered by OpenRequestType. The text of the chosen item is stored as
        /// RequestType.
        /// </summary>
        private readonly List<LookupTableListItem> _requestTypeList = new List<LookupTableListItem>
        {
            new LookupTableListItem
            {
                LookupTableItem = "Withdraw Request"
            },
            new LookupTableListItem
            {
                LookupTableItem = "Follow-up"
            },
            new LookupTableListItem
            {
                LookupTableItem = "Reopen Request"
            },
        };


        public ContentView SubPage
        {
            get => _subPage ?? new JournalCustomerRequest(this);
            set
            {
                _subPage = value;
                OnPropertyChanged(nameof(SubPage));
            }
        }
        public string Details
        {
            get => _relatedSaveRequest?.ReadFieldInformation("Details");
            set
            {
                _relatedSaveRequest?.SetFieldInformation(value, "Details", false);
                OnPropertyChanged(nameof(Details));
            }
        }
        public string CreatedBy
        {
            get => _relatedSaveRequest?.ReadFieldInformation("CreatedBy");
            set
            {
                _relatedSaveRequest?.SetFieldInformation(value, "CreatedBy", false);
                OnPropertyChanged(nameof(CreatedBy));
            }
        }
        public string CreatedByID
        {
            get => _relatedSaveRequest?.ReadFieldInformation("CreatedByID");
            set
            {
                _relatedSaveRequest?.SetFieldInformation(value, "CreatedByID", false);
                OnPropertyChanged(nameof(CreatedByID));
            }
        }
        public string JournalTypeID
        {
            get => _relatedSaveRequest?.ReadFieldInformation("JournalTypeID");
            set
            {
                _relatedSaveRequest?.SetFieldInformation(value, "JournalTypeID", false);
                OnPropertyChanged(nameof(JournalTypeID));
            }
        }
        public string JournalTypeName
        {
            get => _relatedSaveRequest?.ReadFieldInformation("JournalTypeName");
            set
            {
                _relatedSaveRequest.SetFieldInformation(value, "JournalTypeName", false);
                OnPropertyChanged(nameof(JournalTypeName));
            }
        }
        public string RequestType
        {
            get
            {
                // When no request type is stored, the getter returns prompt text. SaveJournal
                // reads the raw field instead of this property, so the prompt never counts as a
                // choice.
                if (!string.IsNullOrEmpty(_relatedSaveRequest?.ReadFieldInformation("RequestType")))
                {
                    return _relatedSaveRequest?.ReadFieldInformation("RequestType");
                }
                return "Select request type";
            }

            set
            {
                _relatedSaveRequest?.SetFieldInformation(value, "RequestType", false);
                OnPropertyChanged(nameof(RequestType));
            }
        }
        public string ParentTypeID
        {
            get => _relatedSaveRequest?.ReadFieldInformation("ParentTypeID");
            set
            {
                _relatedSaveRequest.SetFieldInformation(value, "ParentTypeID", false);
                OnPropertyChanged(nameof(ParentTypeID));
            }
        }
        public string ParentRecID
        {
            get => _relatedSaveRequest?.ReadFieldInformation("ParentRecID");
            set
            {
                _relatedSaveRequest.SetFieldInformation(value, "ParentRecID", false);
                OnPropertyChanged(nameof(ParentRecID));
            }
        }

        public ICommand OpenRequestType => new Command(async () =>
        {
            // A new GUID names the message on each tap, so this handler only receives the pick
            // from the popup opened by that tap.
            string pageId = Guid.NewGuid().ToString();
            
            MessagingCenter.Subscribe<object>(this, pageId, (messageSender) =>
            {
                // A null sender sets nothing. The handler unsubscribes in either case, so it runs
                // only once.
                if (messageSender != null)
                {
                    RequestType = ((LookupTableListItem)messageSender).LookupTableItem;
                }

                // Unsubscribe from any further events
                MessagingCenter.Unsubscribe<object>(this, pageId);
            });
            // pageId is passed to ListViewPage and matches the message name subscribed above.
            await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Request type", new ListViewPage(new LookupTableViewCell(), _requestTypeList, pageId, "LookupTableItem")));
        });
        public bool ShowInSelfService
        {
            get
            {
                var value = _relatedSaveRequest?.ReadFieldInformation("ShowInSelfService");
                // The field is stored as text. Empty text gives false, "True" or "False" in any
                // letter case parse normally, and any other text makes bool.Parse throw.
                return !string.IsNullOrEmpty(value) && bool.Parse(value);
            }
            set
            {
                // bool.ToString writes "True" or "False", which the getter parses back.
                _relatedSaveRequest?.SetFieldInformation(value.ToString(), "ShowInSelfService", false);
                OnPropertyChanged(nameof(ShowInSelfService));
            }
        }
        public ICommand SaveJournal => new Command(async () =>
        {
            // Both checks read the raw fields. If the request was never built, the first check
            // fails and the request-type message is shown.
            if (string.IsNullOrEmpty(_relatedSaveRequest?.ReadFieldInformation("RequestType")))
            {
                Display.DisplayMessage(AppResources.Attention, $"{AppResources.PleaseSelectRequestType}.", AppResources.OK);
                return;
            }

            if (string.IsNullOrEmpty(_relatedSaveRequest?.ReadFieldInformation("Details")))
            {
                Display.DisplayMessage(AppResources.Attention, $"{AppResources.PleaseCompleteDetails}.", AppResources.OK);
                return;
            }

            ActivityPopup page = new ActivityPopup();
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    // The activity popup is pushed only after both checks pass, so a failed check
                    // leaves no popup to remove.
                    await PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);
                    ActivityPopupViewModel.Instance.Message = $"{AppResources.Uploading} {AppResources.New} Journal...";

                    var task = Task.Run(() =>
                    {
                        LanneviaBusinessObjectApi.Instance.BusinessObjectSaveRelatedBusinessObjectV1(_relatedSaveRequest, true);
                    }, tokenSource.Token);

                    if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                    {
                        tokenSource.Cancel();

                        task.Wait(tokenSource.Token);
                    }
                    // Awaiting rethrows a failed save, so the catch block shows its error message.
                    await task.ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Display.DisplayMessage("Journals Error", e.Message, "OK");
            }
            finally
            {
                await PopupNavigation.Instance.RemovePageAsync(page);
                // NewJournalCompleted is sent after the activity popup is removed, whether or not
                // the save succeeded. A subscriber such as the NewJournal handler in
                // CustomerJournalListViewModel then reloads the list and closes the request popup
                // in both cases.
                MessagingCenter.Send(new Message(), "NewJournalCompleted");
            }
        });
    }
}
