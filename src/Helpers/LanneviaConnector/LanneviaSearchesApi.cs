/*
 * Wraps two search calls to the server: ad-hoc searches posted as a SearchResultsRequest, and
 * quick searches posted with an optional includeLinks query value. CreateNewDataRequest builds the
 * ad-hoc request that SearchesGetSearchResultsAdHocV1 then posts. Both calls go through the base
 * class's Call, which receives the caller's displayError flag.
 */
using System.Collections.Generic;
using iService.Connector.Model;

namespace iService.Helpers.LanneviaConnector
{
    /// <summary>
    /// Ad-hoc and quick searches.
    /// </summary>
    public class LanneviaSearchesApi : LanneviaApiBase
    {
        private static LanneviaSearchesApi _instance;

        public static LanneviaSearchesApi Instance
        {
            // Created on the first read and reused after that; setting it to null makes the next
            // read create a new one.
            get => _instance ?? (_instance = new LanneviaSearchesApi());
            set => _instance = value;
        }

        /// <summary>
        /// A search of busObId for the fields with these ids; at most pageSize records.
        /// </summary>
        public static SearchResultsRequest CreateNewDataRequest(string busObId, List<FilterInfo> filters, List<string> fields, bool includeAllFields, bool includeSchema, int pageSize = 50000)
        {
            // pageSize is 50000 unless the caller gives another; the filters and fields lists are
            // stored as passed, not copied.
            return new SearchResultsRequest
            {
                BusObId = busObId,
                Filters = filters,
                Fields = fields,
                IncludeAllFields = includeAllFields,
                IncludeSchema = includeSchema,
                PageSize = pageSize
            };
        }

        public SearchResultsResponse SearchesGetSearchResultsAdHocV1(SearchResultsRequest request, bool displayError = false)
        {
            return Call(api => api.Post<SearchResultsResponse>("api/V1/getsearchresults", request), displayError);
        }

        public SimpleResultsList SearchesGetQuickSearchResultsV1(QuickSearchRequest request, bool? includeLinks, bool displayError = false)
        {
            return Call(api => api.Post<SimpleResultsList>("api/V1/getquicksearchresults" + Query(("includeLinks", includeLinks)), request), displayError);
        }
    }
}
