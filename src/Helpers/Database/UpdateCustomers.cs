/*
 * Synchronizes the local Customer table with the server. A search for all customer ids with their
 * last-modified field drives three steps: local customers missing from the results are deleted,
 * CreateNewSearchResult picks new or newer ones, and each picked customer is fetched with a
 * record-id filter and upserted with any avatar image. A missing summary, a missing schema or an
 * empty result ends the method before anything changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;

namespace iService.Helpers.Database
{
    public class UpdateCustomers
    {
        private double _progressValue;
        /// <summary>
        /// Field name used both to find the schema field id and to read the value from each search
        /// result row.
        /// </summary>
        private const string LastMod = "LastModDateTime";
        private const string Avatar = "Avatar";

        public void UpdateItems()
        {
            ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.SearchingForUpdates}...";

            var busObSummary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(nameof(Customer), true);
            if (busObSummary == null)
                return;

            var returnSchema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(busObSummary.BusObId, false, true);
            if (returnSchema == null)
                return;

            var currentCustomers = SqlDbBase.Instance.GetTable<Customer>().ToList();

            var fieldIds = new List<string>
            {
                returnSchema.FieldDefinitions.SingleOrDefault(x=> x.Name == LastMod)?.FieldId
            };

            var searchResultsRequest = LanneviaSearchesApi.CreateNewDataRequest(busObSummary.BusObId, new List<FilterInfo>(), fieldIds,
                false, false, 50000);

            var returnSearchResult = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultsRequest, true);
            // Returning here also skips deletion, so an empty server result leaves the local table
            // untouched.
            if (returnSearchResult == null || !returnSearchResult.BusinessObjects.Any())
                return;

            foreach (var customer in currentCustomers)
            {
                var foundCustomer = returnSearchResult.BusinessObjects.SingleOrDefault(x => x.BusObRecId == customer.BusObRecId);
                if (foundCustomer == null)
                {
                    // this customer was deleted..
                    SqlDbBase.Instance.DatabaseConnection.Delete(customer);
                }
            }

            var createNewSearch = CreateNewSearchResult(returnSearchResult, currentCustomers);

            // One request object carrying the customer's field list is reused for every download;
            // only its filter changes per customer.
            var searchResultTime = new SearchResultsRequest
            {
                IncludeAllFields = false,
                IncludeSchema = false,
                Fields = new Customer().GetFields(busObSummary),
                BusObId = busObSummary.BusObId,
                Filters = new List<FilterInfo>()
            };

            var number = 0;
            foreach (var readResponse in createNewSearch)
            {
                ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.Downloading} {++number} of {createNewSearch.Count}...";
                // The filter matches the schema's first record-id field against this customer's
                // BusObRecId, so the search targets just that customer.
                searchResultTime.Filters.Add(new FilterInfo { FieldId = returnSchema.FirstRecIdField, Operator = "eq", Value = readResponse.BusObRecId });
                var singleCustomer = LanneviaConnector.LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultTime, false);

                // Progress is counted only when the customer is found, so missed lookups leave the
                // total below 100; a null response is skipped.
                if (singleCustomer?.BusinessObjects != null && singleCustomer.BusinessObjects.Any())
                {
                    _progressValue += 100.0 / createNewSearch.Count;
                    ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";

                    byte[] value = null;

                    foreach (var item in singleCustomer.BusinessObjects)
                    {
                        // When the Avatar field holds a value, it is passed to
                        // CoreGetGalleryImageV1 and the returned bytes are stored with the
                        // customer.
                        if (!string.IsNullOrEmpty(item.ReadFieldInformation(Avatar)))
                            value = LanneviaCoreApi.Instance.CoreGetGalleryImageV1(item.ReadFieldInformation(Avatar));

                        SqlDbBase.Instance.InsertOrUpdate(Customer.CreateSqlModel(item, value));
                    }
                }
                // Clearing after each customer keeps filters from piling up; without it, the next
                // search would also carry this customer's filter.
                searchResultTime.Filters.Clear();
            }
        }

        private static List<ReadResponse> CreateNewSearchResult(SearchResultsResponse searchResultResponse, IReadOnlyCollection<Customer> currentCustomers)
        {
            var returnList = new List<ReadResponse>();

            foreach (var item in searchResultResponse.BusinessObjects)
            {
                var foundCustomer = currentCustomers.SingleOrDefault(x => x.BusObRecId == item.BusObRecId);
                if (foundCustomer == null)
                {
                    returnList.Add(item);
                    continue;
                }

                var lastMod = item.Fields.SingleOrDefault(x => x.Name == LastMod)?.Value;

                var defined = DateTime.TryParse(lastMod, CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind,
                    out var parsedDate);

                // Unlike configuration items, the local date is a string, and it is parsed with
                // the same culture as the server value.
                var customerDefined = DateTime.TryParse(foundCustomer.LastModDateTime, CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind, out var customerDateTime);

                // An existing customer is queued only when both dates parse and the server's is
                // strictly later, with no truncation. For example, server 10:15:42 against local
                // 10:15:40 is queued, while an unparsable date on either side never is.
                if (defined && customerDefined && parsedDate > customerDateTime)
                    returnList.Add(item);
            }

            return returnList;
        }
    }
}
