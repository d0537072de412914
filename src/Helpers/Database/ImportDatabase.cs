/*
 * Runs the first-time data import in a fixed order: prerequisites, lookup tables, users and teams,
 * customers and work groups, then configuration items. The first step that returns false stops the
 * chain. The static ProgressValue is reset here and then advanced by each importer.
 */
using System.Diagnostics.CodeAnalysis;
using iService.Enum;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.ViewModels;
using SQLite;

namespace iService.Helpers.Database
{
    public class ImportDatabase
    {
        public static double ProgressValue;

        public static readonly double DbBasicsNumber = 100.0 / ApiVersion.Get();

        public bool Initialize()
        {
            ProgressValue = 0;

            if (!new LanneviaPreRequirements().GetPreRequirements())
                return false;

            if (!new ImportLookUpObjects().GetLookupObjects(Models.BusinessObjects.Lookup.LookupObjects.AllLookupObjects))
                return false;

            if (!new ImportUsersAndTeams().GetUsersAndTeamsSetup())
                return false;

            if (!new ImportCustomers().SetUpCustomersAndWorkGroups())
                return false;

            new ImportConfigItem().SetUpConfigItems();

            // Reached only when all four checked steps succeed; the result of the configuration
            // item import is not checked.
            Settings.SignUpCompleted = true;

            return true;
        }
    }
}
