/*
 * Backs an incident classification editor that works on a private clone of the incident's
 * ReadResponse, with each classification property reading or writing one named field of that
 * clone. Picking a service, category, subcategory or source opens a popup list built from local
 * SQLite tables, and the chosen item comes back over MessagingCenter under a one-off GUID key.
 * Choosing a service or subcategory changes the SLA or incident type, so the priority matrix is
 * reloaded and the slider jumps to its last step, which writes that step's priority, urgency and
 * impact into the clone. Save confirms with the user and then publishes the clone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.ViewCells;
using iService.Resources;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using SQLite;
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
    public class IncidentClassificationViewModel : ViewModelBase
    {
        private string _priorityGroup;
        /// <summary>
        /// Matrix rows for the current priority group and incident type, sorted by MatrixOrder;
        /// stays null until LoadPriority runs, which the constructor skips when the incident has no
        /// priority.
        /// </summary>
        private List<PriorityMatrixElement> _priorityList;
        private int _prioritySliderMaximum;
        private int _prioritySliderValue;
        private string _urgencyImpactPriority;
        private bool _prioritySliderIsEnabled;

        /// <summary>
        /// Edits go to a clone, so the caller's ReadResponse is not touched until Save publishes
        /// the clone. With no stored priority the matrix is not loaded and the slider stays
        /// disabled.
        /// </summary>
        public IncidentClassificationViewModel(ReadResponse readResponse)
        {
            ReadResponse = ObjectClone.CreateNewClone(readResponse);

            if (string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Priority")))
            {
                PrioritySliderMaximum = 2;
            }
            else
            {
                LoadPriority();
                // Puts the slider on the row matching the stored impact, urgency and priority: a
                // row with MatrixOrder "3" gives position 2. If no row matches, or its order is
                // not a number, it falls back to 0.
                PrioritySliderValue = int.TryParse(_priorityList.SingleOrDefault(x => x.Impact == Impact && x.Urgency == Urgency && x.Priority == Priority)?.MatrixOrder, out int tempValue) ? tempValue - 1 : 0;
            }
        }

        #region Properties

        /// <summary>
        /// Like Source, Category and Subcategory, this shows a localized "select" prompt while the
        /// field is empty, and the prompt is never written back into the clone.
        /// </summary>
        public string Service
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Service")) ? ReadResponse?.ReadFieldInformation("Service") : AppResources.SelectService;
            set
            {
                ReadResponse?.SetFieldInformation(value, "Service");
                OnPropertyChanged("Service");
            }
        }

        public string Source
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("CallSource")) ? ReadResponse?.ReadFieldInformation("CallSource") : AppResources.SelectSource;
            set
            {
                ReadResponse?.SetFieldInformation(value, "CallSource");
                OnPropertyChanged("Source");
            }
        }

        /// <summary>
        /// The ID fields below raise no change notification, so bindings to them do not refresh
        /// when they change.
        /// </summary>
        public string ServiceID
        {
            get => ReadResponse?.ReadFieldInformation("ServiceID");
            set => ReadResponse?.SetFieldInformation(value, "ServiceID");
        }

        public string Category
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Category")) ? ReadResponse?.ReadFieldInformation("Category") : AppResources.SelectCategory;
            set
            {
                ReadResponse?.SetFieldInformation(value, "Category");
                OnPropertyChanged("Category");
            }
        }

        public bool PrioritySliderIsEnabled
        {
            get => _prioritySliderIsEnabled;
            set
            {
                _prioritySliderIsEnabled = value;
                OnPropertyChanged("PrioritySliderIsEnabled");
            }
        }

        public string Priority
        {
            get => ReadResponse?.ReadFieldInformation("Priority");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Priority");
                OnPropertyChanged("Priority");
            }
        }

        public string Impact
        {
            get => ReadResponse?.ReadFieldInformation("Impact");
            set => ReadResponse?.SetFieldInformation(value, "Impact");
        }

        public int PrioritySliderMaximum
        {
            get => _prioritySliderMaximum;
            set
            {
                _prioritySliderMaximum = value;
                OnPropertyChanged("PrioritySliderMaximum");
            }
        }

        public string Subcategory
        {
            get => !string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Subcategory")) ? ReadResponse?.ReadFieldInformation("Subcategory") : AppResources.SelectSubCategory;
            set
            {
                ReadResponse?.SetFieldInformation(value, "Subcategory");
                OnPropertyChanged("Subcategory");
            }
        }

        public string SubcategoryID
        {
            get => ReadResponse?.ReadFieldInformation("SubcategoryID");
            set => ReadResponse?.SetFieldInformation(value, "SubcategoryID");
        }

        /// <summary>
        /// Slider positions are zero-based while MatrixOrder starts at 1, so position p stands for
        /// the row whose MatrixOrder is p + 1.
        /// </summary>
        public int PrioritySliderValue
        {
            get => _prioritySliderValue;
            set
            {
                // MatrixOrder of the row matching the current fields, or 0 when there is none; it
                // is read before anything is overwritten.
                int itemCount = int.TryParse(_priorityList.SingleOrDefault(x => x.Impact == Impact && x.Urgency == Urgency && x.Priority == Priority)?.MatrixOrder, out int tempValue) ? tempValue : 0;

                _prioritySliderValue = value;

                // The slider is already on the current row (for example MatrixOrder 3 and value
                // 2), so only the label is refreshed and the fields are left as they are.
                if (value == itemCount - 1)
                {
                    UrgencyImpactPriority = Priority + ": " + Urgency + " - " + Impact;
                    return;
                }

                // int.Parse is applied to every row's MatrixOrder, so a row whose order is not a
                // number throws here. A value with no matching row, such as -1 from an empty list,
                // gives null.
                PriorityMatrixElement priorityMatrixElement = _priorityList.SingleOrDefault(x => int.Parse(x.MatrixOrder) == value + 1);

                Priority = priorityMatrixElement?.Priority;
                Urgency = priorityMatrixElement?.Urgency;
                Impact = priorityMatrixElement?.Impact;

                OnPropertyChanged("PrioritySliderValue");
                // The label reads as "Priority: Urgency - Impact".
                UrgencyImpactPriority = Priority + ": " + Urgency + " - " + Impact;
            }
        }

        public string Urgency
        {
            get => ReadResponse?.ReadFieldInformation("Urgency");
            set => ReadResponse?.SetFieldInformation(value, "Urgency");
        }

        public string UrgencyImpactPriority
        {
            get => _urgencyImpactPriority;
            set
            {
                _urgencyImpactPriority = value;
                OnPropertyChanged("UrgencyImpactPriority");
            }
        }

        public string SLAID
        {
            get => ReadResponse?.ReadFieldInformation("SLAID");
            set => ReadResponse?.SetFieldInformation(value, "SLAID");
        }

        public string IncidentType
        {
            get => ReadResponse?.ReadFieldInformation("IncidentType");
            set => ReadResponse?.SetFieldInformation(value, "IncidentType");
        }
        #endregion

        /// <summary>
        /// Rebuilds the matrix from SLAID and IncidentType, so callers must set those two fields
        /// before calling it.
        /// </summary>
        private void LoadPriority()
        {
            SLA sla = SqlDbBase.Instance.DatabaseConnection.Table<SLA>().SingleOrDefault(x => x.BusObRecId == SLAID);

            // Falls back to the "Standard" group when the SLA is not found locally or has no
            // group.
            _priorityGroup = sla != null && !string.IsNullOrEmpty(sla.PriorityGroup) ? sla.PriorityGroup : "Standard";

            _priorityList = SqlDbBase.Instance.GetTable<PriorityMatrixElement>().Where(x => x.PriorityGroup == _priorityGroup && x.ParentType == IncidentType).OrderBy(y => y.MatrixOrder).ToList();
            // Sets the slider range to 0..count-1, one step per row; a list of 5 rows gives a
            // maximum of 4.
            PrioritySliderMaximum = _priorityList.Count() - 1;

            PrioritySliderIsEnabled = true;
        }

        #region Command

        /// <summary>
        /// Every read of a command property creates a new Command. This one does nothing until a
        /// service is chosen, because categories are filtered by ServiceID.
        /// </summary>
        public ICommand OpenCategory => new Command(async () =>
        {
            if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("ServiceID")))
            {
                var id = Guid.NewGuid().ToString();

                var items = SqlDbBase.Instance.DatabaseConnection.Table<IncidentCategories>()?.Where(x => x.ServiceRecID == ServiceID)
                    .Select(item => new LookupTableListItem
                {
                    LookupTableItem = item.IncidentCategory
                }).ToList();

                // The GUID key ties this popup's selection message to this handler, so concurrent
                // popups cannot trigger each other's handlers.
                var page = new BasePopUpPage("Category", new ListViewPage(new LookupTableViewCell(), items, id, "LookupTableItem"));

                MessagingCenter.Subscribe<object>(this, id, (messageSender) =>
                {
                    if (messageSender != null)
                    {
                        // A new category makes any earlier subcategory invalid, so the subcategory
                        // and its ID are cleared.
                        Category = ((LookupTableListItem)messageSender).LookupTableItem;
                        Subcategory = string.Empty;
                        SubcategoryID = string.Empty;
                        // The matrix is loaded here only when the constructor skipped it because
                        // the incident had no priority; otherwise the list already in memory is
                        // reused.
                        if (_priorityList == null)
                        {
                            LoadPriority();
                        }
                        // Moving to the last position (4 for 5 rows) selects the row with the
                        // highest MatrixOrder. With an empty list, -1 matches nothing and the
                        // three fields become null.
                        PrioritySliderValue = _priorityList.Count - 1;
                    }
                    // Unsubscribing and closing run for a null selection too, so each popup
                    // delivers at most one handled message.
                    MessagingCenter.Unsubscribe<object>(this, id);
                    PopupNavigation.Instance.RemovePageAsync(page);
                });

                await PopupNavigation.Instance.PushAsync(page);
            }
        });

        public ICommand OpenService => new Command(async () =>
        {
            var id = Guid.NewGuid().ToString();

            // Only active services are listed, and services whose BusObId is "Facilities
            // Management" are left out. Variable1 carries the service's primary SLA ID for use in
            // the selection handler.
            var items = SqlDbBase.Instance.GetTable<Services>()?.Where(x => x.Status == "Active" && x.BusObId != "Facilities Management")
                                                               .Select(item => new LookupTableListItem
            {
                LookupTableItem = item.BusObPublicId,
                LookupTableItemID = item.BusObRecId,
                Variable1 = item.PrimarySLARecID
            }).ToList();

            var page = new BasePopUpPage("Service", new ListViewPage(new LookupTableViewCell(), items, id, "LookupTableItem"));

            MessagingCenter.Subscribe<object>(this, id, (messageSender) =>
            {
                if (messageSender != null)
                {
                    Service = ((LookupTableListItem)messageSender).LookupTableItem;
                    ServiceID = ((LookupTableListItem)messageSender).LookupTableItemID;
                    // The new SLA decides the priority group, which is why the matrix is reloaded
                    // below.
                    SLAID = ((LookupTableListItem)messageSender).Variable1;
                    IncidentType = "Service Request";
                    // Category is set to an empty string, so OpenSubCategory stays blocked until a
                    // category is picked again.
                    Category = string.Empty;
                    Subcategory = string.Empty;
                    SubcategoryID = string.Empty;
                    LoadPriority();
                    PrioritySliderValue = _priorityList.Count - 1;
                }
                MessagingCenter.Unsubscribe<object>(this, id);
                PopupNavigation.Instance.RemovePageAsync(page);
            });

            await PopupNavigation.Instance.PushAsync(page);
        });

        public ICommand OpenSubCategory => new Command(async () =>
        {
            if (!string.IsNullOrEmpty(ReadResponse?.ReadFieldInformation("Category")))
            {
                var id = Guid.NewGuid().ToString();

                // Subcategories are filtered by both the service and the category, and each item
                // carries its own incident type in Variable1.
                var items = SqlDbBase.Instance.DatabaseConnection.Table<IncidentSubCategory>()?.Where(x => x.ServiceRecID == ServiceID && x.Category == Category)
                    .Select(item => new LookupTableListItem
                {
                    LookupTableItem = item.Subcategory,
                    LookupTableItemID = item.CategoryRecID,
                    Variable1 = item.IncidentType
                }).ToList();

                var page = new BasePopUpPage("Subcategory", new ListViewPage(new LookupTableViewCell(), items, id, "LookupTableItem"));

                MessagingCenter.Subscribe<object>(this, id, (messageSender) =>
                {
                    if (messageSender != null)
                    {
                        Subcategory = ((LookupTableListItem)messageSender).LookupTableItem;
                        // Choosing a subcategory changes the incident type, which filters the
                        // matrix, so the matrix is rebuilt and the slider reset.
                        IncidentType = ((LookupTableListItem)messageSender).Variable1;
                        LoadPriority();
                        PrioritySliderValue = _priorityList.Count - 1;
                    }

                    MessagingCenter.Unsubscribe<object>(this, id);
                    PopupNavigation.Instance.RemovePageAsync(page);
                });

                await PopupNavigation.Instance.PushAsync(page);
            }
        });

        /// <summary>
        /// Publishes the edited clone only after the user confirms; declining leaves the clone
        /// unsent.
        /// </summary>
        public ICommand Save => new Command(async () =>
        {
            if (await new DialogService().ShowConfirmationDialogAsync(AppResources.Attention, AppResources.AreYouSureYouWantToChangeClassification,
                    AppResources.YES, AppResources.NO))
            {
                MessagingCenter.Send(ReadResponse, "ClassificationChanged");
            }
        });

        public ICommand OpenSource => new Command(async () =>
        {
            var id = Guid.NewGuid().ToString();

            // Sources are not filtered and are sorted alphabetically by name.
            var items = SqlDbBase.Instance.DatabaseConnection.Table<Sources>()?.Select(item => new LookupTableListItem
            {
                LookupTableItem = item.Source
            }).OrderBy(x => x.LookupTableItem).ToList();

            var page = new BasePopUpPage("Source", new ListViewPage(new LookupTableViewCell(), items, id, "LookupTableItem"));

            MessagingCenter.Subscribe<object>(this, id, (messageSender) =>
            {
                if (messageSender != null)
                {
                    Source = ((LookupTableListItem)messageSender).LookupTableItem;
                }
                MessagingCenter.Unsubscribe<object>(this, id);
                PopupNavigation.Instance.RemovePageAsync(page);
            });

            await PopupNavigation.Instance.PushAsync(page);
        });

        #endregion
    }
}
