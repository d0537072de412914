/*
 * Keeps the local Customer row for an incident's customer in step with the server. GetRelatedItems
 * takes the Customer business object id from the local summary table and fetches that schema. It
 * then runs a one-row search built by CreateSearchResultsRequest, which returns only the
 * customer's last-modified field. The full record is read from the server only when no local
 * Customer row exists or the server time is later than the stored one. Any Avatar value is turned
 * into image bytes before the row is inserted or updated.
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
    public class RelatedCustomerIncident : RelatedItems
    {
        /// <summary>
        /// Field name used twice: to ask the search for the modification time and to read it back
        /// from each result.
        /// </summary>
        private string LastModDate => "LastModDateTime";

        public override void GetRelatedItems(ReadResponse readResponse)
        {
            var parentRecId = readResponse.ReadFieldInformation("CustomerRecID");
            var parentTypeId = readResponse.ReadFieldInformation("CustomerTypeID");

            // Without a customer RecID there is nothing to filter on, so no server call is made.
            if (string.IsNullOrEmpty(parentRecId))
                return;

            // The summary comes from the local database; if no Customer row exists there, a null
            // business object id is passed to the schema call.
            var summary = SqlDbBase.Instance.DatabaseConnection.Table<Summary>().SingleOrDefault(x => x.Name == "Customer");

            var schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary?.BusObId, true);

            if (schema == null)
                return;

            var searchRequest = CreateSearchResultsRequest(readResponse, schema);
            var searchResult = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchRequest, true);

            if (!searchResult.BusinessObjects.Any())
            {
                return;

            }

            // Index of the last result; because the request asks for a page of one, this points at
            // the same object as index 0 when one row comes back.
            var selector = searchResult.BusinessObjects.Count - 1;

            var customer = SqlDbBase.Instance.DatabaseConnection.Table<Customer>().SingleOrDefault(x => x.BusObRecId == searchResult.BusinessObjects[0].BusObRecId);

            ReadResponse businessObjectResult = null;

            if (customer == null)
            {
                businessObjectResult = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(searchResult.BusinessObjects[selector].BusObId, searchResult.BusinessObjects[selector].BusObRecId);
            }
            else
            {
                // Both times are parsed with the active service culture; if either fails to parse,
                // nothing is fetched and the local row is left as it is.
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
                    // Seconds and milliseconds are dropped, so a server time of 10:15:42.300
                    // becomes 10:15:00, which is not later than a stored 10:15:00, and no re-read
                    // follows.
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

            // Reached when the local copy is current or a date did not parse; nothing is written.
            if (businessObjectResult == null)
                return;

            // An empty array is stored when the record has no Avatar value.
            var bytBlobFieldValue = new byte[0];
            var blobFieldValue = businessObjectResult.Fields
                .SingleOrDefault(x => x.Name == "Avatar")?.Value;

            if (!string.IsNullOrEmpty(blobFieldValue))
            {
                // The Avatar field value is passed to the gallery image call, whose returned bytes
                // are saved with the customer.
                bytBlobFieldValue = LanneviaCoreApi.Instance.CoreGetGalleryImageV1(blobFieldValue);
            }

            SqlDbBase.Instance.InsertOrUpdate(Customer.CreateSqlModel(businessObjectResult, bytBlobFieldValue));
        }

        /// <summary>
        /// Filters the Customer object on RecID equal to the incident's CustomerRecID, asks for
        /// only the last-modified field, and limits the page to one result.
        /// </summary>
        private SearchResultsRequest CreateSearchResultsRequest(ReadResponse readResponse, SchemaResponse schema)
        {
            var searchItem = new FilterInfo()
            {
                Value = readResponse.ReadFieldInformation("CustomerRecID"),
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
