// Stand-in for SQLite.Net-PCL's connection: the apps' queries ("?" parameters, rows mapped to
// properties by column name) are run by sqlite-net-pcl on the bundled native SQLite.
using System;
using System.Collections.Generic;
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public class SQLiteConnection : IDisposable
    {
        private readonly SQLite.SQLiteConnection _connection;

        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath)
        {
            _connection = new SQLite.SQLiteConnection(databasePath, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex);
        }

        public string DatabasePath => _connection.DatabasePath;

        public List<T> Query<T>(string query, params object[] args) where T : new()
        {
            return _connection.Query<T>(query, args);
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            return _connection.ExecuteScalar<T>(query, args);
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}
