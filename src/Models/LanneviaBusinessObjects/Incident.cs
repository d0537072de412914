/*
 * Describes incidents for the main screen: the field names and status rules for this business
 * object, the related items gathered for it, and how a cached ReadResponse becomes a list entry or
 * a page. Unlike ConfigurationItem, it works on generic ReadResponse rows and reads values by
 * field name, using the name properties declared here for owner and status. Pages open straight
 * from the cached ReadResponse with no template step.
 */
using System;
using System.Collections.Generic;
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
    public class Incident : UserLanneviaObjects
    {
        /// <summary>
        /// Being expression-bodied, each read builds a new list of four fresh related-item objects,
        /// so nothing is shared between reads.
        /// </summary>
        public override List<RelatedItems.RelatedItems> BusinessObjectRelatedItems => new List<RelatedItems.RelatedItems>
        {
            new RelatedJournals(),
            new RelatedProblem(),
            new RelatedChangeRequest(),
            new RelatedCustomerIncident()
        };

        public override string LastModDate => "LastModifiedDateTime";

        public override string MyItemsText => AppResources.MyIncidents;

        public override ContentPage New => new BasePage(new NewIncidentViewModel());

        public override string NewItemText => AppResources.NewIncident;

        public override bool NewItemVisible => true;

        /// <summary>
        /// These are field names, not values; OwnedById and Status are passed to
        /// ReadFieldInformation in CreateListItem.
        /// </summary>
        public override string OwnedBy => "AssignedTo";

        public override string OwnedByTeam => "AssignedTeam";

        public override string OwnedById => "AssignedToID";

        public override string OwnedByTeamId => "AssignedTeamID";

        public override string Status => "Status";

        /// <summary>
        /// Closed and Resolved form the exclusion set, and a new array is returned on each read.
        /// </summary>
        public override string [] StatusExclusion => new [] {"Closed", "Resolved"};

        /// <summary>
        /// Queries the cached IncidentStatus table every time the property is read.
        /// </summary>
        public override List<object> StatusList => SqlDbBase.Instance.GetTable<IncidentStatus>().Cast<object>().ToList();

        public override string TeamItemsText => AppResources.TeamsIncidents;

        /// <summary>
        /// A missing or unparsable CreatedDateTime shows DateTime's default date and time, not an
        /// empty field. Time uses "HH", the 24-hour clock.
        /// </summary>
        public override MainScreenItemModel CreateListItem(ReadResponse readResponse)
        {
            // The culture comes from the active service's CsmCulture, and CreatedDateTime is
            // parsed twice, once for Date and once for Time, with the same input and culture.
            // RoundtripKind keeps the kind the string states, and the value is formatted without
            // conversion, so a value ending in Z is shown in UTC.
            var model = new MainScreenItemModel
            {
                Description = readResponse.ReadFieldInformation("ShortDescription"),
                Team = readResponse.ReadFieldInformation("AssignedTeam"),
                BusObPublicId = readResponse.BusObPublicId,
                Date = !DateTime.TryParse(readResponse.ReadFieldInformation("CreatedDateTime"),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind, out var nameIdFieldCreatedDateTime)
                    ? default(DateTime).ToString("dd/MM/yyyy")
                    : nameIdFieldCreatedDateTime.ToString("dd/MM/yyyy"),
                Time = !DateTime.TryParse(readResponse.ReadFieldInformation("CreatedDateTime"),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind, out var texB)
                    ? default(DateTime).ToString("HH:mm")
                    : texB.ToString("HH:mm"),
                Icon = Models.BusinessObjects.Major.Incident.StatusImage(readResponse.ReadFieldInformation(Status),
                    (Color) Application.Current.Resources["Secondary"],
                    (Color) Application.Current.Resources["Primary"]),
                BusObRecId = readResponse.BusObRecId,
                OwnedById = readResponse.ReadFieldInformation(OwnedById),
                Status = readResponse.ReadFieldInformation(Status)
            };
            return model;
        }

        public override ContentPage SetUpMainScreen(string busObRecId)
        {
            // Looks the incident up only in the local cache. A missing record yields null, and
            // SingleOrDefault throws if two cached rows share the id.
            var incident1 =
                SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().SingleOrDefault(x => x.BusObRecId == busObRecId);
            return incident1 == null ? null : new BasePage(new IncidentViewModel(incident1));
        }
    }
}
