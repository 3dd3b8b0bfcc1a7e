/*
 * Reports whether Android currently has an active network that is connected. It asks the system
 * connectivity service on every call.
 */
using Android.Content;
using Android.Net;
using Gardaria.MobiDic.Modes;

[assembly: Xamarin.Forms.Dependency(typeof(Gardaria.MobiDic.Droid.Platform.NetworkConnectionChecker_Android))]

namespace Gardaria.MobiDic.Droid.Platform
{
	public class NetworkConnectionChecker_Android : INetworkConnectionChecker
	{
		public NetworkConnectionChecker_Android()
		{
		}

		public bool IsNetworkConnected()
		{
			ConnectivityManager cm =
				(ConnectivityManager)Android.App.Application.Context.ApplicationContext.
				GetSystemService(Context.ConnectivityService);
			// With no default network this is null, and the method returns false.
			NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
			return activeNetwork != null &&
				activeNetwork.IsConnected;
		}
	}
}
