/* File Header

    File Name           : Approval.cs
    Application Name   : iService
    File Type           : C# file
    Created Date        : 23 May 2021

*/

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using iService.SelfService.Models.ViewModels;
using iService.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iService.SelfService.Models.LanneviaBusinessObjects
{
    /// <summary>
    /// Configures the customer approvals list: its labels, the fields it reads, the server filters
    /// for open and closed approvals, how each returned record becomes a list row, and which page
    /// opens for a record.
    /// </summary>
    public class Approval : CustomerLanneviaObjects
    {
        /// <summary>
        /// MyItemsText labels the open list and TeamItemsText labels the closed one; the first word
        /// comes from resources and the word Approvals is fixed English.
        /// </summary>
        public override string MyItemsText => AppResources.Open + " " + "Approvals";

        public override string TeamItemsText => AppResources.Closed + " " + "Approvals";

        public override string NewItemText => AppResources.New + " " + "Approvals";

        public override bool NewItemVisible => false;

        /// <summary>
        /// CreateFilter sends these three statuses as its status filters when closedItems is true.
        /// </summary>
        public override string[] StatusExclusion => new[] { "Denied", "Approved", "Abstained" };

        /// <summary>
        /// CreateFilter sends this single status as its status filter when closedItems is false.
        /// </summary>
        public string[] StatusInclusion => new[] { "Waiting" };

        public override List<string> FieldList => new()
        {
        "ApproverName",
        "Details",
        "TeamName",
        "Deadline",
        "Status",
        "CreatedCulture",
        };

        /// <summary>
        /// Builds the filters by field id. They are an approver-email match on the active customer,
        /// one equality filter per status and, for closed items only, a created-after cutoff. For
        /// example, closedItems false gives two filters (email, Waiting) and true gives five
        /// (email, Denied, Approved, Abstained, cutoff).
        /// </summary>
        public override List<FilterInfo> CreateFilter(SchemaResponse schema, bool closedItems)
        {
            var filters = new List<FilterInfo>
            {
                new()
                {
                    // SingleOrDefault leaves FieldId null when the schema has no field of that
                    // name and throws if the name appears more than once; the Status and
                    // CreatedDateTime lookups behave the same way.
                    FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "ApproverEmail")?.FieldId,
                    Operator = "eq",
                    Value = StaticData.Instance.ActiveCustomer.ReadFieldInformation("Email")
                }
            };

            var statusFilters = closedItems ? StatusExclusion : StatusInclusion;
            filters.AddRange(statusFilters.Select(status => new FilterInfo
            {
                FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId,
                Operator = "eq",
                Value = status
            }));

            // Open approvals return here, so they carry no age limit.
            if (!closedItems)
                return filters;

            // The cutoff is one year before now, written with the culture named by CsmCulture;
            // with gt, an approval created thirteen months ago is left out of the closed list.
            filters.Add(new FilterInfo
            {
                FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "CreatedDateTime")?.FieldId,
                Value = DateTime.Now.AddYears(-1).ToString(CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture)),
                Operator = "gt"
            });

            return filters;
        }

        public override MainScreenItemModel CreateMenuItem(ReadResponse readResponse)
        {
            // Both parses read the same Deadline value with the service culture; one feeds the
            // date and one the time, and a failed parse shows N/A in that slot. In dd/MM/yyyy the
            // slash is the current culture's date separator, and HH:mm gives a 24-hour time.
            var isValidCreatedDate = DateTime.TryParse(readResponse.ReadFieldInformation("Deadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var createdDate);
            var isValidCreatedTime = DateTime.TryParse(readResponse.ReadFieldInformation("Deadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var createdTime);

            return new MainScreenItemModel
            {
                Description = readResponse.ReadFieldInformation("Details"),
                Team = string.IsNullOrEmpty(readResponse.ReadFieldInformation("TeamName"))
                    ? readResponse.ReadFieldInformation("ApproverName")
                    : readResponse.ReadFieldInformation("TeamName"),
                BusObPublicId = readResponse.BusObPublicId,
                Date = isValidCreatedDate
                    ? $"{createdDate:dd/MM/yyyy}"
                    : "N/A",
                Time = isValidCreatedTime
                    ? $"{createdTime:HH:mm}"
                    : "N/A",
                Icon = iService.Models.BusinessObjects.Major.Approval.StatusImage(readResponse.ReadFieldInformation("Status"),
                        (Color)Application.Current.Resources["Secondary"],
                        (Color)Application.Current.Resources["Primary"]
                    ),
                BusObRecId = readResponse.BusObRecId,
                BusObId = readResponse.BusObId,
                OwnedById = readResponse.ReadFieldInformation("ApproverID"),
                Status = readResponse.ReadFieldInformation("Status"),
            };
        }

        public override ContentPage SetUpMainScreen(ReadResponse readResponse)
        {
            // No record gives an empty page.
            if (readResponse is null)
            {
                return new ContentPage();
            }

            var parentRecId = readResponse.ReadFieldInformation("ParentRecID");
            var parentTypeId = readResponse.ReadFieldInformation("ParentTypeID");

            // The progress text is set before the parent download so the activity popup names what
            // is being fetched.
            ActivityPopupViewModel.Instance.Progress = $"{AppResources.Downloading} {AppResources.Parent}";
            ReadResponse parentReadResponse = null;
            // Without ParentRecID no request is made and the view model gets a null parent;
            // otherwise the parent is fetched by its type id and record id.
            if (!string.IsNullOrEmpty(parentRecId))
            {
                parentReadResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(parentTypeId, parentRecId, true);
            }

            return new BasePage(new CustomerApprovalViewModel(readResponse, parentReadResponse));
        }
    }
}
