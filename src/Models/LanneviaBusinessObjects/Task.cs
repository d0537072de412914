/*
 * Describes tasks for the main screen: their field names, status rules and related items, and how
 * a cached ReadResponse becomes a list entry or a page. It follows the same pattern as Incident,
 * with Title as the description, Closed as the only excluded status and the parent task as the
 * only related item. Starting a new task from the main screen is switched off.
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
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views;
using Xamarin.Forms;

namespace iService.Models.LanneviaBusinessObjects
{
    public class Task : UserLanneviaObjects
    {
        /// <summary>
        /// Field names used to read modification time, owner, team and status from a task's fields.
        /// </summary>
        public override string LastModDate => "LastModifiedDateTime";

        public override string OwnedByTeamId => "AssignedTeamID";

        public override string OwnedByTeam => "AssignedTeam";

        public override string OwnedById => "AssignedToID";

        public override string Status => "Status";

        public override string[] StatusExclusion => new[] { "Closed" };

        public override string MyItemsText => AppResources.MyTasks;

        public override string TeamItemsText => AppResources.TeamTask;

        public override string NewItemText => AppResources.NewTask;

        public override bool NewItemVisible => false;

        public override string OwnedBy => "AssignedTo";

        /// <summary>
        /// Read fresh from the cached TaskStatus table on each access.
        /// </summary>
        public override System.Collections.Generic.List<object> StatusList => SqlDbBase.Instance.GetTable<TaskStatus>().Cast<object>().ToList();

        /// <summary>
        /// A new list holding one RelatedParentTask is built on every read.
        /// </summary>
        public override System.Collections.Generic.List<RelatedItems.RelatedItems> BusinessObjectRelatedItems => new System.Collections.Generic.List<RelatedItems.RelatedItems>
        {
            new RelatedItems.RelatedParentTask()
        };

        /// <summary>
        /// Unlike the other types, this also copies BusObId into the list entry. A failed date
        /// parse shows DateTime's default value; the time is on the 24-hour clock.
        /// </summary>
        public override MainScreenItemModel CreateListItem(ReadResponse readResponse)
        {
            // Date and Time each parse CreatedDateTime separately with the active CsmCulture.
            // RoundtripKind keeps a UTC or offset marker in the parsed kind, and the value is
            // formatted as parsed.
            var model = new MainScreenItemModel
            {
                Description = readResponse.ReadFieldInformation("Title"),
                Team = readResponse.ReadFieldInformation("AssignedTeam"),
                BusObPublicId = readResponse.BusObPublicId,
                Date = !DateTime.TryParse(readResponse.ReadFieldInformation("CreatedDateTime"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var nameIdFieldCreatedDateTime)
                    ? default(DateTime).ToString("dd/MM/yyyy")
                    : nameIdFieldCreatedDateTime.ToString("dd/MM/yyyy"),
                Time = !DateTime.TryParse(readResponse.ReadFieldInformation("CreatedDateTime"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var texB)
                    ? default(DateTime).ToString("HH:mm")
                    : texB.ToString("HH:mm"),
                Icon = Models.BusinessObjects.Major.Task.StatusImage(readResponse.ReadFieldInformation("Status"),
                    (Color)Application.Current.Resources["Secondary"],
                    (Color)Application.Current.Resources["Primary"]),
                BusObRecId = readResponse.BusObRecId,
                BusObId = readResponse.BusObId,
                OwnedById = readResponse.ReadFieldInformation(OwnedById),
                Status = readResponse.ReadFieldInformation(Status)
            };
            return model;
        }

        public override ContentPage SetUpMainScreen(string recId)
        {
            // Only the local cache is consulted. Null is returned when the task is not cached, and
            // SingleOrDefault throws on duplicate record ids.
            var readResponse = SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().SingleOrDefault(x => x.BusObRecId == recId);
            return readResponse == null ? null : new BasePage(new TaskViewModel(readResponse));
        }
    }
}
