/*
 * Fills the local SQLite database with three reference sets read from embedded JSON resources:
 * business object summaries, templates and schemas. GetPreRequirements runs these stages in that
 * order and stops at the first one that returns false. Each stage advances the shared
 * ImportDatabase.ProgressValue, so together the three stages add one DbBasicsNumber. Templates and
 * schemas succeed only if every record was stored. JSON and SQLite exceptions become a message box
 * and false; other exceptions are not caught here.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Helpers.ZOHO;
using iService.Models;
using iService.Models.ViewModels;
using iService.Resources;
using Newtonsoft.Json;

namespace iService.Helpers.Database
{
    public class LanneviaPreRequirements
    {
        /// <summary>
        /// This is the number of stages sharing the progress budget; each stage adds DbBasicsNumber
        /// / 3, spread over its records.
        /// </summary>
        private const double Iterations = 3;
        /// <summary>
        /// Holds the parsed summaries, filled by GetBusinessObjectSummary; it is null if the
        /// resource held the JSON literal null.
        /// </summary>
        private List<Summary> _summaries;
        /// <summary>
        /// A copy of ImportDatabase.DbBasicsNumber taken at the start of GetPreRequirements. The
        /// stage methods read this copy, so they must run after it is set.
        /// </summary>
        private double _dbBasicsNumber;

        /// <summary>
        /// Gets the pre requirements for downloading data from Lannevia.
        /// </summary>
        /// <returns></returns>
        public bool GetPreRequirements()
        {
            _dbBasicsNumber = ImportDatabase.DbBasicsNumber;
            // Summaries go first. The && below short-circuits, so schemas are read only if every
            // template was stored.
            if (!GetBusinessObjectSummary()) return false;
            return LanneviaBusObjTemplates() && GetLanneviaSchema();
        }


        private bool GetBusinessObjectSummary()
        {
            try
            {
                ActivityPopupViewModel.Instance.Message = AppResources.Importing_summaries + "...";
                Assembly assembly = Assembly.GetExecutingAssembly();
                var fileName = assembly.GetName().Name + ".Resources.Json.Summaries.json";
                using (var stream = assembly.GetManifestResourceStream(fileName))
                {
                    if (stream == null)
                    {
                        Display.DisplayMessage("Setup Error",
                            "Cannot read " + fileName +
                            ".\nIf this keep reoccurring please contact your Lannevia Support.", "OK");
                        return false;
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        string result = reader.ReadToEnd();
                        _summaries = JsonConvert.DeserializeObject<List<Summary>>(result);
                        // CheckTable creates the Summary table, with implicit keys and indexes,
                        // only when SQLite reports no columns for it; an existing table is left
                        // unchanged.
                        SqlDbBase.Instance.CheckTable<Summary>();
                        // A null list returns false without a message box, unlike a missing
                        // resource.
                        if (_summaries == null) return false;
                        foreach (var summary in _summaries)
                        {
                            SqlDbBase.Instance.InsertOrUpdate(summary);
                            // When Group is true, the summary's GroupSummaries are stored as
                            // separate rows. These extra rows add nothing to progress, which
                            // advances once per top-level summary.
                            if (summary.Group.HasValue)
                                if (summary.Group != null)
                                    if (summary.Group.Value)
                                    {
                                        foreach (var grpSummary in summary.GroupSummaries)
                                        {
                                            SqlDbBase.Instance.InsertOrUpdate(grpSummary);
                                        }
                                    }
                            // With DbBasicsNumber 9 and 6 summaries, each step adds 9 / 3 / 6 =
                            // 0.5, so this stage adds 3 in total.
                            ImportDatabase.ProgressValue += _dbBasicsNumber/Iterations/_summaries.Count;
                            ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";
                        }
                        return true;
                    }
                }
            }
            catch (JsonException e)
            {
                Display.DisplayMessage("Setup Error",
                    "There was a problem with setting up the summaries.\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                    "OK");
                return false;
            }
            catch (SQLite.SQLiteException e)
            {
                Display.DisplayMessage("Setup Error",
                    "There was a problem with setting up the summaries.\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                    "OK");
                return false;
            }
        }

        private bool LanneviaBusObjTemplates()
        {
            ActivityPopupViewModel.Instance.Message = AppResources.Importing_templates + "...";
            try
            {
                var templatesAdded = 0;
                Assembly assembly = Assembly.GetExecutingAssembly();
                var fileName = assembly.GetName().Name  + ".Resources.Json.Templates.json";
                using (var stream = assembly.GetManifestResourceStream(fileName))
                {
                    if (stream == null)
                    {
                        Display.DisplayMessage("Setup Error",
                            "Cannot read " + fileName +
                            ".\nIf this keep reoccurring please contact your Lannevia Support.", "OK");
                        return false;
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        string result = reader.ReadToEnd();
                        List<TemplateResponse> templates = JsonConvert.DeserializeObject<List<TemplateResponse>>(result);
                        // A null list returns false without a message, and the table check runs
                        // only once a list exists.
                        if (templates == null) return false;
                        SqlDbBase.Instance.CheckTable<TemplateResponse>();
                        foreach (var busObTemplate in templates)
                        {
                            // InsertOrUpdate returns 1 when a row was updated, the insert's row
                            // count otherwise, and 0 after showing its own error. The sum
                            // therefore counts stored templates. The return is true only when each
                            // template counted 1, and also for an empty list (0 == 0).
                            templatesAdded += SqlDbBase.Instance.InsertOrUpdate(busObTemplate);
                            ImportDatabase.ProgressValue += _dbBasicsNumber/Iterations/templates.Count;
                            ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";
                        }
                        //All templates added return true
                        return templates.Count == templatesAdded;
                    }
                }
            }
            catch (JsonException e)
            {
                // Only parse failures and SQLite errors raised outside InsertOrUpdate reach these
                // handlers, because InsertOrUpdate catches its own exceptions.
                Display.DisplayMessage("Setup Error",
                    "There was a problem  with setting up the templates..\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                    "OK");
                return false;
            }
            catch (SQLite.SQLiteException e)
            {
                Display.DisplayMessage("Setup Error",
                    "There was a problem with setting up the templates..\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                    "OK");
                return false;
            }
        }

        private bool GetLanneviaSchema()
        {
            ActivityPopupViewModel.Instance.Message = AppResources.Importing_schematics + "...";
            try
            {
                var schemasAdded = 0;
                Assembly assembly = Assembly.GetExecutingAssembly();
                var fileName = assembly.GetName().Name + ".Resources.Json.Schemas.json";
                using (var stream = assembly.GetManifestResourceStream(fileName))
                {
                    if (stream == null)
                    {
                        Display.DisplayMessage("Setup Error",
                            "Cannot read " + fileName +
                            ".\nIf this keep reoccurring please contact your Lannevia Support.", "OK");
                        return false;
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        var result = reader.ReadToEnd();
                        var schemas = JsonConvert.DeserializeObject<List<SchemaResponse>>(result);
                        if (schemas == null) return false;
                        // CreateTable is called directly here, so an existing SchemaResponse table
                        // is migrated to the model's columns instead of being left as CheckTable
                        // leaves it.
                        SqlDbBase.Instance.DatabaseConnection.CreateTable<SchemaResponse>();
                        foreach (var busObSchema in schemas)
                        {
                            schemasAdded += SqlDbBase.Instance.InsertOrUpdate(busObSchema);
                            ImportDatabase.ProgressValue += _dbBasicsNumber / Iterations / schemas.Count;
                            ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";
                        }
                        // This is true only when each schema counted 1; an empty list gives 0 == 0
                        // and succeeds.
                        return schemas.Count == schemasAdded;

                    }
                }
            }
            catch (JsonException e)
            {
                Display.DisplayMessage("Setup Error",
                    "There was a problem with setting up the schematics.\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                    "OK");
                return false;
            }
            catch (SQLite.SQLiteException e)
            {
                Display.DisplayMessage("Setup Error",
                    "There was a problem with setting up the schematics.\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                    "OK");
                return false;
            }
        }
    }
}
