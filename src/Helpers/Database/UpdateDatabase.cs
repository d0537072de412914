/*
 * Refreshes the local SQLite copy of server metadata and lookup data in four steps: object
 * summaries, then schemas, then templates, then the lookup tables' records. Summaries must be
 * stored first, because the schema and template steps read their work list back from the local
 * Summary table. Each of the first three steps downloads everything before it drops and recreates
 * its table, so a failed download leaves that table as it was and stops all later steps. All steps
 * add to one progress field and report through the shared activity popup, weighted so the three
 * metadata steps share 30 points and the lookup tables 70.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using iService.Connector.Model;
using iService.Enum;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.BusinessObjects;
using iService.Models.BusinessObjects.Major;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.ViewModels;

namespace iService.Helpers.Database
{
    public class UpdateDatabase
    {
        /// <summary>
        /// Running percentage shown in the spinner; it is not reset in UpdateItems, so a second
        /// call on the same instance adds on top of the first.
        /// </summary>
        private double _progressValue;
        /// <summary>
        /// Share of the bar for summaries, schemas and templates: 30 / Iterations / Items gives 5
        /// points per download or store pass, so 10 per step and 30 for all three.
        /// </summary>
        private const double BaseNumber1 = 30;
        /// <summary>
        /// Share of the bar for the lookup tables: 70 / Iterations gives 35 points for downloading
        /// and 35 for storing.
        /// </summary>
        private const double BaseNumber2 = 70;

        private const double Iterations = 2;
        private const double Items = 3;

        /// <summary>
        /// Most record-id filters sent together in one batched lookup request.
        /// </summary>
        private const int Interval = 10;

        /// <summary>
        /// Each Get step returns false when a server call comes back null, and that ends the run;
        /// the lookup step runs last and reports nothing back.
        /// </summary>
        public void UpdateItems()
        {
            //Get Summaries
            if (!GetSummaries()) return;

            //Get Schematics
            if (!GetSchematics()) return;

            //Get Templates
            if (!GetTemplates()) return;

            //Create Lookup Tables
            GetLookupTables();
        }

        private bool GetSummaries()
        {
            // Summaries are fetched for lookup and major objects alike, while only lookup objects
            // get their records downloaded in GetLookupTables.
            List<LanneviaBusinessObject> list = LookupObjects.AllLookupObjects.Concat(MajorObjects.AllMajorObjects).ToList();

            ActivityPopupViewModel.Instance.Progress =  Resources.AppResources.DownloadingSummaries + "...";
            List<Summary> summaries = new List<Summary>();
            foreach (LanneviaBusinessObject cbo in list)
            {
                // Example: with 20 objects each download adds 5 / 20 = 0.25 points, so the
                // download pass adds 5 and the store pass below another 5.
                _progressValue += (BaseNumber1 / Iterations / Items) / (double)list.Count();
                ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";

                Summary summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(cbo.Name);
                // Returning here, before the drop, keeps the stored Summary table untouched.
                if (summary == null) return false;

                summaries.Add(summary);
            }

            // Dropping and recreating removes rows of objects no longer in the list before the new
            // summaries are written.
            SqlDbBase.Instance.DatabaseConnection.DropTable<Summary>();
            SqlDbBase.Instance.DatabaseConnection.CreateTable<Summary>();

            ActivityPopupViewModel.Instance.Progress = Resources.AppResources.StoringSummaries + "...";
            foreach (var summary in summaries)
            {
                _progressValue += (BaseNumber1 / Iterations / Items) / (double)list.Count();
                ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";

                SqlDbBase.Instance.InsertOrUpdate(summary);
            }

            return true;
        }

        private bool GetSchematics()
        {
            // The work list can be longer than the summary count because group members are
            // appended, and the per-item step is divided by this longer count so the step still
            // totals 10 points.
            List<Summary> lookupList = GetDownLoadList();

            ActivityPopupViewModel.Instance.Progress = Resources.AppResources.DownloadingSchematics + "...";
            List<SchemaResponse> schemas = new List<SchemaResponse>();
            foreach (Summary summary in lookupList)
            {
                _progressValue += (BaseNumber1 / Iterations / Items) / (double)lookupList.Count();
                ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";

                SchemaResponse schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, true);
                if (schema == null) return false;

                schemas.Add(schema);
            }

            SqlDbBase.Instance.DatabaseConnection.DropTable<SchemaResponse>();
            SqlDbBase.Instance.DatabaseConnection.CreateTable<SchemaResponse>();

            ActivityPopupViewModel.Instance.Progress = Resources.AppResources.StoringSchematics + "...";
            foreach (var schema in schemas)
            {
                _progressValue += (BaseNumber1 / Iterations / Items) / (double)lookupList.Count();
                ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";

                SqlDbBase.Instance.InsertOrUpdate(schema);
            }

            return true;
        }

        private static List<Summary> GetDownLoadList()
        {
            List<Summary> summaries = SqlDbBase.Instance.GetTable<Summary>().ToList();
            List<Summary> downLoadSummaries = new List<Summary>();
            foreach (Summary summary in summaries)
            {
                downLoadSummaries.Add(summary);
                // Each summary is followed by its group members when Group is true; a null Group
                // counts as false.
                if (summary.Group != null && (bool)summary.Group)
                {
                    downLoadSummaries.AddRange(summary.GroupSummaries);
                }
            }

            return downLoadSummaries;
        }

        private bool GetTemplates()
        {
            List<Summary> lookupList = GetDownLoadList();

            ActivityPopupViewModel.Instance.Progress = Resources.AppResources.DownloadingTemplates + "...";
            TemplateRequest request = new TemplateRequest
            {
                IncludeAll = true,
                IncludeRequired = true
            };

            List<TemplateResponse> templates = new List<TemplateResponse>();
            foreach (Summary summary in lookupList)
            {
                _progressValue += (BaseNumber1 / Iterations / Items) / (double)lookupList.Count();
                ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";

                // One request object is reused and its BusObId is overwritten for each summary,
                // while IncludeAll and IncludeRequired stay set for every call.
                request.BusObId = summary.BusObId;
                TemplateResponse template = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectTemplateV1(request);
                if (template == null) return false;

                // The object's id and name are written onto the response so each stored template
                // row carries the object it belongs to.
                template.BusObId = summary.BusObId;
                template.BusObName = summary.Name;
                templates.Add(template);
            }

            SqlDbBase.Instance.DatabaseConnection.DropTable<TemplateResponse>();
            SqlDbBase.Instance.DatabaseConnection.CreateTable<TemplateResponse>();

            ActivityPopupViewModel.Instance.Progress = Resources.AppResources.StoringTemplates + "...";
            foreach (var template in templates)
            {
                _progressValue += (BaseNumber1 / Iterations / Items) / (double)lookupList.Count();
                ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";

                SqlDbBase.Instance.InsertOrUpdate(template);
            }

            return true;
        }

        /// <summary>
        /// For each lookup object, first fetches the matching record ids, then fetches their fields
        /// in batches, then replaces the local table. A missing summary, schema or batch ends the
        /// whole step, and the objects already done keep their new data.
        /// </summary>
        private void GetLookupTables()
        {
            ActivityPopupViewModel.Instance.Message =
                Resources.AppResources.UpdatingLookupTables + "...";

            // Only lookup objects are processed here, in list order, and each object's table is
            // replaced right after its own records arrive.
            List<LanneviaBusinessObject> list = LookupObjects.AllLookupObjects;
            SearchResultsRequest request = new SearchResultsRequest
            {
                IncludeAllFields = false,
                IncludeSchema = false,
                PageSize = 50000
            };
            foreach (LanneviaBusinessObject cbo in list)
            {
                Summary summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(cbo.Name, true);
                if (summary == null)
                {
                    return;
                }
                ActivityPopupViewModel.Instance.Progress =
                    Resources.AppResources.Downloading + $" {summary.DisplayName}s...";

                //Schema
                SchemaResponse schema = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, true);
                if (schema == null) return;

                // This first search asks only for ids: Fields is null, IncludeAllFields is false,
                // and the object's own search filter narrows the records.
                request.BusObId = summary.BusObId;
                request.Filters = cbo.CreateSearchFilter();
                request.Fields = null;
                SearchResultsResponse idResponse = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(request, false);
                // When the id search returns null the object is skipped and its table is left as
                // it was.
                if (idResponse != null)
                {
                    int count = 0;
                    var fields = cbo.GetFields();
                    // This list is shared by reference with batchRequest, so each id added below
                    // is sent with the next batch.
                    var filters = new List<FilterInfo>();
                    // The batch request is kept apart, so the next object's id request still
                    // asks for PageSize 50000.
                    var batchRequest = new SearchResultsRequest
                    {
                        IncludeAllFields = false,
                        Fields = fields,
                        Filters = filters,
                        BusObId = summary.BusObId
                    };
                    List<LanneviaBusinessObject> downLoads = new List<LanneviaBusinessObject>();
                    foreach (var busI in idResponse.BusinessObjects)
                    {
                        // Each record id becomes an eq filter on the schema's first record-id
                        // field.
                        filters.Add(new FilterInfo
                        {
                            FieldId = schema.FirstRecIdField,
                            Operator = "eq",
                            Value = busI.BusObRecId
                        });
                        
                        count++;

                        // A batch is sent when 10 ids have gathered or the last id is reached; for
                        // example 23 ids go out as batches of 10, 10 and 3.
                        if (filters.Count >= Interval || count == idResponse.BusinessObjects.Count)
                        {
                            SearchResultsResponse search = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(batchRequest, false);
                            if (search == null) return;
                            if (search.BusinessObjects.Any())
                            {
                                // Download progress is weighted by the records returned: with 4
                                // lookup objects and 200 ids, a batch of 10 adds 35 / 4 / 200 × 10
                                // = 0.4375 points.
                                _progressValue += ((BaseNumber2 / Iterations) / (double)list.Count() /
                                 (double)idResponse.BusinessObjects.Count) * (double)search.BusinessObjects.Count();
                                ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";

                                downLoads.AddRange(search.BusinessObjects.Select(response => cbo.CreateSqlModel(response)));
                            
                                filters.Clear();
                            }
                        }
                    }

                    ActivityPopupViewModel.Instance.Progress = Resources.AppResources.Storing + $" {summary.DisplayName}s...";
                    
                    // The table is dropped only after every batch has come back, because a null
                    // batch returned above.
                    cbo.DropTable();

                    cbo.CreateBusinessObject();

                    foreach (LanneviaBusinessObject download in downLoads)
                    {
                        // Each stored record adds 35 / object count / id count, so storing every
                        // id of every object totals 35.
                        _progressValue += (BaseNumber2 / Iterations) / (double)list.Count() /
                                   (double)idResponse.BusinessObjects.Count;
                        ActivityPopupViewModel.Instance.SpinnerCounter = $"{_progressValue:0.00}%";

                        SqlDbBase.Instance.InsertOrUpdate(download);
                    }
                }
            }
        }
    }
}
