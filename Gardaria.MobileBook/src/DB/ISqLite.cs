/*
 * Contract exposing a single method that returns an SQLite.Net connection.
 */
using SQLite.Net;

namespace Gardaria.MobileBook.DB
{
	public interface ISqLite
	{
		SQLiteConnection GetConnection();
	}
}
