using System;
using System.IO;
using Android.Util;

namespace Gardaria.Games.WordHub.Droid.App
{
    /// <summary>
    /// Appends unhandled exceptions, with a time stamp, to exceptions.log in the app's files
    /// folder (and to the log), so a crash can be read back later.
    /// </summary>
    public static class ExceptionFileWriter
    {
        public const string FileName = "exceptions.log";
        private static readonly object Lock = new object();

        public static void ToLogUnhandledException(Exception exception)
        {
            if (exception == null) return;
            try
            {
                Log.Error("WordHub", exception.ToString());
                var folder = global::Android.App.Application.Context?.FilesDir?.AbsolutePath;
                if (string.IsNullOrEmpty(folder)) return;
                lock (Lock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, FileName), DateTime.Now.ToString("u") + " " + exception + Environment.NewLine);
                }
            }
            catch
            {
                // Writing the log must never raise a second exception.
            }
        }
    }
}
