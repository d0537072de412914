/*
 * Mirrors a record's server-side Journal children in the local RelatedBusinessResponse table.
 * GetRelatedItems resolves the Journal summary and schema by name, then searches for Journals
 * whose ParentRecID equals the record's BusObRecId. DeleteItems runs next and drops local rows
 * missing from that result. The rest of GetRelatedItems compares each remaining result with its
 * local copy and queues only new or newer records. These are fetched in a single batch read and
 * stored as related rows of the record. Both the cleanup and the refresh work from the same search
 * result, so deletion always happens before any insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;

namespace iService.Models.LanneviaBusinessObjects.RelatedItems
{
    public class RelatedJournals : RelatedItems
    {
        /// <summary>
        /// The Journal schema uses this field name for its modification time, which differs from
        /// the name used in the customer classes.
        /// </summary>
        readonly string _lastModDate = "LastModifiedDateTime";

        public override void GetRelatedItems(ReadResponse readResponse)
        {
            var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Journal", false);

            if (summary == null)
                return;

            // The schema is looked up by the summary's business object id, which the search
            // request then targets.
            var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, false, true);

            if (schema == null)
                return;

            var searchRequest = CreateSearchResultsRequest(readResponse, schema);
            var searchResult = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchRequest);

            if (searchResult == null)
                return;


            // Cleanup runs before the refresh loop, so rows that disappeared on the server are
            // gone before new ones are written.
            DeleteItems(readResponse, summary, searchResult);

            var batchRequest = new BatchReadRequest { ReadRequests = new List<ReadRequest>() };

            foreach (var businessObject in searchResult.BusinessObjects)
            {
                // A missing local row means the Journal has never been stored, so it is queued
                // without any date check.
                var busObRecord = SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>().SingleOrDefault(x => x.BusObRecId == businessObject.BusObRecId);

                if (busObRecord == null)
                {
                    batchRequest.ReadRequests.Add(new ReadRequest
                    {
                        BusObId = businessObject.BusObId,
                        BusObRecId = businessObject.BusObRecId
                    });

                    continue;
                }

                var success = DateTime.TryParse(businessObject.ReadFieldInformation(_lastModDate), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var serverTime);
                var success1 = DateTime.TryParse(busObRecord.ReadFieldInformation(_lastModDate), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var localTime);

                // If either date fails to parse, an existing local row is left untouched and not
                // queued.
                if (!success || !success1)
                    continue;

                // Truncating to the minute means a server time of 14:05:40 becomes 14:05:00, which
                // only counts as newer than a stored 14:04:59 or earlier.
                serverTime = serverTime.AddSeconds(-serverTime.Second).AddMilliseconds(-serverTime.Millisecond);

                if (serverTime > localTime)
                {
                    batchRequest.ReadRequests.Add(new ReadRequest
                    {
                        BusObId = businessObject.BusObId,
                        BusObRecId = businessObject.BusObRecId
                    });
                }
            }

            // With nothing new or changed, the batch call is skipped entirely.
            if (!batchRequest.ReadRequests.Any())
                return;

            var batchReadResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectBatchV1(batchRequest);

            if (batchReadResponse == null)
                return;

            // Each response is stored as a related object of the parent record passed in.
            foreach (var businessObject in batchReadResponse.Responses)
                SqlDbBase.Instance.InsertOrUpdate(SqlDbBase.CreateLanneviaRelatedBusinessObjectModel(readResponse, businessObject));
        }

        /// <summary>
        /// Removes local Journal rows for this parent that the latest search did not return,
        /// checking every business object id listed in the summary's GroupSummaries.
        /// </summary>
        private static void DeleteItems(ReadResponse readResponse, Summary summary, SearchResultsResponse searchResult)
        {
            // An empty search means the parent has no Journals on the server, so every local row
            // for this parent under each group's business object id is deleted.
            if (!searchResult.BusinessObjects.Any())
            {
                foreach (var groupSummary in summary.GroupSummaries)
                    SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>()
                        .Delete(x => x.BusObId == groupSummary.BusObId && x.ParentBusObRecId == readResponse.BusObRecId);

                return;
            }

            // Local rows for this parent are collected across all group business object ids before
            // any are compared.
            var localItems = new List<RelatedBusinessResponse>();

            foreach (var groupSummary in summary.GroupSummaries)
            {
                localItems.AddRange(SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>()
                    .Where(x => x.BusObId == groupSummary.BusObId && x.ParentBusObRecId == readResponse.BusObRecId));
            }

            foreach (var relatedBusinessResponse in localItems)
            {
                // A local row whose BusObRecId is absent from the search results is deleted; the
                // delete matches on BusObRecId alone.
                if (searchResult.BusinessObjects.SingleOrDefault(x => x.BusObRecId == relatedBusinessResponse.BusObRecId) == null)
                {
                    SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>()
                        .Delete(x => x.BusObRecId == relatedBusinessResponse.BusObRecId);
                }
            }
        }

        /// <summary>
        /// Filters Journals on ParentRecID equal to the record's own BusObRecId and returns only
        /// the last-modified field, up to 500 rows in one page.
        /// </summary>
        private SearchResultsRequest CreateSearchResultsRequest(ReadResponse readResponse, SchemaResponse schema)
        {
            var searchItem = new FilterInfo()
            {
                FieldId = schema.FieldDefinitions
                    .SingleOrDefault(x => x.Name == "ParentRecID")?
                    .FieldId,
                Operator = "eq",
                Value = readResponse.BusObRecId
            };

            var fields = new List<string>()
            {
                schema.FieldDefinitions
                    .SingleOrDefault(x => x.Name == _lastModDate)?
                    .FieldId
            };

            var request = new SearchResultsRequest
            {
                IncludeAllFields = false,
                Filters = new List<FilterInfo> { searchItem },
                BusObId = schema.BusObId,
                PageSize = 500,
                Fields = fields
            };

            return request;
        }
    }
}
