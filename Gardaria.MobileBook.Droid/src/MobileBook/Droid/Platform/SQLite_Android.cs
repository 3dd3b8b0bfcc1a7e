/*
 * Manages the bundled SQLite dictionary on Android: on first use it copies the database from an
 * app resource into the personal folder, and then it opens connections to that copy. A stored
 * IsDbInitialized flag marks a finished copy, so a file left by an interrupted copy is deleted and
 * copied again. If the copy fails and the bytes written reach the free space measured beforehand,
 * a non-cancelable dialog tells the user. Its Ok button deletes the file and ends the process.
 */
using System;
using System.IO;
using Gardaria.MobileBook.DB;
using SQLite.Net;
using SQLite.Net.Platform.XamarinAndroid;
using Xamarin.Forms;
using Android.App;
using Android.OS;
using static Gardaria.Core.Infrastructure;
using Gardaria.Commons.Log;
using Gardaria.MobileBook.Localization;

[assembly: Xamarin.Forms.Dependency(typeof(Gardaria.MobileBook.Droid.Platform.SQLite_Android))]

namespace Gardaria.MobileBook.Droid.Platform
{
	public class SQLite_Android : ISqLite
	{
		protected string DbFilePath 
		{
			get 
			{
				// The first read also sets the static DocumentsPath, which GetDiskFreeSpaceBytes
				// needs, so DbFilePath must be read before free space is measured.
				if (string.IsNullOrEmpty(_dbFilePath))
				{
					DocumentsPath = global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.Personal);
					_dbFilePath = global::System.IO.Path.Combine(DocumentsPath, "Dict.db3");
				}
				return _dbFilePath;
			}
		}
		
		private static string DocumentsPath;
		private long _totalBytesToWrite;
		private string _dbFilePath;

		public SQLiteConnection GetConnection()
		{	 
			Console.WriteLine(DbFilePath);
			return new SQLiteConnection(new SQLitePlatformAndroid(), DbFilePath);
		}
		
		public void CopyDbFile()
		{
			if (IsDbFileExist())
			{
				return;
			}
			DeleteDbFile();

			Stream readStream = Forms.Context.Resources.OpenRawResource(Resource.Drawable.Dict);
			var writeStream = new FileStream(DbFilePath, FileMode.OpenOrCreate, FileAccess.Write);
			long freeDiskSpaceThreshold = GetDiskFreeSpaceBytes();
			try
			{
				ReadWriteStream(readStream, writeStream);
				Storage.Put<bool>("IsDbInitialized", true);
			}
			catch (Exception ex)
			{
				Storage.Put<bool>("IsDbInitialized", false);

				if (_totalBytesToWrite >= freeDiskSpaceThreshold)
				{
					AlertDialog.Builder builder = new AlertDialog.Builder(MainActivity.Current);
					builder.SetMessage(GardariaLocalizer.GetString("ErrorNotEnoughSpace"));
					builder.SetPositiveButton(GardariaLocalizer.GetString("Ok"), (o, e) =>
						{
							Dialog dialog = o as Dialog;
							if (dialog != null)
							{
								dialog.Dismiss();
							}
							DeleteDbFile();
							Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
						});
					builder.SetCancelable(false);
					MainActivity.Current.RunOnUiThread(() =>
						{
							builder.Create().Show();
						});

					Console.WriteLine("Copy DB: There is not enough free space on disk");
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
			// If measuring fails, MaxValue remains, so a copy error is never treated as a lack of
			// space.
			long threshold = long.MaxValue;
			try
			{
				var statFs = new StatFs(DocumentsPath);
				// The long-returning StatFs getters exist from API 18; older systems use the int
				// ones, which are widened to long before multiplying so the product does not
				// overflow.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
				{
					threshold = statFs.FreeBlocksLong * statFs.BlockSizeLong;
				}
				else
				{
					threshold = ((long)statFs.FreeBlocks * (long)statFs.BlockSize);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error getting amount of free space on disk");
			}

			return threshold;
		}

		public bool IsDbFileExist()
		{
			// Both the file and the completed-copy flag are required; a file without the flag
			// counts as missing.
			return File.Exists(DbFilePath) && Storage.Get<bool>("IsDbInitialized", false);
		}
			

		void ReadWriteStream(Stream readStream, Stream writeStream)
		{
			// Counts every byte read, in 256-byte chunks; after a failure it tells how far the
			// copy got, for the free-space comparison.
			_totalBytesToWrite = 0;
			int Length = 256;
			Byte[] buffer = new Byte[Length];
			int bytesRead = readStream.Read(buffer, 0, Length);
			_totalBytesToWrite += bytesRead;

			while (bytesRead > 0)
			{
				writeStream.Write(buffer, 0, bytesRead);
				bytesRead = readStream.Read(buffer, 0, Length);
				_totalBytesToWrite += bytesRead;
			}
			readStream.Close();
			writeStream.Close();
		}
	}
}
