/*
 * Describes work orders to the shared item-type code: the server field names for owner, team,
 * status and last modification, the list heading texts, the statuses that count as finished, and
 * the related items to load for a record. CreateListItem maps one read response into a list entry
 * without touching the local database. SetUpMainScreen instead looks the record up in the cached
 * ReadResponse table and wraps it in a detail page. The related items, status list and new-item
 * page are rebuilt on each access.
 */
using System;
using System.Globalization;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.BusinessObjects.Major;
using iService.Models.LanneviaBusinessObjects.RelatedItems;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views;
using Xamarin.Forms;

namespace iService.Models.LanneviaBusinessObjects
{
    /// <summary>
    /// Item type for work orders. These use OwnedBy* field names and "LastModDateTime", where
    /// incidents and tasks use AssignedTo* and "LastModifiedDateTime".
    /// </summary>
    public class WorkOrder : UserLanneviaObjects
    {
        /// <summary>
        /// Rebuilt on every access, so each caller gets its own instances. A work order loads its
        /// journals and its customer, and none of the problem, change request or parent task items.
        /// </summary>
        public override System.Collections.Generic.List<RelatedItems.RelatedItems> BusinessObjectRelatedItems => new System.Collections.Generic.List<RelatedItems.RelatedItems>
        {
            new RelatedJournals(),
            new RelatedCustomerWorkOrder()
        };

        public override string LastModDate => "LastModDateTime";

        public override string MyItemsText => AppResources.MyWorkOrders;

        public override string NewItemText => AppResources.NewWorkOrder;

        public override bool NewItemVisible => true;

        public override string OwnedBy => "OwnedBy";

        public override string OwnedByTeam => "OwnedByTeam";

        public override string OwnedById => "OwnedByID";

        public override string OwnedByTeamId => "OwnedByTeamID";

        public override string Status => "Status";

        /// <summary>
        /// Work orders count as finished at either "Closed" or "Work Complete".
        /// </summary>
        public override string[] StatusExclusion => new[] { "Closed", "Work Complete" };

        /// <summary>
        /// Queried from the local WorkOrderStatus table on every access and cast to object to fit
        /// the shared list type, so a changed lookup table shows up on the next read.
        /// </summary>
        public override System.Collections.Generic.List<object> StatusList =>
            SqlDbBase.Instance.GetTable<WorkOrderStatus>().Cast<object>().ToList();

        public override string TeamItemsText => AppResources.TeamsWorkorders;

        /// <summary>
        /// Each access builds a new page with a fresh NewWorkOrderViewModel.
        /// </summary>
        public override ContentPage New => new BasePage(new NewWorkOrderViewModel());

        /// <summary>
        /// Field names are written out as literals here. They must stay in step with OwnedById and
        /// Status above.
        /// </summary>
        public override MainScreenItemModel CreateListItem(ReadResponse readResponse)
        {
            // Date and Time each parse CreatedDateTime separately under the active CSM culture.
            // When it is missing or unparsable, both fall back to DateTime's default, so Time
            // shows 00:00 rather than an empty field. Unlike tasks, BusObId is left unset on the
            // entry.
            var model = new MainScreenItemModel
            {
                Description = readResponse.ReadFieldInformation("Title"),
                Team = readResponse.ReadFieldInformation("OwnedByTeam"),
                BusObPublicId = readResponse.BusObPublicId,
                Date = !DateTime.TryParse(readResponse.ReadFieldInformation("CreatedDateTime"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var createdDateTime)
                    ? default(DateTime).ToString("dd/MM/yyyy")
                    : createdDateTime.ToString("dd/MM/yyyy"),
                Time = !DateTime.TryParse(readResponse.ReadFieldInformation("CreatedDateTime"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var createdDateFullDateTime)
                    ? default(DateTime).ToString("HH:mm")
                    : createdDateFullDateTime.ToString("HH:mm"),
                Icon = Models.BusinessObjects.Major.WorkOrder.StatusImage(readResponse.ReadFieldInformation("Status"),
                    (Color)Application.Current.Resources["Secondary"],
                    (Color)Application.Current.Resources["Primary"]),
                BusObRecId = readResponse.BusObRecId,
                OwnedById = readResponse.ReadFieldInformation("OwnedByID"),
                Status = readResponse.ReadFieldInformation("Status")
            };
            return model;
        }

        /// <summary>
        /// Returns null when the work order is not cached locally. SingleOrDefault throws if the
        /// record id is duplicated.
        /// </summary>
        public override ContentPage SetUpMainScreen(string busObRecId)
        {
            // The lookup matches the record id only, against every cached read response, whatever
            // its business object type.
            var incident1 =
                SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().SingleOrDefault(x => x.BusObRecId == busObRecId);
            // The cached row is passed as stored, with no server fetch here, so the page shows
            // whatever the cache currently holds.
            return incident1 == null ? null : new BasePage(new WorkOrderViewModel(incident1));
        }
    }
}
