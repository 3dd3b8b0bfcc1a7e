namespace Gardaria.MobileBook.Droid.AutoBuild
{
	/// <summary>
	/// Build-time app settings; empty values leave that feature unset.
	/// </summary>
	public static class AndroidAppConfig
	{
		/// <summary>
		/// Android package name.
		/// </summary>
		public const string AndroidPackageName = "ie.gardaria.book.grammar";
		/// <summary>
		/// Removing ads SKU number.
		/// </summary>
		public const string RemoveAdsSku = "";
		/// <summary>
		/// Ad unit ids for bottom banner and full-screen ads.
		/// </summary>
		public const string AndroidBottomAdUnitId = "";
		public const string AndroidFullScreenAdUnitId = "";
		/// <summary>
		/// Main google analytics tracker ID.
		/// </summary>
		public const string GoogleAnalyticsTrackingId = "GOOGLE_ANALYTICS_TRACKING_ID";
		/// <summary>
		/// Key values used by analytics and crash reporting.
		/// </summary>
		public const string FlurryApiKey = "FLURRY_API_KEY";
		public const string XamarinInsightsApiKey = "XAMARIN_INSIGHTS_API_KEY";

		/// <summary>
		/// Deep linking into app scheme for Android. For example grammar://
		/// </summary>
		public const string DeepLinkAppScheme = "";
		/// <summary>
		/// Deep linking into web scheme for Android. For example http://
		/// </summary>
		public const string DeepLinkWebScheme = "";
		/// <summary>
		/// Deep linking into web host for Android.
		/// </summary>
		public const string DeepLinkWebHost = "";
	}
}
