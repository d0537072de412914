/*
 * Finds the parent task of a record and caches it as a related business object. The record's
 * ParentRecID and ParentTypeID select the parent's schema. An ad-hoc search by RecID then returns
 * the parent with only its last-modified time. The full parent is fetched and stored when nothing
 * is cached for this pair or the server copy is newer. A missing value, empty search or null reply
 * ends the method without storing anything.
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
    public class RelatedParentTask : RelatedItems
    {
        /// <summary>
        /// These names are read from the record and from the parent schema. The ParentTypeID value
        /// is passed as the business object id when requesting the schema.
        /// </summary>
        private const string ParentRecId = "ParentRecID";
        private const string ParentTypeId = "ParentTypeID";
        private const string LastModDate = "LastModifiedDateTime";
        private readonly string _recId = "RecID";

        public override void GetRelatedItems(ReadResponse readResponse)
        {
            string id = readResponse.ReadFieldInformation(ParentRecId);
            string idType = readResponse.ReadFieldInformation(ParentTypeId);
            // Both parent fields are needed; a record with no parent returns here.
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(idType))
                return;
            SchemaResponse schema =
                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(idType, true, false);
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

            // rid indexes the last search result, which is the one fetched and compared below.
            int rid = searchResult.BusinessObjects.Count - 1;
            // The cache row is looked up by this record's rec id as parent and the first result's
            // rec id. SingleOrDefault throws if two such rows exist.
            RelatedBusinessResponse saveBusinessResponse =
                SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>()
                    .SingleOrDefault(x => x.ParentBusObRecId == readResponse.BusObRecId && x.BusObRecId == searchResult.BusinessObjects[0].BusObRecId);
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
                // Both times are parsed in the service culture; if either fails, businessResponse
                // stays null and nothing is stored.
                bool getBusObId = System.DateTime.TryParse(
                    searchResult.BusinessObjects[rid].ReadFieldInformation(LastModDate),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    System.Globalization.DateTimeStyles.RoundtripKind, out System.DateTime currentTime);
                bool getSavedTime = System.DateTime.TryParse(saveBusinessResponse.ReadFieldInformation(LastModDate),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    System.Globalization.DateTimeStyles.RoundtripKind, out System.DateTime savedTime);
                if (getBusObId && getSavedTime)
                {
                    // The server time is cut to whole minutes before comparing. For example,
                    // 10:15:42.500 becomes 10:15:00, which is later than a saved 10:14:30 and
                    // triggers a fetch, but not later than a saved 10:15:00.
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
            // Stores the related model built from this record and the fetched parent.
            SqlDbBase.Instance.InsertOrUpdate(
                SqlDbBase.CreateLanneviaRelatedBusinessObjectModel(readResponse, businessResponse));
        }

        private SearchResultsRequest CreateSearchResultsRequest(ReadResponse readResponse, SchemaResponse schema)
        {
            // The filter is RecID eq the parent id; if the schema has no RecID definition, FieldId
            // is null.
            FilterInfo filter = new FilterInfo
            {
                Value = readResponse.ReadFieldInformation(ParentRecId),
                Operator = "eq",
                FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == _recId)?.FieldId
            };

            // Set fields that should be returned by the searchResult request
            var fields = new List<string>
            {
                schema.FieldDefinitions.SingleOrDefault(x => x.Name == LastModDate)?.FieldId
            };

            // Only LastModifiedDateTime is requested, the one value GetRelatedItems compares
            // before fetching the full object, with at most 500 results per page.
            var searchParameters = new SearchResultsRequest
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
