/*
 * Imports users, their team memberships and teams from embedded JSON resources into local SQLite
 * tables during setup. Users are read first, and teams only if that succeeds. Each side creates
 * its tables, upserts records and adds half of DbBasicsNumber to the shared import progress. A
 * missing resource or a SQLite error shows a message and returns false; the teams import also
 * handles JSON errors this way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using iService.Connector.Model;
using iService.Enum;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using Newtonsoft.Json;
using SQLite;

namespace iService.Helpers.Database
{
    public class ImportUsersAndTeams
    {
        private readonly Assembly _assembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Users and teams each contribute DbBasicsNumber / Iterations, so together the two add one
        /// DbBasicsNumber to the overall progress.
        /// </summary>
        private const double Iterations = 2;

        public bool GetUsersAndTeamsSetup()
        {
            ActivityPopupViewModel.Instance.Message = $"{Resources.AppResources.Importing_Users_and_Teams}...";

            // The && short-circuits, so teams are not imported when the user import returns false.
            return GetAllUsers() && GetAllTeams();
        }

        private bool GetAllTeams()
        {
            try
            {
                // The resource name is kept in a variable so the error message can show it in
                // full.
                var resource = $"{_assembly.GetName().Name}.Resources.Json.Teams.json";

                using (var stream = _assembly.GetManifestResourceStream(resource))
                {
                    if (stream == null)
                    {
                        Display.DisplayMessage("Setup Error", $"Cannot read {resource}.\nIf this keep reoccurring please contact your Lannevia Support.", "OK");
                        return false;
                    }

                    using (var reader = new StreamReader(stream))
                    {
                        var readJson = reader.ReadToEnd();

                        // An empty Teams.json fails the setup without showing a message, unlike a
                        // missing resource.
                        if (string.IsNullOrEmpty(readJson))
                            return false;

                        var returnValue = JsonConvert.DeserializeObject<List<Team>>(readJson);
                        if (returnValue == null)
                            return false;

                        // The Team table is created when it is missing, so inserts work on a fresh
                        // database.
                        SqlDbBase.Instance.DatabaseConnection.CreateTable<Team>();

                        // The teams' half is added once, before any team is written, rather than
                        // per record.
                        ImportDatabase.ProgressValue = ImportDatabase.ProgressValue + (ImportDatabase.DbBasicsNumber / Iterations / 1);
                        ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";

                        foreach (var team in returnValue)
                        {
                            // Every imported team is stamped with the Team value of TeamType,
                            // whatever the JSON held.
                            team.Type = TeamType.Team.ToString();
                            SqlDbBase.Instance.InsertOrUpdate(team);
                        }

                        return true;
                    }
                }
            }
            catch (JsonException e)
            {
                Display.DisplayMessage("Setup Error", "There was a problem with Setting up the teams.\nIf this keep reoccurring please contact your Lannevia Support" +
                    $"\nError:\n{e.Message}", "OK");
                return false;
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("Setup Error", "There was a problem with Setting up the teams.\nIf this keep reoccurring please contact your Lannevia Support" +
                    $"\nError:\n{e.Message}", "OK");
                return false;
            }
        }

        private bool GetAllUsers()
        {
            try
            {
                var number = 0;

                using (var stream = _assembly.GetManifestResourceStream($"{_assembly.GetName().Name}.Resources.Json.Users.json"))
                {
                    if (stream == null)
                    {
                        Display.DisplayMessage("Setup Error", "Cannot read Users.Json\nIf this keep reoccurring please contact your Lannevia Support.",  "OK");
                        return false;
                    }

                    using (var reader = new StreamReader(stream))
                    {
                        var readJson = reader.ReadToEnd();

                        var returnValue = JsonConvert.DeserializeObject<List<UserInfo>>(readJson);
                        if (returnValue == null)
                            return false;

                        // Both tables are ensured before the loop because each user writes rows to
                        // both.
                        SqlDbBase.Instance.DatabaseConnection.CreateTable<UserInfo>();
                        SqlDbBase.Instance.DatabaseConnection.CreateTable<UserTeamMemberShipModel>();

                        foreach (var item in returnValue)
                        {
                            // One membership row is written for each team listed on the user,
                            // keyed by the user's BusObRecId, before the user record itself is
                            // saved.
                            foreach (var userTeamMemberShipModel in item.Teams.Select(team => new UserTeamMemberShipModel { RecordId = item.BusObRecId, TeamId = team.TeamId, TeamName = team.TeamName }))
                                SqlDbBase.Instance.InsertOrUpdate(userTeamMemberShipModel);

                            SqlDbBase.Instance.InsertOrUpdate(item);
                            ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.Importing} {++number} of {returnValue.Count} {Resources.AppResources.Users}...";
                            // Each user advances progress by DbBasicsNumber / 2 / user count. With
                            // 200 users, each adds DbBasicsNumber / 400, so the bar reaches half
                            // after the last one.
                            ImportDatabase.ProgressValue = ImportDatabase.ProgressValue + (ImportDatabase.DbBasicsNumber / Iterations / returnValue.Count);
                            ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";
                        }

                        reader.Dispose();
                        // The per-user "n of total" text is cleared once all users are saved.
                        ActivityPopupViewModel.Instance.Progress = string.Empty;
                        return true;
                    }
                }
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("Setup Error", $"There was a problem with Setting up the users.\nIf this keep reoccurring please contact your Lannevia Support" +
                    $"\nError:\n{e.Message}", "OK");
                return false;
            }
        }
    }
}
