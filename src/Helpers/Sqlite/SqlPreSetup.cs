/*
 * Keeps authenticated user records in a separate SQLite database named Users, opened with
 * Settings.DbKey and kept apart from the per-user database behind SqlDbBase. The constructor opens
 * the connection and creates the AuthenticatedUsersModel table if it has no columns yet. The
 * methods look up a user by name and company, store one with an update-then-insert step, or delete
 * by record id. SQLite errors are shown in a message box and turned into null or 0.
 */
using System.IO;
using System.Linq;
using iService.Connector.Model;
using iService.Interfaces;
using iService.Models;
using SQLite;
using Xamarin.Forms;

namespace iService.Helpers.Sqlite
{
    public class SqlPreSetup
    {
        private readonly SQLiteConnection _dataConnection;
        public SqlPreSetup()
        {
            _dataConnection = DependencyService.Get<IDatabaseConnection>().DbConnection("Users", SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.Create, storeDateTimeAsTicks: true, Settings.DbKey);
            if (_dataConnection.GetTableInfo(nameof(AuthenticatedUsersModel)) == null || _dataConnection.GetTableInfo(nameof(AuthenticatedUsersModel)).Count == 0)
            {
                _dataConnection.CreateTable<AuthenticatedUsersModel>();
            }
        }


        /// <summary>
        /// Gets an Authenticated User by his username
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public AuthenticatedUsersModel GetAuthenticatedUserByUserName(string userName, string companyCode)
        {
            try
            {
                // SingleOrDefault yields null when nothing matches. More than one match throws
                // InvalidOperationException, which this handler does not catch.
                return _dataConnection.Table<AuthenticatedUsersModel>().SingleOrDefault(x => x.UserName == userName && x.Company == companyCode);
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("SQLite error", e.Message, "OK");
                return null;
            }
        }

        /// <summary>
        /// Inserts or updates data for the Authentication User in SQLite
        /// </summary>
        /// <param name="authenticatedUsersModel"></param>
        /// <returns></returns>
        public int StoreOrUpdateAuthenticatedUser(AuthenticatedUsersModel authenticatedUsersModel)
        {
            try
            {
                var response = _dataConnection.Update(authenticatedUsersModel, typeof(AuthenticatedUsersModel));
                // Update matches on the model's primary key and returns the number of changed
                // rows. Any result other than 1 leads to an insert, and that insert's result is
                // returned.
                return response == 1 ? response : _dataConnection.Insert(authenticatedUsersModel, typeof(AuthenticatedUsersModel));
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("SQLite error", e.Message, "OK");
                return 0;
            }
        }


        /// <summary>
        /// Deletes an AuthenticatedUser in the SQLite database by its userRecId
        /// </summary>
        /// <param name="userRecId"></param>
        /// <returns></returns>
        public int DeleteAuthenticatedUserByUserRecId(string userRecId)
        {
            try
            {
                // The ? placeholder passes userRecId as a parameter. The result is the number of
                // rows deleted, 0 when none matched.
                string command = "DELETE FROM AuthenticatedUsersModel WHERE UserRecId = ?";
                return _dataConnection.Execute(command, userRecId);
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("SQL error AuthenticatedUsersModel", e.Message, "OK");
                return 0;
            }
        }
    }
}
