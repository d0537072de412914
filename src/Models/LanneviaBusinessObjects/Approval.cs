/*
 * Configures approvals as an owned, team-assigned item type by mapping the shared property names
 * onto approval column names. It supplies the fixed status choices and turns cached ReadResponse
 * rows into main-screen list entries. It also opens the detail page for a record found in the
 * local SQLite cache.
 */
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace iService.Models.LanneviaBusinessObjects
{
    public class Approval : UserLanneviaObjects
    {
        public override string LastModDate => "LastModifiedDateTime";

        public override string OwnedByTeamId => "TeamID";

        public override string OwnedByTeam => "TeamName";

        public override string OwnedById => "ApproverID";

        public override string Status => "Status";

        /// <summary>
        /// Every status in ApprovalStatus except Waiting appears here, so Waiting is the only
        /// status this list leaves out.
        /// </summary>
        public override string[] StatusExclusion => new string[] { "Approved", "Denied", "Abstained" };

        public override string MyItemsText => AppResources.MyApprovals;

        public override string TeamItemsText => AppResources.TeamsApprovals;

        public override string NewItemText => AppResources.NewApproval;

        public override bool NewItemVisible => false;

        public override string OwnedBy => "ApproverName";

        /// <summary>
        /// Each read builds fresh status models from ApprovalStatus and boxes them as objects.
        /// </summary>
        public override List<object> StatusList => ApprovalStatus.Cast<object>().ToList();

        public override List<RelatedItems.RelatedItems> BusinessObjectRelatedItems => new List<RelatedItems.RelatedItems> { new RelatedItems.RelatedParentApproval() };

        /// <summary>
        /// This is a property, not a field, so every access creates a new list of four models.
        /// </summary>
        private static IEnumerable<ApprovalStatusModel> ApprovalStatus => new List<ApprovalStatusModel>()
        {
            new ApprovalStatusModel{Status = "Waiting"},
            new ApprovalStatusModel{Status = "Approved"},
            new ApprovalStatusModel{Status = "Denied"},
            new ApprovalStatusModel{Status = "Abstained"},
        };

        /// <summary>
        /// Team falls back to ApproverName when TeamName is null or empty. Deadline is parsed twice
        /// with the active service's culture. If parsing fails, both Date and Time become "N/A";
        /// otherwise a deadline at half past two in the afternoon yields Time "14:30". The icon
        /// comes from the major Approval type, which gets the status and the app's Secondary and
        /// Primary colours.
        /// </summary>
        public override MainScreenItemModel CreateListItem(ReadResponse readResponse)
        {
            return new MainScreenItemModel
            {
                Description = readResponse.ReadFieldInformation("Details"),
                Team = string.IsNullOrEmpty(readResponse.ReadFieldInformation("TeamName"))
                    ? readResponse.ReadFieldInformation("ApproverName")
                    : readResponse.ReadFieldInformation("TeamName"),
                BusObPublicId = readResponse.BusObPublicId,
                Date = DateTime.TryParse(readResponse.ReadFieldInformation("Deadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var dateTime) ? dateTime.ToString("dd/MM/yyyy") : "N/A",
                Time = DateTime.TryParse(readResponse.ReadFieldInformation("Deadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var time) ? time.ToString("HH:mm") : "N/A",
                Icon = BusinessObjects.Major.Approval.StatusImage(readResponse.ReadFieldInformation("Status"),
                    (Color)Application.Current.Resources["Secondary"],
                    (Color)Application.Current.Resources["Primary"]),
                BusObRecId = readResponse.BusObRecId,
                OwnedById = readResponse.ReadFieldInformation("ApproverID"),
                Status = readResponse.ReadFieldInformation("Status")
            };
        }
        /// <summary>
        /// Returns null when no cached row has this BusObRecId; SingleOrDefault throws if more than
        /// one does.
        /// </summary>
        public override ContentPage SetUpMainScreen(string busObRecId)
        {
            var data =
                SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().SingleOrDefault(x => x.BusObRecId == busObRecId);

            return data != null ? new BasePage(new ApprovalViewModel(data)) : null;
        }
        /// <summary>
        /// Gives each status string its own object with a Status property for StatusList.
        /// </summary>
        private class ApprovalStatusModel : BusinessObjects.LanneviaBusinessObject
        {
            public string Status { get; set; }
        }
    }
}
