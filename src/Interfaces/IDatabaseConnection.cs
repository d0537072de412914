/*
 * Returns a SQLite connection built from name, flags, tick storage and key.
 */
using SQLite;

namespace iService.Interfaces
{
    public interface IDatabaseConnection
    {
        SQLiteConnection DbConnection(string dbName, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks, object key);
    }
}
