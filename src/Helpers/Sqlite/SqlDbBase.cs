using System;
using System.Collections.Generic;
using System.IO;
using iService.Connector.Model;
using iService.Interfaces;
using iService.Models;
using SQLite;
using Xamarin.Forms;

namespace iService.Helpers.Sqlite
{
    /// <summary>
    /// Holds one process-wide connection to the database of the active authenticated user. Every
    /// instance shares that static connection.
    /// </summary>
    public class SqlDbBase
    {
        private static SQLiteConnection _dataConnection;
        private static SqlDbBase _instance;

        public SqlDbBase()
        {
            // Once a connection exists, later constructions reuse it, even if the active user has
            // changed since. Only the Instance setter or DeleteDatabase clear it.
            if (_dataConnection != null)
                return;

            // here can be use a code for creating encrypted db o decryption and so on. Now with open flags we can 
            // create SQLite object and device will check if database exists, and if not it will create it.
            _dataConnection = DependencyService.Get<IDatabaseConnection>().DbConnection(StaticData.Instance.ActiveAuthenticatedUser.DatabaseName, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.Create, storeDateTimeAsTicks: true, StaticData.Instance.ActiveAuthenticatedUser.DbKey);
        }

        /// <summary>
        /// Inserts or updates a sql item in the SQLite database
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sqlItem"></param>
        /// <returns></returns>
        public int InsertOrUpdate<T>(T sqlItem) where T : new()
        {
            try
            {
                // Update runs first and Insert only when Update did not touch exactly one row. The
                // row match relies on T's primary key.
                var res = DatabaseConnection.Update(sqlItem, sqlItem.GetType());
                return res == 1 ? 1 : DatabaseConnection.Insert(sqlItem, sqlItem.GetType());
            }
            catch (SQLiteException e)
            {
                // Errors are shown to the user and reported as 0, so callers that count stored
                // rows see a failed item as not added.
                Display.DisplayMessage("SQL Insert/Update Error", e.Message ?? "", "OK");
                return 0;
            }
            catch (Exception e)
            {
                Display.DisplayMessage("General SQL Error", e.Message ?? "", "OK");
                return 0;
            }
        }
        /// <summary>
        /// Gets the Singleton instance of the SqlDbBase
        /// </summary>
        public static SqlDbBase Instance
        {
            get => _instance ?? (_instance = new SqlDbBase());
            set
            {
                // Assigning any non-null value is ignored. Assigning null drops the connection and
                // the instance, so the next access to Instance opens a connection for the current
                // active user.
                if (value != null) return;
                _dataConnection = null;
                _instance = null;
            }
        }

        /// <summary>
        /// Gets the database connection on the SQlDbBase
        /// </summary>
        public SQLiteConnection DatabaseConnection => _dataConnection;

        /// <summary>
        /// Deletes the Database
        /// </summary>
        public void DeleteDatabase()
        {
            try
            {
                // When the file does not exist, the connection and instance are left as they are.
                if (!File.Exists(_dataConnection.DatabasePath)) return;
                _dataConnection.Commit();
                // The connection is closed and disposed before the file is deleted so the file is
                // no longer held open. Both statics are cleared afterwards so Instance reopens a
                // new database.
                _dataConnection.Close();
                _dataConnection.Dispose();
                File.Delete(_dataConnection.DatabasePath);
                _dataConnection = null;
                _instance = null;
            }

            catch (SQLiteException e)
            {
                Display.DisplayMessage("SQL Insert/Update Error", e.Message ?? "", "OK");
            }
            catch (Exception e)
            {
                Display.DisplayMessage("General SQL Error", e.Message ?? "", "OK");
            }
        }

        /// <summary>
        /// Retrieve a full list of table objects from a table.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>

        public IEnumerable<T> GetTable<T>() where T: new()
        {
            try
            {
                // The returned table query runs when it is enumerated, so errors raised then are
                // not caught by these handlers.
                return Instance.DatabaseConnection.Table<T>();
            }

            catch (SQLiteException e)
            {
                Display.DisplayMessage("SQL Get Error", e.Message ?? "", "OK");
                return new List<T>();
            }
            catch (Exception e)
            {
                Display.DisplayMessage("General SQL Error", e.Message ?? "", "OK");
                return new List<T>();
            }
        }

        /// <summary>
        /// Creates a table in the database if it does not exist
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public CreateTableResult CheckTable<T>() where T : new()
        {
            try
            {
                // The table is looked up by the runtime class name of T. This matches only while
                // T's table name equals its class name.
                var info = Instance.DatabaseConnection.GetTableInfo(Activator.CreateInstance<T>().GetType().Name);
                if (info == null || info.Count == 0)
                    return Instance.DatabaseConnection.CreateTable<T>(CreateFlags.AllImplicit);
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("SQL Check Error", e.Message ?? "", "OK");
            }
            catch (Exception e)
            {
                Display.DisplayMessage("General SQL Error", e.Message ?? "", "OK");
            }

            // Migrated is returned both when the table already exists and after an error has been
            // displayed.
            return CreateTableResult.Migrated;
        }

        /// <summary>
        /// Deletes all the existing items in a specific table.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public int DeleteAllItems<T>() where T : new()
        {
            try
            {
                return Instance.DatabaseConnection.DeleteAll<T>();
            }
            catch (SQLiteException e)
            {
                Display.DisplayMessage("SQL Delete Error", e.Message ?? "", "OK");
                return 0;
            }
            catch (Exception e)
            {
                Display.DisplayMessage("General SQL Error", e.Message ?? "", "OK");
                return 0;
            }
        }

        public static RelatedBusinessResponse CreateLanneviaRelatedBusinessObjectModel(ReadResponse parentReadResponse, ReadResponse childReadResponse)
        {
            // The Id is derived from both the parent and the child record id, so each parent-child
            // pairing keys its own row.
            var lanneviaRelatedBusinessObjModel = new RelatedBusinessResponse
            {
                Id = parentReadResponse.BusObRecId + childReadResponse.BusObRecId,
                ParentBusObRecId = parentReadResponse.BusObRecId,
                ParentBusObPublicId = parentReadResponse.BusObPublicId,
                ParentBusObId = parentReadResponse.BusObId,
                BusObId = childReadResponse.BusObId,
                BusObRecId = childReadResponse.BusObRecId,
                BusObPublicId = childReadResponse.BusObPublicId,
                Fields = childReadResponse.Fields
            };
            return lanneviaRelatedBusinessObjModel;
        }
    }
}
