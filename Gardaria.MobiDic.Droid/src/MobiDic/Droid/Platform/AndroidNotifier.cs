/*
 * Shows a short toast through the application context of the activity it was given. When the
 * activity or its context is missing, nothing is shown; if making the toast throws, the error is
 * only logged.
 */
using System;
using Android.App;
using Android.Widget;
using Gardaria.Commons.Log;
using Gardaria.MobiDic.Utils;
using Gardaria.MobiDic.Droid.Platform;

namespace Gardaria.MobiDic.Droid.Platform
{
	public class AndroidNotifier: Notifier
	{
		private Activity _activity;

		public AndroidNotifier(Activity activity)
		{
			_activity = activity;
		}

		protected override void ShowToastMessage(string message)
		{
			if (_activity == null || _activity.ApplicationContext == null)
			{
				return;
			}
			// Exceptions are logged and swallowed, so callers never see a failed toast.
			try
			{
				Toast.MakeText(_activity.ApplicationContext, message, ToastLength.Short).Show();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error making toast");
			}
		}
	}
}
