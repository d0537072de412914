/*
 * Keeps a local copy of an approval's parent record, stored as a related row of that approval.
 * GetRelatedItems reads ParentRecID and ParentTypeID from the approval, fetches the parent type's
 * schema, and searches it for the matching RecID with only the last-modified field returned. The
 * local RelatedBusinessResponse table is checked for a row tied to this approval and that parent.
 * The full parent record is read only when no such row exists or the server time is later than the
 * stored one. The result is then inserted or updated.
 */
using System;
using System.Linq;
using System.Globalization;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;

namespace iService.Models.LanneviaBusinessObjects.RelatedItems
{
    public class RelatedParentApproval : RelatedItems
    {
        /// <summary>
        /// Field on the approval holding the parent's RecID; it is also the search filter value.
        /// </summary>
        const string ParentRecId = "ParentRecID";
        /// <summary>
        /// Field on the approval whose value is passed as the business object id for the schema
        /// request.
        /// </summary>
        const string ParentTypeId = "ParentTypeID";

        /// <summary>
        /// Name of the modification-time field, both requested in the search and read from the
        /// local stored row.
        /// </summary>
        private string _lastModDate = "LastModifiedDateTime";
        /// <summary>
        /// Name of the schema field the search filters on.
        /// </summary>
        private readonly string _recId = "RecID";

        public override void GetRelatedItems(ReadResponse readResponse)
        {
            var parentRecId = readResponse.ReadFieldInformation(ParentRecId);
            var parentTypeId = readResponse.ReadFieldInformation(ParentTypeId);

            // Both parent values are needed to choose the schema and filter; if either is empty,
            // nothing is fetched.
            if (string.IsNullOrEmpty(parentRecId) || string.IsNullOrEmpty(parentTypeId))
                return;

            var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(parentTypeId, true);

            if (schema == null)
                return;

            var searchRequest = CreateSearchResultsRequest(readResponse, schema);
            var searchResult = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchRequest);

            if (searchResult == null)
                return;

            if (!searchResult.BusinessObjects.Any())
            {
                return;
            }

            // Index of the last returned row; with one match it is 0, the same row used for the
            // local lookup.
            var selector = searchResult.BusinessObjects.Count - 1;

            // The local match needs both this approval as parent and the found record's id, so the
            // same parent cached under a different approval does not count.
            var customer = SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>().SingleOrDefault(x => x.ParentBusObRecId == readResponse.BusObRecId && x.BusObRecId == searchResult.BusinessObjects[0].BusObRecId);

            ReadResponse businessObjectResult = null;

            if (customer == null)
            {
                businessObjectResult = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(searchResult.BusinessObjects[selector].BusObId, searchResult.BusinessObjects[selector].BusObRecId);
            }
            else
            {
                // Both times use the service culture; a parse failure on either side leaves the
                // stored row unchanged.
                var success =
                    DateTime.TryParse(
                        searchResult.BusinessObjects[selector].ReadFieldInformation(_lastModDate),
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                        DateTimeStyles.RoundtripKind, out var serverTime);
                var success1 =
                    DateTime.TryParse(customer.ReadFieldInformation(_lastModDate),
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                        DateTimeStyles.RoundtripKind, out var localTime);

                if (success && success1)
                {
                    // Dropping seconds and milliseconds turns 08:12:33.900 into 08:12:00, so it
                    // only beats a stored time from 08:11:59 or earlier.
                    serverTime = serverTime.AddSeconds(-serverTime.Second).AddMilliseconds(-serverTime.Millisecond);

                    if (serverTime > localTime)
                    {
                        businessObjectResult =
                            LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(
                                searchResult.BusinessObjects[selector].BusObId,
                                searchResult.BusinessObjects[selector].BusObRecId);
                    }
                }
            }

            if (businessObjectResult == null)
                return;

            // The parent record is saved as a related object of the approval, keyed to the
            // approval passed in.
            SqlDbBase.Instance.InsertOrUpdate(SqlDbBase.CreateLanneviaRelatedBusinessObjectModel(readResponse, businessObjectResult));
        }

        /// <summary>
        /// Searches the parent schema for RecID equal to the approval's ParentRecID, returning only
        /// the last-modified field with a page size of 500.
        /// </summary>
        private SearchResultsRequest CreateSearchResultsRequest(ReadResponse readResponse, SchemaResponse schema)
        {
            var searchItem = new FilterInfo()
            {
                Value = readResponse.ReadFieldInformation(ParentRecId),
                Operator = "eq",

                FieldId = schema.FieldDefinitions
                    .SingleOrDefault(x => x.Name == _recId)?
                    .FieldId
            };

            var fields = new System.Collections.Generic.List<string>()
            {
                schema.FieldDefinitions
                    .SingleOrDefault(x => x.Name == _lastModDate)?
                    .FieldId
            };

            var request = new SearchResultsRequest
            {
                IncludeAllFields = false,
                Filters = new System.Collections.Generic.List<FilterInfo> { searchItem },
                BusObId = schema.BusObId,
                PageSize = 500,
                Fields = fields
            };

            return request;
        }
    }
}
