/*
 * Keeps the local Customer row for a work order's customer in step with the server. The work
 * order's CustomerID and CustomerTypeId supply the record id and the business object id whose
 * schema is fetched. CreateSearchResultsRequest then builds a one-row search returning only the
 * last-modified field. The full customer is read only when no local Customer row exists or the
 * server time is later than the stored one. A non-empty Avatar value is resolved to image bytes,
 * and the result is inserted or updated in the local database.
 */
using System;
using System.Linq;
using System.Globalization;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;

namespace iService.Models.LanneviaBusinessObjects.RelatedItems
{
    public class RelatedCustomerWorkOrder : RelatedItems
    {
        /// <summary>
        /// Field on the work order holding the customer's RecID; it also becomes the search filter
        /// value.
        /// </summary>
        const string ParentRecId = "CustomerID";
        /// <summary>
        /// Field on the work order whose value is used directly as the business object id for the
        /// schema request.
        /// </summary>
        const string ParentTypeId = "CustomerTypeId";
        const string LastModDate = "LastModDateTime";

        public override void GetRelatedItems(ReadResponse readResponse)
        {
            var parentRecId = readResponse.ReadFieldInformation(ParentRecId);
            var parentTypeId = readResponse.ReadFieldInformation(ParentTypeId);

            // Both values are required, since one selects the schema and the other is the filter
            // value; if either is empty, no server calls are made.
            if (string.IsNullOrEmpty(parentRecId) || string.IsNullOrEmpty(parentTypeId))
                return;

            var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(parentTypeId, true);

            if (schema == null)
                return;

            var searchRequest = CreateSearchResultsRequest(readResponse, schema);
            var searchResult = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchRequest);

            // A null search result ends the method before BusinessObjects is touched.
            if (searchResult == null)
                return;

            if (!searchResult.BusinessObjects.Any())
            {
                return;
            }

            // Last result index; with a page size of one, a single returned row makes this 0, the
            // same row used for the local lookup.
            var selector = searchResult.BusinessObjects.Count - 1;

            // The local Customer table is matched on the server record id to decide whether this
            // is a first download or a freshness check.
            var customer = SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjects.Major.Customer>().SingleOrDefault(x => x.BusObRecId == searchResult.BusinessObjects[0].BusObRecId);

            ReadResponse businessObjectResult = null;

            if (customer == null)
            {
                businessObjectResult = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(searchResult.BusinessObjects[selector].BusObId, searchResult.BusinessObjects[selector].BusObRecId);
            }
            else
            {
                // If either time fails to parse with the service culture, no fetch happens, and
                // the existing local row is kept.
                var success =
                    DateTime.TryParse(
                        searchResult.BusinessObjects[selector].ReadFieldInformation(LastModDate),
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                        DateTimeStyles.RoundtripKind, out var serverTime);
                var success1 =
                    DateTime.TryParse(customer.LastModDateTime,
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                        DateTimeStyles.RoundtripKind, out var localTime);

                if (success && success1)
                {
                    // The server time is truncated to the minute, so 09:30:59 becomes 09:30:00 and
                    // only counts as newer than a stored 09:29:xx or earlier.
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

            // Null here means the local copy was judged current or could not be compared.
            if (businessObjectResult == null)
                return;

            // Stays an empty array when there is no Avatar value, so the model always gets a byte
            // array.
            var bytBlobFieldValue = new byte[0];
            var blobFieldValue = businessObjectResult.Fields
                .SingleOrDefault(x => x.Name == "Avatar")?.Value;

            if (!string.IsNullOrEmpty(blobFieldValue))
            {
                // Turns the Avatar field value into image bytes through the gallery image call.
                bytBlobFieldValue = LanneviaCoreApi.Instance.CoreGetGalleryImageV1(blobFieldValue);
            }

            SqlDbBase.Instance.InsertOrUpdate(BusinessObjects.Major.Customer.CreateSqlModel(businessObjectResult, bytBlobFieldValue));
        }

        /// <summary>
        /// Searches the parent schema for RecID equal to the work order's CustomerID, returning
        /// only the last-modified field and one row per page.
        /// </summary>
        private SearchResultsRequest CreateSearchResultsRequest(ReadResponse readResponse, SchemaResponse schema)
        {
            var searchItem = new FilterInfo()
            {
                Value = readResponse.ReadFieldInformation(ParentRecId),
                Operator = "eq",

                FieldId = schema.FieldDefinitions
                    .SingleOrDefault(x => x.Name == "RecID")?
                    .FieldId
            };

            var fields = new System.Collections.Generic.List<string>()
            {
                schema.FieldDefinitions
                    .SingleOrDefault(x => x.Name == LastModDate)?
                    .FieldId
            };

            var request = new SearchResultsRequest
            {
                IncludeAllFields = false,
                Filters = new System.Collections.Generic.List<FilterInfo> { searchItem },
                BusObId = schema.BusObId,
                PageSize = 1,
                Fields = fields
            };

            return request;
        }
    }
}
