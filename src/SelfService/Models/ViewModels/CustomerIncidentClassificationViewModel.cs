/*
 * Exposes the classification fields of an incident or work order, held in a ReadResponse, as
 * bindable string properties: each getter reads one named field through ReadFieldInformation and
 * each setter writes it back through SetFieldInformation. The constructor stores the record in the
 * inherited ReadResponse property, and every accessor tolerates it being null, in which case
 * getters return null or "N/A" and setters write nothing. Service, Source, Category and
 * SubCategory show "N/A" for a missing or empty value, and only their setters and Priority's raise
 * OnPropertyChanged, so bindings to the other properties don't refresh after a write.
 */
using iService.Connector.Model;
using iService.Models.ViewModels;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerIncidentClassificationViewModel : ViewModelBase
    {
        /// <summary>
        /// A null readResponse is accepted; every property below guards against it.
        /// </summary>
        public CustomerIncidentClassificationViewModel(ReadResponse readResponse)
        {
            ReadResponse = readResponse;
        }

        public string Service
        {
            get
            {
                // The field is read twice, once for the emptiness test and once for the result; a
                // missing field and an empty string both display as "N/A".
                return ReadResponse == null || string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Service")) ? "N/A" : ReadResponse.ReadFieldInformation("Service");
            }
            set
            {
                ReadResponse?.SetFieldInformation(value, "Service", false);
                // Raised even when ReadResponse is null and nothing was stored, so bindings
                // re-read the getter and show "N/A".
                OnPropertyChanged(nameof(Service));
            }
        }

        public string Source
        {
            get
            {
                return ReadResponse == null || string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Source")) ? "N/A" : ReadResponse.ReadFieldInformation("Source");
            }
            set
            {
                ReadResponse?.SetFieldInformation(value, "Source", false);
                OnPropertyChanged(nameof(Source));
            }
        }
        
        public string ServiceID
        {
            // Unlike Service, this returns null rather than "N/A" when there is no record, and its
            // setter raises no change notification.
            get => ReadResponse?.ReadFieldInformation("ServiceID");
            set => ReadResponse?.SetFieldInformation(value, "ServiceID", false);
        }

        public string Category
        {
            get
            {
                return ReadResponse == null || string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Category")) ? "N/A" : ReadResponse.ReadFieldInformation("Category");
            }
            set
            {
                ReadResponse?.SetFieldInformation(value, "Category", false);
                OnPropertyChanged(nameof(Category));
            }
        }
        
        public string Priority {
            // Priority has no "N/A" fallback but, unlike Impact and Urgency, notifies bindings
            // when set.
            get => ReadResponse?.ReadFieldInformation("Priority");
            set
            {
                ReadResponse?.SetFieldInformation(value, "Priority", false);
                OnPropertyChanged(nameof(Priority));
            }
        }

        public string Impact {
            get => ReadResponse?.ReadFieldInformation("Impact");
            set => ReadResponse?.SetFieldInformation(value, "Impact", false);
        }

        public string SubCategory
        {
            get
            {
                // Writing through this setter does not change the read-only Subcategory property,
                // which reads a differently cased field name and raises no notification of its
                // own.
                return ReadResponse == null || string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("SubCategory")) ? "N/A" : ReadResponse.ReadFieldInformation("SubCategory");
            }
            set
            {
                ReadResponse?.SetFieldInformation(value, "SubCategory", false);
                OnPropertyChanged(nameof(SubCategory));
            }
        }

        /// <summary>
        /// The incident's subcategory; incidents keep it in "Subcategory", work orders in "SubCategory".
        /// </summary>
        public string Subcategory => ReadResponse == null || string.IsNullOrEmpty(ReadResponse.ReadFieldInformation("Subcategory")) ? "N/A" : ReadResponse.ReadFieldInformation("Subcategory");

        /// <summary>
        /// The work order's cost center.
        /// </summary>
        public string CostCenter => ReadResponse?.ReadFieldInformation("CostCenter");

        public string SubcategoryID {
            get => ReadResponse?.ReadFieldInformation("SubcategoryID");
            set => ReadResponse?.SetFieldInformation(value, "SubcategoryID", false);
        }

        public string Urgency {
            get => ReadResponse?.ReadFieldInformation("Urgency");
            set => ReadResponse?.SetFieldInformation(value, "Urgency", false);
        }

        /// <summary>
        /// Like the other ID properties, this is neither defaulted nor notified; callers see null
        /// when the record is absent.
        /// </summary>
        public string SLAID {
            get => ReadResponse?.ReadFieldInformation("SLAID");
            set => ReadResponse?.SetFieldInformation(value, "SLAID", false);
        }

        public string IncidentType {
            get => ReadResponse?.ReadFieldInformation("IncidentType");
            set => ReadResponse?.SetFieldInformation(value, "IncidentType", false);
        }
    }
}
