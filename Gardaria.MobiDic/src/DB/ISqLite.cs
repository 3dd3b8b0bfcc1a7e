using SQLite.Net;

namespace Gardaria.MobiDic.DB
{
    /// <summary>
    /// Defines a contract for having an access to the DBs in a native (platform-specific) way
    /// </summary>
    public interface ISqLite
    {
        /// <summary>
        /// Creates a native connection to the DB
        /// </summary>
        /// <returns>SQLite connection</returns>
        SQLiteConnection GetConnection();
    }
}
