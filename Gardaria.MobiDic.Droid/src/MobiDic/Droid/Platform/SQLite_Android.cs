/*
 * Keeps the dictionary database as one file in the app's personal folder, filling it from the
 * bundled asset on first run. CopyDbFile does nothing while both the file and the stored
 * IsDbInitialized flag are present; otherwise it removes any leftover file, streams the asset into
 * place and sets the flag only after the whole copy succeeds. When a copy fails, the bytes already
 * written are compared with the free space measured before the copy began, to tell a full disk
 * from other errors. A full disk shows a dialog that cannot be dismissed and ends the process.
 * GetConnection opens a new connection on the same path each time.
 */
using System;
using System.IO;
using Gardaria.MobiDic.DB;
using SQLite.Net;
using SQLite.Net.Platform.XamarinAndroid;
using Xamarin.Forms;
using Android.App;
using Android.OS;
using static Gardaria.Core.Infrastructure;
using Gardaria.Commons.Log;
using Gardaria.MobiDic.Localization;

[assembly: Dependency(typeof(Gardaria.MobiDic.Droid.Platform.SQLite_Android))]

namespace Gardaria.MobiDic.Droid.Platform
{
	/// <summary>
	/// Holds the dictionary database in the personal folder and copies it from the bundled asset
	/// Dict.db3 on first run.
	/// </summary>
	public class SQLite_Android : ISqLite
	{
		private const string DbAssetName = "Dict.db3";

		/// <summary>
		/// Built once on first read. As a side effect it also sets the static DocumentsPath, which
		/// GetDiskFreeSpaceBytes needs, so this property must be read before the free-space check.
		/// </summary>
		protected string DbFilePath 
		{
			get 
			{
				if (string.IsNullOrEmpty(_dbFilePath))
				{
					DocumentsPath = global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.Personal);
					_dbFilePath = global::System.IO.Path.Combine(DocumentsPath, "Dict.db3");
				}
				return _dbFilePath;
			}
		}
		
		private static string DocumentsPath;
		/// <summary>
		/// Bytes copied so far in the current copy. If the copy fails, this shows how far it got.
		/// </summary>
		private long _totalBytesToWrite;
		private string _dbFilePath;

		public SQLiteConnection GetConnection()
		{	 
			// Each call returns a new connection. DbContext disposes each one after its query.
			return new SQLiteConnection(new SQLitePlatformAndroid(), DbFilePath);
		}
		
		public void CopyDbFile()
		{
			// Both must hold. A file without the flag is treated as a half-finished copy and is
			// replaced.
			if (IsDbFileExist())
			{
				return;
			}
			// Removes a partial file from an earlier failed copy and clears the flag before
			// writing again.
			DeleteDbFile();

			Stream readStream = Android.App.Application.Context.Assets.Open(DbAssetName);
			var writeStream = new FileStream(DbFilePath, FileMode.OpenOrCreate, FileAccess.Write);
			// Free space is measured before any bytes are written. This path's folder is already
			// set, because DbFilePath was read on the line above.
			long freeDiskSpaceThreshold = GetDiskFreeSpaceBytes();
			try
			{
				ReadWriteStream(readStream, writeStream);
				// The flag is set only after every byte is copied, so an interrupted copy is
				// retried on the next call.
				Storage.Put<bool>("IsDbInitialized", true);
			}
			catch (Exception ex)
			{
				Storage.Put<bool>("IsDbInitialized", false);

				// For example, with 50 MB free, a failure after 50 MB was written counts as a full
				// disk, while a failure after 10 MB is only logged. When free space could not be
				// read, the threshold is long.MaxValue and this branch is never taken.
				if (_totalBytesToWrite >= freeDiskSpaceThreshold)
				{
					AlertDialog.Builder builder = new AlertDialog.Builder(MainActivity.Current);
					builder.SetMessage(GardariaLocalizer.GetString("ErrorNotEnoughSpace"));
					builder.SetPositiveButton(GardariaLocalizer.GetString("Ok"), (o, e) =>
						{
							// The dialog cannot be cancelled, so Ok is its only way out. Ok
							// deletes the partial file before ending the process, so the next
							// launch starts the copy afresh.
							DeleteDbFile();
							Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
						});
					builder.SetCancelable(false);
					// The dialog is shown through the current activity's UI thread, so CopyDbFile
					// itself may run on any thread.
					MainActivity.Current.RunOnUiThread(() => builder.Create().Show());
					Logger.Error(ex, "Copy DB: There is not enough free space on disk");
				}
				else
				{
					Logger.Error(ex, "Copy DB Error: " + ex.Message);
				}
			}
		}

		void DeleteDbFile()
		{
			if (File.Exists(DbFilePath))
			{
				File.Delete(DbFilePath);
			}
			Storage.Put<bool>("IsDbInitialized", false);
		}

		private static long GetDiskFreeSpaceBytes()
		{
			// Stays long.MaxValue if StatFs fails, which keeps the full-disk branch in CopyDbFile
			// from being chosen.
			long threshold = long.MaxValue;
			try
			{
				var statFs = new StatFs(DocumentsPath);
				// Free space is free blocks times block size; for example, 1000 blocks × 4096
				// bytes = 4,096,000 bytes.
				threshold = statFs.FreeBlocksLong * statFs.BlockSizeLong;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error getting amount of free space on disk");
			}

			return threshold;
		}

		public bool IsDbFileExist()
		{
			return File.Exists(DbFilePath) && Storage.Get<bool>("IsDbInitialized", false);
		}

		/// <summary>
		/// Copies in 4 KB chunks and counts the bytes read so the space check can compare them;
		/// both streams are closed at the end.
		/// </summary>
		void ReadWriteStream(Stream readStream, Stream writeStream)
		{
			// Reset at the start of each copy, so an earlier attempt's count is not carried over.
			_totalBytesToWrite = 0;
			var buffer = new byte[4096];
			int bytesRead;
			while ((bytesRead = readStream.Read(buffer, 0, buffer.Length)) > 0)
			{
				_totalBytesToWrite += bytesRead;
				writeStream.Write(buffer, 0, bytesRead);
			}
			readStream.Close();
			writeStream.Close();
		}
	}
}
