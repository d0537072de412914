/*
 * Finds the problem a record links to through its LinkedProblem field and caches it as a related
 * business object. The Problem schema comes from the cached Summary named Problem. An ad-hoc
 * search by RecID returns the problem with only its last-modified time. The full problem is
 * fetched and stored when it is not cached yet or the server copy is newer by the minute. A
 * missing value, empty search or null reply returns without storing anything.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;

namespace iService.Models.LanneviaBusinessObjects.RelatedItems
{
    public class RelatedProblem : RelatedItems
    {
        private readonly string _lastModDate = "LastModifiedDateTime";
        private readonly string _linkedProblem = "LinkedProblem";
        private readonly string _recId = "RecID";

        public override void GetRelatedItems(ReadResponse readResponse)
        {
            string problemId = readResponse.ReadFieldInformation(_linkedProblem);
            // A record with no linked problem returns here.
            if (string.IsNullOrEmpty(problemId))
                return;

            // The schema used for the search belongs to the summary named "Problem", so the
            // LinkedProblem value is matched against that object's RecID.
            Summary summary = SqlDbBase.Instance.DatabaseConnection.Table<Summary>()
                .SingleOrDefault(x => x.Name == "Problem");
            // Without a cached Problem summary, no search can be built and nothing is
            // stored.
            if (summary == null)
                return;
            // The schema is requested by the summary's BusObId, so the search targets the Problem
            // object.
            SchemaResponse schema =
                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, false, true);
            if (schema == null)
                return;

            // Create search request
            SearchResultsRequest searchParameters = CreateSearchResultsRequest(readResponse, schema);

            // Send request
            SearchResultsResponse searchResult =
                LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchParameters, false);
            if (searchResult == null)
                return;

            if (!searchResult.BusinessObjects.Any())
                return;

            // rid indexes the last result, the one fetched and compared below.
            int rid = searchResult.BusinessObjects.Count - 1;
            // Unlike RelatedParentTask, the cache is looked up by the first result's rec id alone,
            // not by this record as parent, so a row cached for another record also matches.
            // SingleOrDefault throws if the problem is cached more than once.
            RelatedBusinessResponse saveBusinessResponse =
                SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>()
                    .SingleOrDefault(x => x.BusObRecId == searchResult.BusinessObjects[0].BusObRecId);
            ReadResponse businessResponse = null;
            if (saveBusinessResponse == null)
            {
                businessResponse =
                    LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(
                        searchResult.BusinessObjects[rid].BusObId,
                        searchResult.BusinessObjects[rid].BusObRecId, false);
            }
            else
            {
                // If either time fails to parse in the service culture, nothing is fetched or
                // stored.
                bool getBusObId = System.DateTime.TryParse(
                    searchResult.BusinessObjects[rid].ReadFieldInformation(_lastModDate),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    System.Globalization.DateTimeStyles.RoundtripKind, out System.DateTime currentTime);
                bool getSavedTime = System.DateTime.TryParse(saveBusinessResponse.ReadFieldInformation(_lastModDate),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    System.Globalization.DateTimeStyles.RoundtripKind, out System.DateTime savedTime);
                if (getBusObId && getSavedTime)
                {
                    // Drops seconds and milliseconds from the server time. For example,
                    // 08:30:59.900 becomes 08:30:00, which triggers a fetch against a saved
                    // 08:29:59 but not against a saved 08:30:00.
                    currentTime = currentTime
                        .AddSeconds(-currentTime.Second)
                        .AddMilliseconds(-currentTime.Millisecond);
                    if (currentTime > savedTime)
                        businessResponse =
                            LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(
                                searchResult.BusinessObjects[rid].BusObId,
                                searchResult.BusinessObjects[rid].BusObRecId, false);
                }
            }

            if (businessResponse == null)
                return;
            // Stores the related model built from this record and the fetched problem.
            SqlDbBase.Instance.InsertOrUpdate(
                SqlDbBase.CreateLanneviaRelatedBusinessObjectModel(readResponse, businessResponse));
        }

        private SearchResultsRequest CreateSearchResultsRequest(ReadResponse readResponse, SchemaResponse schema)
        {
            // Matches the problem's RecID against the LinkedProblem value read from the record.
            var filter = new FilterInfo
            {
                Value = readResponse.ReadFieldInformation(_linkedProblem),
                Operator = "eq",
                FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == _recId)?.FieldId
            };

            // Set fields that should be returned by the searchResult request
            var fields = new List<string>
            {
                schema.FieldDefinitions.SingleOrDefault(x => x.Name == _lastModDate)?.FieldId
            };

            // Asks only for LastModifiedDateTime, the one value compared before fetching the full
            // problem, with at most 500 results per page.
            SearchResultsRequest searchParameters = new SearchResultsRequest
            {
                IncludeAllFields = false,
                Filters = new List<FilterInfo> { filter },
                BusObId = schema.BusObId,
                PageSize = 500,
                Fields = fields
            };

            return searchParameters;
        }
    }
}
