namespace Gardaria.MobiDic.Droid.AutoBuild
{
	/// <summary>
	/// Build-time app settings of the Android app.
	/// </summary>
	public static class AndroidAppConfig
	{
		public const string AndroidPackageName = "com.gardaria.ardict";

		/// <summary>
		/// The app's licence key for in-app billing (the Base64 RSA public key from the Play
		/// Console); this build has none.
		/// </summary>
		public static string GetInAppKey()
		{
			return "IN_APP_BILLING_PUBLIC_KEY";
		}
	}
}
