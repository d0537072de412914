/*
 * Brings the local ConfigurationItem table in line with the server. It looks up the object's
 * summary and schema, then runs one ad hoc search that returns only the last-modified field for up
 * to 50000 records. Local items whose record id is absent from the results are deleted. New or
 * newer records are then fetched in full by record id and upserted. A missing summary, a missing
 * schema or an empty search ends the method early with no changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.BusinessObjects;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;

namespace iService.Helpers.Database
{
    public class UpdateConfigItems
    {
        /// <summary>
        /// Progress is held per instance and starts at zero, separate from the static import
        /// progress.
        /// </summary>
        private double _progressValue;
        private const string LastMod = "LastModifiedDateTime";

        public void UpdateConfigurationItems()
        {
            ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.SearchingForUpdates}...";

            var busObSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(nameof(ConfigurationItem), true);
            if (busObSummary == null)
                return;

            var returnSchema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(busObSummary.BusObId, false, true);
            if (returnSchema == null)
                return;

            var currentItems = SqlDbBase.Instance.GetTable<ConfigurationItem>().ToList();

            // Only the last-modified field is requested; if the schema has no such field, the list
            // holds a single null id.
            var fieldIds = new List<string>
            {
                returnSchema.FieldDefinitions.SingleOrDefault(x=> x.Name == LastMod)?.FieldId
            };

            var searchResultsRequest = LanneviaSearchesApi.CreateNewDataRequest(busObSummary.BusObId, new List<FilterInfo>(), fieldIds,
                false, false, 50000);

            var returnSearchResult = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, true);
            // Returning on an empty result also skips the deletion pass below, so local items are
            // not removed when the server returns none.
            if (returnSearchResult == null || !returnSearchResult.BusinessObjects.Any())
                return;

            foreach (var item in currentItems)
            {
                var foundStaff = returnSearchResult.BusinessObjects.SingleOrDefault(x => x.BusObRecId == item.BusObRecId);
                if (foundStaff == null)
                {
                    // item was deleted..
                    SqlDbBase.Instance.DatabaseConnection.Delete(item);
                }
            }

            var createNewSearch = CreateNewSearchResult(returnSearchResult, currentItems);

            var number = 0;
            foreach (var readResponse in createNewSearch)
            {
                ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.Downloading} {++number} of {createNewSearch.Count} items...";
                var returnValue = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(readResponse.BusObId, readResponse.BusObRecId, false);
                if (returnValue != null)
                    SqlDbBase.Instance.InsertOrUpdate(new ConfigurationItem().CreateSqlModel(returnValue));

                // Each queued item adds 100 / count percent, whether or not its download returned
                // data.
                _progressValue += 100.0 / createNewSearch.Count;
                ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";
            }
        }

        private static List<ReadResponse> CreateNewSearchResult(SearchResultsResponse searchResultResponse, IReadOnlyCollection<ConfigurationItem> currentItems)
        {
            var returnList = new List<ReadResponse>();

            foreach (var item in searchResultResponse.BusinessObjects)
            {
                var foundItem = currentItems.SingleOrDefault(x => x.BusObRecId == item.BusObRecId);
                if (foundItem == null)
                {
                    returnList.Add(item);
                    continue;
                }

                var lastMod = item.Fields.SingleOrDefault(x => x.Name == LastMod)?.Value;
                // The server date is parsed with the active service's culture. If parsing fails,
                // parsedDate is DateTime.MinValue, which falls below any stored date and so is
                // skipped.
                var defined = DateTime.TryParse(lastMod, CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind,
                    out var parsedDate);

                if (defined || foundItem.LastModifiedDateTime != null)
                {
                    // Seconds and milliseconds are dropped before comparing. A server time of
                    // 10:15:42.300 becomes 10:15:00, so it counts as newer than a stored 10:14:00
                    // but not newer than a stored 10:15:00.
                    var date = parsedDate.AddSeconds(-parsedDate.Second);
                    date = date.AddMilliseconds(-parsedDate.Millisecond);

                    // A local item with no stored date is never queued, whatever the server
                    // reports.
                    if (foundItem.LastModifiedDateTime == null || date <= foundItem.LastModifiedDateTime)
                        continue;

                    returnList.Add(item);
                }
            }

            return returnList;
        }
    }
}
