/*
 * Loads seed records for each lookup business object from JSON files embedded in the assembly and
 * upserts them into the local SQLite database. GetLookupObjects stores the list and runs the loop.
 * For each object, the resource named after it is deserialized into ReadResponse rows, and the
 * object turns each row into a SQL model that is saved one at a time. A missing resource, a JSON
 * error or a SQLite error shows a message and returns false; tables written before the failure
 * stay in the database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.BusinessObjects;
using iService.Models.ViewModels;
using Newtonsoft.Json;
using SQLite;

namespace iService.Helpers.Database
{
    public class ImportLookUpObjects
    {
        private List<LanneviaBusinessObject> _businessObjects;
        private const double Iterations = 1;

        public bool GetLookupObjects(List<LanneviaBusinessObject> lanneviaBusinessObjects)
        {
            ActivityPopupViewModel.Instance.Message = $"{Resources.AppResources.Importing_Lookup_Tables}...";

            _businessObjects = lanneviaBusinessObjects;

            return GetObjectsLookup();
        }

        private bool GetObjectsLookup()
        {
            var thisAssembly = Assembly.GetExecutingAssembly();

            foreach (var bus in _businessObjects)
            {
                try
                {
                    // The resource name is the assembly name plus Resources.Json.Lookup.<object
                    // name>.json, so the embedded file must match the business object's Name
                    // exactly.
                    using (var stream = thisAssembly.GetManifestResourceStream($"{thisAssembly.GetName().Name}.Resources.Json.Lookup.{bus.Name}.json"))
                    {
                        if (stream == null)
                        {
                            Display.DisplayMessage("Setup Error", $"Cannot read {bus.Name}.Json\nIf this keep reoccurring please contact your Lannevia Support.",
                                "OK");
                            return false;
                        }

                        using (var reader = new StreamReader(stream))
                        {
                            var readJson = reader.ReadToEnd();

                            var returnValue = JsonConvert.DeserializeObject<List<ReadResponse>>(readJson);
                            // A file that deserializes to null is skipped without a message, and
                            // CreateBusinessObject is not called for that object.
                            if (returnValue == null)
                                continue;

                            bus.CreateBusinessObject();

                            foreach (var response in returnValue)
                            {
                                var sqlModel = bus.CreateSqlModel(response);
                                SqlDbBase.Instance.InsertOrUpdate(sqlModel);
                                // Each object's rows share DbBasicsNumber / object count. For
                                // example, 4 objects with 10 rows each add DbBasicsNumber / 40 per
                                // row, which makes DbBasicsNumber in total. An empty list adds
                                // nothing for that object.
                                ImportDatabase.ProgressValue = ImportDatabase.ProgressValue + (ImportDatabase.DbBasicsNumber / Iterations / _businessObjects.Count / returnValue.Count);
                                ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";
                            }
                        }
                    }
                }
                catch (JsonException e)
                {
                    Display.DisplayMessage("Setup Error", $"There was a problem with the table {bus.Name}.\nIf this keep reoccurring please contact your Lannevia Support" +
                        $"\nError:\n{e.Message}", "OK");
                    return false;
                }
                catch (SQLiteException e)
                {
                    Display.DisplayMessage("Setup Error", $"There was a problem with the table {bus.Name}.\nIf this keep reoccurring please contact your Lannevia Support" +
                        $"\nError:\n{e.Message}", "OK");
                    return false;
                }
            }

            return true;
        }
    }
}
