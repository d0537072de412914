/*
 * Finds the change request linked to a parent business object and keeps a copy of it in the local
 * cache. GetRelatedItems reads the parent's ChangeID, resolves the ChangeRequest business object
 * type and its schema, and searches for records whose RecID equals that value. It then fetches the
 * full record only when nothing is cached or the server copy is newer. CreateSearchResultsRequest
 * builds that search from schema field ids, and a missing link anywhere in the chain ends the call
 * without saving anything.
 */
using System;
using System.Globalization;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;

namespace iService.Models.LanneviaBusinessObjects.RelatedItems
{
    public class RelatedChangeRequest : RelatedItems
    {
        /// <summary>
        /// Server field names, whose field ids are resolved from the schema at run time.
        /// </summary>
        private readonly string _lastModDate = "LastModDateTime";
        private readonly string _changeId = "ChangeID";
        private readonly string _recId = "RecID";

        /// <summary>
        /// This method will get the related Change requests of the parent BusOb unless there is no Change request, then it will do nothing
        /// </summary>
        /// <param name="readResponse">The parent Business Object</param>
        public override void GetRelatedItems(ReadResponse readResponse)
        {
            if (string.IsNullOrEmpty(readResponse.ReadFieldInformation(_changeId)))
                return;
            // The Summary table maps type names to BusObIds; SingleOrDefault throws if two rows
            // are named ChangeRequest.
            var summary = SqlDbBase.Instance.DatabaseConnection.Table<Summary>()
                .SingleOrDefault(x => x.Name == "ChangeRequest");
            if (summary == null)
                return;
            var schemaResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, false, true);
            if (schemaResponse == null)
                return;
            var searchResultRequest = this.CreateSearchResultsRequest(readResponse, schemaResponse);
            var searchResult = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchResultRequest, false);
            if (searchResult == null)
                return;

            if (!searchResult.BusinessObjects.Any())
                return;

            // Index of the last search result; both the full fetch and the timestamp comparison
            // use that entry.
            var l = searchResult.BusinessObjects.Count - 1;

            // A cached related row decides whether a full fetch is needed; when there is none, the
            // record is fetched without comparing timestamps.
            var data = SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>().SingleOrDefault(x =>
                x.BusObRecId == searchResult.BusinessObjects[0].BusObRecId);

            ReadResponse relatedItem = null;
            if (data == null)
                relatedItem = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(
                    searchResult.BusinessObjects[l].BusObId,
                    searchResult.BusinessObjects[l].BusObRecId, false);
            else
            {
                var upLast = DateTime.TryParse(
                    searchResult.BusinessObjects[l].ReadFieldInformation(_lastModDate),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind, out var upDateTime);
                var startDateLast = DateTime.TryParse(data.ReadFieldInformation(_lastModDate),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind, out var startDateTime);
                // If either timestamp fails to parse, relatedItem stays null and the cache is left
                // unchanged.
                if (upLast && startDateLast)
                {
                    // Seconds and milliseconds are dropped from the server time before comparing.
                    // For example, 10:15:42.300 becomes 10:15:00, so a cached 10:15:00 is not
                    // older and no fetch happens.
                    upDateTime = upDateTime.AddSeconds(-upDateTime.Second)
                        .AddMilliseconds(-upDateTime.Millisecond);
                    if (upDateTime > startDateTime)
                        relatedItem = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(
                            searchResult.BusinessObjects[l].BusObId,
                            searchResult.BusinessObjects[l].BusObRecId, false);
                }
            }

            if (relatedItem != null)
            {
                // Only a newly fetched record is written, and the stored model links it to the
                // parent readResponse.
                SqlDbBase.Instance.InsertOrUpdate(
                    SqlDbBase.CreateLanneviaRelatedBusinessObjectModel(readResponse, relatedItem));
            }
        }

        private SearchResultsRequest CreateSearchResultsRequest(ReadResponse readResponse, SchemaResponse schema)
        {
            // Matches the parent's ChangeID against the change request's RecID field. If the
            // schema has no RecID field, FieldId is null, and SingleOrDefault throws if it has
            // two.
            var filter = new FilterInfo
            {
                Value = readResponse.ReadFieldInformation(_changeId),
                Operator = "eq",
                FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == _recId)?.FieldId
            };

            // Only the last-modified field is requested, which is the only value GetRelatedItems
            // reads from a result.
            var fields = new System.Collections.Generic.List<string>
            {
                schema.FieldDefinitions.SingleOrDefault(x => x.Name == _lastModDate)?.FieldId
            };
            // PageSize caps one page of results at 500.
            return new SearchResultsRequest
            {
                IncludeAllFields = false,
                Filters = new System.Collections.Generic.List<FilterInfo> { filter },
                BusObId = schema.BusObId,
                PageSize = 500,
                Fields = fields
            };
        }
    }
}
