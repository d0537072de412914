/*
 * Imports configuration items from a JSON list of ReadResponse records embedded in the executing
 * assembly into the local SQLite database. SetUpConfigItems sets the progress popup's stage
 * message and then calls GetAllConfigItems. That method opens the resource, makes sure the
 * ConfigurationItem table exists, converts each record through one ConfigurationItem business
 * object and stores the result with SqlDbBase.InsertOrUpdate. While it loops, it advances the
 * shared ImportDatabase.ProgressValue and shows it in the popup. A missing resource, a null list
 * or an exception is shown in a message box and yields false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using Newtonsoft.Json;
using SQLite;

namespace iService.Helpers.Database
{
   public class ImportConfigItem
    {
        /// <summary>
        /// Iteration runs, to be used for percentage calculations. The total import depends on this.
        /// </summary>
        private const double Iterations = 1;

        public bool SetUpConfigItems()
        {
            ActivityPopupViewModel.Instance.Message = $"{AppResources.Importing_Configuration_Items}...";
            return GetAllConfigItems();
        }


        /// <summary>
        /// Imports all configuration items from the embedded resource
        /// </summary>
        private bool GetAllConfigItems()
        {
            try
            {
                // The resource name is the assembly's simple name followed by the dotted folder
                // path, so moving or renaming the JSON file leaves the stream below null.
                var fileName = _assembly.GetName().Name + ".Resources.Json.ConfigurationItem.json";
                var importCount = 0;
                using (var stream = _assembly.GetManifestResourceStream(fileName))
                {
                    if (stream == null)
                    {
                        Display.DisplayMessage("Setup Error", "Cannot read ConfigItems.\nIf this keep reoccurring please contact your Lannevia Support", "OK");
                        return false;
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        var result = reader.ReadToEnd();
                        // The table is created, or migrated to the model's columns, before
                        // parsing, so it exists even when the list turns out to be empty.
                        SqlDbBase.Instance.DatabaseConnection.CreateTable<ConfigurationItem>(CreateFlags.None);
                        try
                        {
                            // A JSON literal null deserializes to a null list, which the next
                            // check reports as an unreadable resource.
                            var responses = JsonConvert.DeserializeObject<List<ReadResponse>>(result);
                            if (responses == null)
                            {
                                Display.DisplayMessage("Setup Error", "Cannot read ConfigItems.\nIf this keep reoccurring please contact your Lannevia Support",
                                    "OK");
                                return false;
                            }
                            // One business object is prepared once and reused to convert every
                            // record into its SQL model.
                            var newConfigItem = new ConfigurationItem();
                            newConfigItem.CreateBusinessObject();
                            foreach (var response in responses)
                            {
                                ActivityPopupViewModel.Instance.Progress =
                                    $"{AppResources.Importing} {++importCount} of {responses.Count} {AppResources.ConfigurationItems}...";
                                // Each record adds DbBasicsNumber / 1 / Count, so the whole list
                                // adds exactly DbBasicsNumber. With a value of 10 and 4 records,
                                // each step adds 2.5. An empty list never divides by zero because
                                // the loop body does not run.
                                ImportDatabase.ProgressValue += ImportDatabase.DbBasicsNumber / Iterations / responses.Count;
                                ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";
                                //Create and store the ConfigurationItem to SQLite
                                var configurationItem = newConfigItem.CreateSqlModel(response);
                                // Records that CreateSqlModel turns into null are not stored, but
                                // they still count toward the progress text and value above.
                                if (configurationItem != null)
                                { 
                                    //Update fields in database
                                    SqlDbBase.Instance.InsertOrUpdate(configurationItem);
                                }
                            }
                            ActivityPopupViewModel.Instance.Progress = string.Empty;
                            reader.Dispose();
                            return true;
                        }
                        catch (Exception e)
                        {
                            // Failures from parsing, converting or storing land here. The outer
                            // handler only sees errors from opening or reading the resource and
                            // from creating the table.
                            Display.DisplayMessage("Setup Error",
                                "There was a problem with Setting up the ConfigItems.\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                                "OK");
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Display.DisplayMessage("Setup Error",
                    "There was a problem with Setting up the ConfigItems.\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                    "OK");
                return false;
            }
        }

        private readonly Assembly _assembly = Assembly.GetExecutingAssembly();
    }
}
