/*
 * Lets a user reclassify a work order on a cloned record by picking category, subcategory,
 * priority and call source from popup lists. Each Open command makes a one-off message key,
 * subscribes to it, then pushes a ListViewPage popup that carries the key. The reply is written
 * into the record through the matching property setter, and each setter raises a change
 * notification. Category and subcategory choices come from local SQLite tables filtered by the
 * current Service and Category, while priority and call source come from fixed arrays. Save asks
 * for confirmation and then broadcasts the record under "ClassificationChanged".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using iService.Connector.Model;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.ViewCells;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;

namespace iService.Views.WorkOrder
{
    /// <summary>
    /// Holds a copy of a read work-order record. Each pick writes to the copy's fields straight
    /// away, and the copy is sent on only from Save.
    /// </summary>
    public class WorkOrderClassificationViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed choices for OpenPriority. Each get builds a new array, and the picked string is
        /// stored in the Priority field exactly as written here.
        /// </summary>
        static IEnumerable<string> PriorityList
        {
            get => new[] { "High", "Medium", "Low" };
        }

        /// <summary>
        /// Fixed choices for OpenSource. The picked string is stored verbatim in the CallSource
        /// field.
        /// </summary>
        static IEnumerable<string> CallSourceList
        {
            get => new[] { "Portal", "Email", "Phone" };
        }

        public WorkOrderClassificationViewModel(ReadResponse readResponse)
        {
            // The copy gets its own fields, so the TeamDefault field added below and every setter
            // here leave the caller's record as it is until Save.
            ReadResponse = new ReadResponse()
            {
                BusObRecId = readResponse.BusObRecId,
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                Fields = readResponse.Fields.Select(field => Helpers.ObjectClone.CreateNewClone(field)).ToList()
            };
            // Adds a TeamDefault slot so the TeamDefault setter has a field to write into.
            ReadResponse.Fields.Add(new FieldTemplateItem() { DisplayName = "Team Default", Name = "TeamDefault" });
        }

        public string Service
        {
            get
            {
                // When the field is null or empty, the getter returns the localized prompt instead
                // of a blank. So with no service set, a bound label shows
                // AppResources.SelectService, not "".
                return !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Service"))
                       ? ReadResponse?.ReadFieldInformation("Service")
                       : AppResources.SelectService;
            }
            set
            {
                // This only writes into the cloned field list. OnPropertyChanged is what makes
                // bound views refresh after a popup pick.
                ReadResponse?.SetFieldInformation(value, "Service", false);
                OnPropertyChanged("Service");
            }
        }

        public string CallSource
        {
            get
            {
                return !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("CallSource"))
                       ? ReadResponse?.ReadFieldInformation("CallSource")
                       : AppResources.SelectSource;
            }
            set
            {
                ReadResponse?.SetFieldInformation(value, "CallSource", false);
                OnPropertyChanged("CallSource");
            }
        }

        public string Category
        {
            get
            {
                return !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Category"))
                       ? ReadResponse?.ReadFieldInformation("Category")
                       : AppResources.SelectCategory;
            }
            set
            {
                ReadResponse?.SetFieldInformation(value, "Category", false);
                OnPropertyChanged("Category");
            }
        }
        /// <summary>
        /// Unlike the other pickers, this has no prompt fallback and may return null. It is only
        /// set from the subcategory pick, into the slot the constructor adds.
        /// </summary>
        public string TeamDefault
        {
            get => 
                ReadResponse?.ReadFieldInformation("TeamDefault");
            set
            {
                ReadResponse?.SetFieldInformation(value, "TeamDefault", false);
                OnPropertyChanged("TeamDefault");
            }
        }

        public string Priority
        {
            // This uses the same empty-to-prompt rule as Service, with
            // AppResources.PleaseSelectPriority as the fallback text.
            get => 
                !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Priority"))
                       ? ReadResponse?.ReadFieldInformation("Priority")
                       : AppResources.PleaseSelectPriority;
            set
            {
                ReadResponse?.SetFieldInformation(value, "Priority", false);
                OnPropertyChanged("Priority");
            }
        }

        public string SubCategory
        {
            get
            {
                // The prompt fallback makes the property non-empty even when no subcategory is
                // chosen, so callers that need the real value read the raw field instead.
                return !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("SubCategory"))
                       ? ReadResponse?.ReadFieldInformation("SubCategory")
                       : AppResources.SelectSubCategory;
            }
            set
            {
                ReadResponse?.SetFieldInformation(value, "SubCategory", false);
                OnPropertyChanged("SubCategory");
            }
        }

        public ICommand OpenCategory
        {
            get => new Command(async () =>
            {
                // This tests the raw field, not the Service property. The property would return
                // the prompt text when empty and let the lookup run against it.
                if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Service")))
                {
                    // A fresh GUID per open gives this popup its own message key, so replies meant
                    // for other popups never reach this handler.
                    var id = Guid.NewGuid().ToString();
                    // Categories are filtered by the current Service and mapped to list items
                    // whose LookupTableItem holds the category name.
                    var list = SqlDbBase.Instance.DatabaseConnection.Table<IncidentCategories>()?.
                        Where(x => x.Service == Service).Select(item => new LookupTableListItem() { LookupTableItem = item.IncidentCategory }).ToList();

                    // The handler runs once, because it unsubscribes whether or not a value came
                    // back. A null message leaves every field unchanged.
                    MessagingCenter.Subscribe<object>(this, id, (messageSender) =>
                    {
                        if (messageSender != null)
                        {
                            Category = ((LookupTableListItem)messageSender).LookupTableItem;
                            // The old subcategory belonged to the previous category, so it is
                            // cleared. The getter then shows AppResources.SelectSubCategory.
                            SubCategory = string.Empty;
                        }
                        MessagingCenter.Unsubscribe<object>(this, id);
                    });

                    // The popup receives the same id that was subscribed above, which is how the
                    // picked item finds its way back to this view model.
                    await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Category",
                                                                               new ListViewPage(new LookupTableViewCell(),
                                                                                                list,
                                                                                                id,
                                                                                                "LookupTableItem")));
                }
            });
        }
        public ICommand OpenSubCategory
        {
            get => new Command(async () =>
            {
                // Subcategories need a category first, checked on the raw field for the same
                // reason as the Service check in OpenCategory.
                if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Category")))
                {
                    var id = Guid.NewGuid().ToString();
                    // Rows must match both Service and Category. Variable1 carries the row's
                    // TeamDefault, so a single pick can fill two fields.
                    var list = SqlDbBase.Instance.DatabaseConnection.Table<IncidentSubCategory>()?.
                        Where(x => x.Service == Service && x.Category == Category).Select(item => new LookupTableListItem() { LookupTableItem = item.Subcategory, Variable1 = item.TeamDefault }).ToList();

                    MessagingCenter.Subscribe<object>(this, id, (messageSender) =>
                    {
                        if (messageSender != null)
                        {
                            SubCategory = ((LookupTableListItem)messageSender).LookupTableItem;
                            // For example, picking a row with Subcategory "X" and TeamDefault "T"
                            // sets SubCategory to "X" and TeamDefault to "T" together.
                            TeamDefault = ((LookupTableListItem)messageSender).Variable1;
                        }
                        MessagingCenter.Unsubscribe<object>(this, id);
                    });

                    await PopupNavigation.Instance.PushAsync(new BasePopUpPage("SubCategory",
                                                                               new ListViewPage(new LookupTableViewCell(),
                                                                                                list,
                                                                                                id,
                                                                                                "LookupTableItem")));
                }
            });
        }
        public ICommand OpenPriority
        {
            get => new Command(async () =>
            {
                var id = Guid.NewGuid().ToString();
                // The sequence is left lazy, with no ToList, so it is enumerated by whatever
                // consumes it inside the popup.
                var list = PriorityList.Select(item => new LookupTableListItem() { LookupTableItem = item });

                MessagingCenter.Subscribe<object>(this, id, (messageSender) =>
                {
                    if (messageSender != null)
                    {
                        Priority = ((LookupTableListItem)messageSender).LookupTableItem;
                    }
                    MessagingCenter.Unsubscribe<object>(this, id);
                });

                await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Priority",
                                                                           new ListViewPage(new LookupTableViewCell(),
                                                                                            list,
                                                                                            id,
                                                                                            "LookupTableItem")));
            });
        }

        public ICommand Save
        {
            get => new Command(async () =>
            {
                // Only a YES answer sends anything. On NO, the picks stay in the copy and are not
                // broadcast.
                if (await new DialogService().ShowConfirmationDialogAsync(AppResources.Attention, AppResources.AreYouSureYouWantToChangeClassification, 
                                                                          AppResources.YES, AppResources.NO))
                {
                    // The view model's own ReadResponse instance is the message sender, including
                    // the TeamDefault field the constructor added. Listeners on
                    // "ClassificationChanged" receive it directly.
                    MessagingCenter.Send(ReadResponse, "ClassificationChanged");
                }
            });
        }

        public ICommand OpenSource
        {
            get => new Command(async () =>
            {
                var id = Guid.NewGuid().ToString();
                // This is the same one-off subscribe, push and unsubscribe flow as OpenPriority,
                // writing to CallSource instead.
                var list = CallSourceList.Select(item => new LookupTableListItem() { LookupTableItem = item });

                MessagingCenter.Subscribe<object>(this, id, (messageSender) =>
                {
                    if (messageSender != null)
                    {
                        CallSource = ((LookupTableListItem)messageSender).LookupTableItem;
                    }
                    MessagingCenter.Unsubscribe<object>(this, id);
                });

                await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Source",
                                                                           new ListViewPage(new LookupTableViewCell(),
                                                                                            list,
                                                                                            id,
                                                                                            "LookupTableItem")));
            });
        }

        public string CostCenter
        {
            // There is no prompt fallback and no picker command for this field, so it changes only
            // through binding to the setter.
            get =>
                ReadResponse?.ReadFieldInformation("CostCenter");
            set
            {
                ReadResponse?.SetFieldInformation(value, "CostCenter", false);
                OnPropertyChanged("CostCenter");
            }
        }
    }
}
