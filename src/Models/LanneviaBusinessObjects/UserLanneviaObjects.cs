/*
 * Keeps a local SQLite cache of one kind of remote business object in step with the service, and
 * builds main-screen list items from that cache. GetObjects looks up the summary and schema by the
 * subclass's type name and asks CreateSearchResult which records are new or changed online.
 * CreateSearchResult also deletes cached rows that have disappeared online. GetObjects then
 * downloads each listed record, upserts it and fetches its related items. GetObjectList reads only
 * the local database. The _showTeamItems flag carries between calls: GetObjectList sets it, and
 * GetObjects uses it when no value is passed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Database;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Models.LanneviaBusinessObjects.RelatedItems;
using iService.Models.ViewModels;
using iService.Resources;
using SQLite;
using Xamarin.Forms;
using Console = System.Console;
using LanneviaConnector = iService.Helpers.LanneviaConnector;

namespace iService.Models.LanneviaBusinessObjects
{
    public abstract class UserLanneviaObjects
    {
        /// <summary>
        /// Persists across calls: GetObjectList overwrites it only when given a value, GetObjects
        /// falls back to it, and MainScreenHeader picks between team and personal text from it.
        /// </summary>
        protected bool _showTeamItems;
        /// <summary>
        /// The base returns a fresh empty list, so GetRelatedBusinessObjects does nothing unless a
        /// subclass overrides this.
        /// </summary>
        public virtual List<RelatedItems.RelatedItems> BusinessObjectRelatedItems => new List<RelatedItems.RelatedItems>();
        /// <summary>
        /// Holds a schema field name, not a date: it is matched against FieldDefinitions names and
        /// passed to ReadFieldInformation to compare modification times.
        /// </summary>
        public virtual string LastModDate => string.Empty;
        public string MainScreenHeader => _showTeamItems ? TeamItemsText : MyItemsText;

        public virtual string MyItemsText => string.Empty;

        public virtual ContentPage New => new ContentPage();

        public virtual string NewItemText => string.Empty;

        public virtual bool NewItemVisible => false;
        public virtual string OwnedBy => string.Empty;
        public virtual string OwnedByTeam => string.Empty;

        /// <summary>
        /// Also a field name; CreateSearchResult matches it in the schema for the owner filter and
        /// reads it from cached rows to keep only the user's own items.
        /// </summary>
        public virtual string OwnedById => string.Empty;

        public virtual string OwnedByTeamId => string.Empty;

        /// <summary>
        /// Used twice by StatusFilterInfo: as the name of a property read by reflection from each
        /// StatusList entry, and as the schema field the filter targets.
        /// </summary>
        public virtual string Status => string.Empty;

        /// <summary>
        /// Values read from StatusList entries that appear here produce no filter.
        /// </summary>
        public virtual string[] StatusExclusion => new string[] { };

        public virtual string TeamItemsText => string.Empty;

        public virtual List<object> StatusList => new List<object>();

        public virtual MainScreenItemModel CreateListItem(ReadResponse readResponse)
        {
            return new MainScreenItemModel();
        }

        public virtual MainScreenItemModel CreateListItem(Models.BusinessObjects.Major.ConfigurationItem configurationItem)
        {
            return new MainScreenItemModel();
        }

        /// <summary>
        /// Returns only the records that must be downloaded, and prunes the cache as a side effect.
        /// Returns null when schema is null.
        /// </summary>
        public virtual SearchResultsResponse CreateSearchResult(UserLanneviaObjects businessObjects,
            SchemaResponse schema, bool includingTeamItems, bool displayError)
        {
            if (schema == null) return null;
            // Computed once and appended to both the personal and the team filter lists, so both
            // searches share the same status conditions.
            var statusFilters = StatusFilterInfo(businessObjects, schema);
            var filterItems = new List<FilterInfo>
            {
                new FilterInfo
                {
                    // SingleOrDefault gives a null FieldId when no schema field has this name, and
                    // throws if two do.
                    FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == businessObjects.OwnedById)
                        ?.FieldId,
                    Operator = "eq",
                    Value = StaticData.Instance.ActiveUser.RecordId
                }
            };
            filterItems.AddRange(statusFilters);
            var searchResultsResponse = new SearchResultsResponse
            {
                BusinessObjects = new List<ReadResponse>()
            };
            var request = LanneviaConnector.LanneviaSearchesApi.CreateNewDataRequest(schema.BusObId,
                filterItems,
                new List<string>
                {
                    schema.FieldDefinitions.SingleOrDefault(x => x.Name == businessObjects.LastModDate)?
                        .FieldId,
                    schema.FieldDefinitions.SingleOrDefault(x => x.Name == businessObjects.OwnedById)?
                        .FieldId
                }, false, false, 500);
            var recordList =
                LanneviaConnector.LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(request,
                    displayError);
            var teamRecordList = new SearchResultsResponse
            {
                BusinessObjects = new List<ReadResponse>()
            };
            // The team search repeats the request with one filter per team of the active user
            // instead of the owner filter.
            if (includingTeamItems)
            {
                var teamFilterItems = TeamFilterList(schema, businessObjects.OwnedByTeamId);
                teamFilterItems.AddRange(statusFilters);
                request = LanneviaConnector.LanneviaSearchesApi.CreateNewDataRequest(schema.BusObId,
                    teamFilterItems,
                    new List<string>
                    {
                        schema.FieldDefinitions.SingleOrDefault(x => x.Name == businessObjects.LastModDate)?
                            .FieldId,
                        schema.FieldDefinitions.SingleOrDefault(x => x.Name == businessObjects.OwnedById)?
                            .FieldId
                    }, false, false, 500);
                teamRecordList =
                    LanneviaConnector.LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(request,
                        displayError);
            }

            if (recordList != null) searchResultsResponse.BusinessObjects.AddRange(recordList.BusinessObjects);
            // teamRecordList starts as an empty response, so even without the includingTeamItems
            // check nothing would be added when team items are off.
            if ((teamRecordList != null) & includingTeamItems)
                searchResultsResponse.BusinessObjects.AddRange(teamRecordList.BusinessObjects);
            // For a grouped summary the cached rows of every member BusObId are compared,
            // otherwise only rows of this schema's BusObId.
            var summary = SqlDbBase.Instance.DatabaseConnection.Table<Summary>()
                .SingleOrDefault(x => x.BusObId == schema.BusObId);
            var localObjects = new List<ReadResponse>();
            if (summary != null && summary.Group == true)
            {
                foreach (var groupSummary in summary.GroupSummaries)
                    localObjects.AddRange(SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>()
                        .Where(x => x.BusObId == groupSummary.BusObId).ToList());
            }
            else
            {
                localObjects = SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>()
                    .Where(x => x.BusObId == schema.BusObId).ToList();
            }

            // Without team items, the online results hold only the user's records, so cached team
            // rows are dropped from the comparison here to keep them from being deleted as
            // missing.
            if (!includingTeamItems)
                localObjects = localObjects
                    .Where(readResponse => readResponse.ReadFieldInformation(businessObjects.OwnedById) ==
                                           StaticData.Instance.ActiveUser.RecordId).ToList();
            // Removes rows with no record id and keeps the first of each duplicate; a record found
            // by both the owner and a team search is kept once.
            searchResultsResponse.BusinessObjects = searchResultsResponse.BusinessObjects
                .Where(p => p.BusObRecId != null)
                .GroupBy(p => p.BusObRecId)
                .Select(grp => grp.FirstOrDefault()).ToList();
            // && binds tighter than ||: a null personal result, or a null team result when teams
            // were searched, counts as failure, and then no cached row is deleted.
            var searchFailed = recordList == null || includingTeamItems && teamRecordList == null;
            foreach (var currentObject in searchFailed ? new List<ReadResponse>() : localObjects.ToList())
            {
                try
                {
                    // Records still present online are kept; any other cached row is deleted along
                    // with the related rows whose ParentBusObRecId points to it.
                    if (searchResultsResponse.BusinessObjects.Distinct().SingleOrDefault(x =>
                        x.BusObRecId == currentObject.BusObRecId) != null) continue;
                    SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>()
                        .Delete(x => x.BusObRecId == currentObject.BusObRecId);
                    SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>()
                        .Delete(x => x.ParentBusObRecId == currentObject.BusObRecId);
                }
                catch (Exception e)
                {
                    // Logs and rethrows, so one failed delete aborts the whole sync; GetObjects
                    // catches it and shows a message.
                    Console.WriteLine(e);
                    throw;
                }
            }

            // Keeps online records that are not cached yet, or whose online modification time is
            // later than the cached one.
            var updatedObjects = new List<ReadResponse>();
            foreach (var onlineObject in searchResultsResponse.BusinessObjects.Distinct())
            {
                var localObject = localObjects.SingleOrDefault(x => x.BusObRecId == onlineObject.BusObRecId);
                if (localObject != null)
                {
                    // Both dates are parsed with the service culture; if either fails to parse,
                    // the record is not listed for download.
                    var onlineDate = DateTime.TryParse(onlineObject.ReadFieldInformation(businessObjects.LastModDate),
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                        DateTimeStyles.RoundtripKind, out var olDate);
                    var localDate = DateTime.TryParse(localObject.ReadFieldInformation(businessObjects.LastModDate),
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                        DateTimeStyles.RoundtripKind, out var lDate);
                    if (onlineDate && localDate)
                    {
                        // Only the online time is cut down to the minute: 10:15:42.300 becomes
                        // 10:15:00.000, which is newer than a cached 10:14:59 but not newer than a
                        // cached 10:15:00.
                        olDate = olDate.AddSeconds(-olDate.Second).AddMilliseconds(-olDate.Millisecond);
                        if (olDate > lDate)
                            updatedObjects.Add(onlineObject);
                    }
                }
                else
                {
                    updatedObjects.Add(onlineObject);
                }
            }

            // Replaces the deduplicated online list with just the records to fetch.
            searchResultsResponse.BusinessObjects = updatedObjects;
            return searchResultsResponse;
        }

        /// <summary>
        /// Builds list items from the cache only, with no network call.
        /// </summary>
        public List<MainScreenItemModel> GetObjectList(bool? showTeamItems = null)
        {
            // The flag is updated before the initialization check, so it changes even when an
            // empty list is returned.
            if (showTeamItems != null)
                _showTeamItems = showTeamItems.Value;
            var allList = new List<MainScreenItemModel>();
            if (!StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized)
                return new List<MainScreenItemModel>();
            // The summary is chosen by the type name of the globally selected objects in
            // StaticData, not necessarily this instance's type.
            var summary = SqlDbBase.Instance.DatabaseConnection.Table<Summary>().SingleOrDefault(x =>
                x.Name == StaticData.Instance.UserSelectLanneviaObjects.GetType().Name);
            // Configuration items come from their own typed table and are matched on AssignedToID
            // rather than through CreateListItem(ReadResponse).
            if (summary?.Name == "ConfigurationItem")
            {
                foreach (var configurationItem in SqlDbBase.Instance.GetTable<Models.BusinessObjects.Major.ConfigurationItem>().ToList())
                    if (_showTeamItems)
                        allList.Add(CreateListItem(configurationItem));
                    else if (configurationItem.AssignedToID == StaticData.Instance.ActiveUser.RecordId)
                        allList.Add(CreateListItem(configurationItem));
            }
            else
            {
                var readResponses = new List<ReadResponse>();
                if (summary?.Group == true)
                {
                    foreach (var groupSummary in summary.GroupSummaries)
                        readResponses.AddRange(SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>()
                            .Where(x => x.BusObId == groupSummary.BusObId).ToList());
                }
                else
                {
                    readResponses = SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>()
                        .Where(x => x.BusObId == summary.BusObId).ToList();
                }

                foreach (var readResponse in readResponses)
                {
                    // Ownership is checked on the built model's OwnedById, so personal filtering
                    // depends on the subclass's CreateListItem filling that field.
                    var itemModel = CreateListItem(readResponse);

                    if (_showTeamItems)
                        allList.Add(itemModel);
                    else if (itemModel.OwnedById == StaticData.Instance.ActiveUser.RecordId) allList.Add(itemModel);
                }
            }

            return allList;
        }

        /// <summary>
        /// Each object type gets dbBasicsNumber / elements percent of the progress bar; with 100
        /// and 4 that is 25, spread as 2.5 per record over 10 records.
        /// </summary>
        public virtual void GetObjects(UserLanneviaObjects businessObjects, int elements,
            double dbBasicsNumber, bool? showTeamItems = null)
        {
            var count = 0;
            // An explicit argument is used for this call only and does not change _showTeamItems.
            var showTeamItemsBl = showTeamItems ?? _showTeamItems;
            ActivityPopupViewModel.Instance.Message = AppResources.Downloading + " " +
                                                      businessObjects.GetType().Name + "s...";
            try
            {
                var summary = LanneviaConnector.LanneviaBusinessObjectApi.Instance
                    .BusinessObjectGetBusinessObjectSummaryByNameV1(businessObjects.GetType().Name, false);
                var schema = LanneviaConnector.LanneviaBusinessObjectApi.Instance
                    .BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, true, false);
                if (schema == null) return;
                // Passing true lets the search calls show their own errors.
                var recordList = CreateSearchResult(businessObjects, schema, showTeamItemsBl, true);
                if (recordList == null) return;
                // With nothing to download, the type's whole share is added at once so overall
                // progress still reaches its total.
                if (!recordList.BusinessObjects.Any())
                {
                    ImportDatabase.ProgressValue += dbBasicsNumber / elements;
                    ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";
                }

                // Each listed record is fetched in full by its id before being stored.
                foreach (var readResponse in recordList.BusinessObjects)
                {
                    var response =
                        LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(
                            readResponse.BusObId, readResponse.BusObRecId, false);
                    ActivityPopupViewModel.Instance.Progress = AppResources.Downloading + " " +
                        ++count + " of " + recordList.BusinessObjects.Count +
                        " " + businessObjects.GetType().Name + "s...";
                    // Progress advances even when the fetch returns null, so every record's share
                    // is counted whether or not it was stored.
                    ImportDatabase.ProgressValue += dbBasicsNumber / elements / recordList.BusinessObjects.Count;
                    ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";
                    if (response != null)
                    {
                        SqlDbBase.Instance.InsertOrUpdate(response);
                        // Related items are loaded through the businessObjects argument, not this
                        // instance.
                        businessObjects.GetRelatedBusinessObjects(response);
                    }
                }

                ActivityPopupViewModel.Instance.Progress = string.Empty;
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("Sql error...",
                    "There was a problem with a Sql table\n" +
                    "If this keep reoccurring please contact your Lannevia Support\n" +
                    "Error:\n" + e.Message, "OK");
            }
            catch (Exception e)
            {
                Display.DisplayMessage("general error...",
                    "If this keep reoccurring please contact your Lannevia Support\n" +
                    "Error:\n" + e.Message, "OK");
            }
        }

        /// <summary>
        /// Asks each related-item handler to load its items for the given parent record.
        /// </summary>
        public void GetRelatedBusinessObjects(ReadResponse readResponse)
        {
            foreach (var businessObject in BusinessObjectRelatedItems)
                businessObject.GetRelatedItems(readResponse);
        }

        public virtual ContentPage SetUpMainScreen(string busOpRecId)
        {
            return new ContentPage();
        }

        /// <summary>
        /// Builds one eq filter per team of the active user on the schema field named fieldName; a
        /// user with no teams gets an empty list.
        /// </summary>
        public List<FilterInfo> TeamFilterList(SchemaResponse schemaResponse, string fieldName)
        {
            return StaticData.Instance.ActiveUser.Teams.Select(item => new FilterInfo
            {
                FieldId = schemaResponse.FieldDefinitions.SingleOrDefault(x => x.Name == fieldName)?.FieldId,
                Operator = "eq",
                Value = item.TeamId
            }).ToList();
        }

        /// <summary>
        /// Reads the property named by Status from each StatusList entry by reflection and builds
        /// an eq filter on the schema field of the same name for each value not listed in
        /// StatusExclusion. If the property is missing, the null-conditional chain yields a filter
        /// with a null Value.
        /// </summary>
        public virtual List<FilterInfo> StatusFilterInfo(UserLanneviaObjects lanneviaObjects,
            SchemaResponse schemaResponse)
        {
            return lanneviaObjects.StatusList.Select(status => new
                    {status = status, property = status.GetType().GetProperty(Status)})
                .Where(e => !lanneviaObjects.StatusExclusion.Contains(e.property?.GetValue(e.status)))
                .Select(e => new FilterInfo
                {
                    Value = e.property?.GetValue(e.status).ToString(), Operator = "eq",
                    FieldId = schemaResponse.FieldDefinitions.SingleOrDefault(x => x.Name == lanneviaObjects.Status)
                        ?.FieldId
                }).ToList();
        }
    }
}
