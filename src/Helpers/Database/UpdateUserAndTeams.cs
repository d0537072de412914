/*
 * Syncs user records and teams from the server into the local database. UpdateUsers lists every
 * UserInfo record with only its last-modified field, deletes local users the server no longer has,
 * then fully downloads only the records that are new or changed, one record per request, storing
 * each as a Customer row and a UserInfo row along with its team memberships. UpdateTeams then
 * replaces the Team table with the server's team list. Teams are updated after users whether or
 * not the user step finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.BusinessObjects.Major;

namespace iService.Helpers.Database
{
    public class UpdateUserAndTeams
    {
        /// <summary>
        /// Progress of the user download; each record that returns data adds 100 / number of
        /// records to download.
        /// </summary>
        private double _progressValue;
        /// <summary>
        /// Name of the field whose server and local values are compared to decide whether a user
        /// changed.
        /// </summary>
        private const string LastMod = "LastModifiedDateTime";
        /// <summary>
        /// Field whose value, when not empty, is passed to the gallery image call to get the user's
        /// picture.
        /// </summary>
        private const string Avatar = "Avatar";

        public void UpdateItems()
        {
            UpdateUsers();
            UpdateTeams();
        }

        private void UpdateUsers()
        {
            Models.ViewModels.ActivityPopupViewModel.Instance.Progress = Resources.AppResources.SearchingForUpdates + "...";

            //Get Summary
            Summary summary =
                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("UserInfo",
                    true);

            if (summary == null) return;

            SchemaResponse schema =
                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, false, true);
            if (schema == null) return;

            // Only the last-modified field is requested, so the full user list comes back without
            // the other fields.
            List<string> requestedFields = new List<string>
            {
                schema.FieldDefinitions.SingleOrDefault(x => x.Name== LastMod)?.FieldId
            };

            //Get All UserInfos
            SearchResultsRequest searchResultsRequest =
                LanneviaSearchesApi.CreateNewDataRequest(summary.BusObId, new List<FilterInfo>(), requestedFields, false, false);
            SearchResultsResponse searchResultResponse = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, true);
            // Stopping on an empty result keeps every local user from being deleted by the loop
            // below.
            if (searchResultResponse == null || !searchResultResponse.BusinessObjects.Any()) return;

            List<UserInfo> currentUsers = SqlDbBase.Instance.GetTable<UserInfo>().ToList();

            // Local users whose record id is missing from the server list are deleted;
            // SingleOrDefault throws if the server list holds the same id twice.
            foreach (UserInfo customer in currentUsers)
            {
                if (searchResultResponse.BusinessObjects.SingleOrDefault(x => x.BusObRecId == customer.BusObRecId) == null)
                {
                    SqlDbBase.Instance.DatabaseConnection.Delete(customer);
                }
            }

            List<ReadResponse> businessObjects = CreateNewSearchResult(searchResultResponse, currentUsers);
            
            //Create Search Result And Get Full UserInfos
            SearchResultsRequest request = new SearchResultsRequest()
            {
                IncludeAllFields = false,
                IncludeSchema = false,
                // The fields that Customer's and UserInfo's models read; UserInfo's include the
                // last-modified field, which the next update compares against.
                Fields = new Customer().GetFields(summary).Union(new UserInfo().GetFields()).ToList(),
                BusObId = summary.BusObId,
                Filters = new List<FilterInfo>()
            };

            int count = 0;
            foreach (ReadResponse businessObject in businessObjects)
            {
                Models.ViewModels.ActivityPopupViewModel.Instance.Progress =$"{Resources.AppResources.Downloading} {++count} of {businessObjects.Count}...";
                // The request carries this record's id as an eq filter on the first record-id
                // field, and the filter is cleared once the record is stored.
                request.Filters.Add(new FilterInfo
                {
                    FieldId = schema.FirstRecIdField,
                    Operator = "eq",
                    Value = businessObject.BusObRecId
                });
                SearchResultsResponse customerResponse = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(request, false);
                if (customerResponse == null) return;

                if (customerResponse.BusinessObjects.Any())
                {
                    _progressValue += 100 / (double) businessObjects.Count;
                    Models.ViewModels.ActivityPopupViewModel.Instance.SpinnerCounter =
                        $"{_progressValue:0.00}%";
                    byte[] list = null;

                    foreach (ReadResponse response in customerResponse.BusinessObjects)
                    {
                        // Image bytes are fetched only when the avatar field holds a value, and
                        // are passed to both the Customer and the UserInfo models.
                        if (!string.IsNullOrEmpty(response.ReadFieldInformation(Avatar)))
                        {
                            list =  LanneviaCoreApi.Instance.CoreGetGalleryImageV1(response.ReadFieldInformation(Avatar));
                        }

                        //Save To Table
                        SqlDbBase.Instance.InsertOrUpdate(Customer.CreateSqlModel(response, list));

                        //Update Teams
                        TeamsV2Response teamResponse = LanneviaTeamsApi.Instance.TeamsGetUsersTeamsV2(response.BusObRecId, true);
                        if (teamResponse != null)
                        {
                            // Old memberships are removed before the new ones are inserted, so a
                            // team the user left loses its row; when the team call returns null
                            // the old rows stay and UserInfo gets a null team list.
                            SqlDbBase.Instance.DatabaseConnection.Table<UserTeamMemberShipModel>().Delete(x => x.RecordId == businessObject.BusObRecId);
                            foreach (Team team in teamResponse.Teams)
                            {
                                SqlDbBase.Instance.InsertOrUpdate(new UserTeamMemberShipModel
                                {
                                    RecordId = response.BusObRecId,
                                    TeamId = team.TeamId,
                                    TeamName = team.TeamName
                                });
                            }
                        }

                        SqlDbBase.Instance.InsertOrUpdate(UserInfo.CreateSqlModel(response, list, teamResponse?.Teams));
                    }

                    request.Filters.Clear();
                }
            }
        }

        /// <summary>
        /// Returns the server records to download: each one with no local row, and each whose
        /// server last-modified value is later than the local one. Both values are parsed with the
        /// active service's culture, and if either fails to parse the record counts as unchanged
        /// and is skipped.
        /// </summary>
        private static List<ReadResponse> CreateNewSearchResult(SearchResultsResponse searchResultResponse, IReadOnlyCollection<UserInfo> currentCustomers)
        {
            List<ReadResponse> dowBusinessObjects = new List<ReadResponse>();
            foreach (ReadResponse item in searchResultResponse.BusinessObjects)
            {
                var currentUser = currentCustomers.SingleOrDefault(x => x.BusObRecId == item.BusObRecId);
                if (currentUser == null)
                {
                    dowBusinessObjects.Add(item);
                    continue;
                }

                bool itemParse = DateTime.TryParse(
                    item.Fields.SingleOrDefault(x => x.Name == LastMod)?.Value,
                    System.Globalization.CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    System.Globalization.DateTimeStyles.RoundtripKind, out var sitePulledDate);

                bool lastModParse = DateTime.TryParse(currentUser.LastModifiedDateTime,
                    System.Globalization.CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    System.Globalization.DateTimeStyles.RoundtripKind, out var localDate);
                if (!itemParse || !lastModParse || sitePulledDate <= localDate) continue;
                dowBusinessObjects.Add(item);
            }

            return dowBusinessObjects;
        }

        /// <summary>
        /// All Team rows are deleted before the fetch, so a null response or an exception leaves
        /// the table empty; an exception is shown in a message box and not rethrown.
        /// </summary>
        private static void UpdateTeams()
        {
            try
            {
                SqlDbBase.Instance.DatabaseConnection.DeleteAll<Team>();
                TeamsV2Response teamResponse = LanneviaTeamsApi.Instance.TeamsGetTeamsV2Async(true);
                if (teamResponse == null) return;
                foreach (Team team in teamResponse.Teams)
                {
                    // Each stored team is marked with the Team type name.
                    team.Type = Enum.TeamType.Team.ToString();
                    SqlDbBase.Instance.InsertOrUpdate(team);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Teams update error", ex.Message ?? "", "OK");
            }
        }
    }
}
