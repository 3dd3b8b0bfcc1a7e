/*
 * Names of the analytics events the app reports. Logger.Track sends each value's name to Insights
 * through ToString, so renaming a member changes the event name recorded there.
 */
namespace Gardaria.Commons.Log
{
	public enum TrackEvent
	{
		OpenPage,
		OpenBookmarks,
		OpenSearch,
		SharePage,
		ShareApp,
		ShareText,
		SendFeedback,
		GoBack,
		RateUs,
		/// <summary>
		/// These are reported as separate events from TurnOnStayOffline and TurnOffStayOffline
		/// below.
		/// </summary>
		StayOffline_TurnOff,
		StayOffline_TurnOn,
		BuyRemoveAds,
		OpenSettings,
		OpenRecommendedApps,
		ContentPageOnline,
		ContentPageOffline,
		HomepageOnline,
		HomepageOffline,
		OpenQuiz,
		OpenUserProgress,
		ActivatePage,
		DeactivatePage,
		ShowLookupPage,
		HideLookupPage,
		OpenArticle,
		OpenArticleTerm,
		OpenUserQuizResult,
		OpenUserQuizResultTerm,
		OpenBookmarksWindow,
		OpenUserQuizProgress,
		OpenSearchPage,
		OpenQuizPage,
		OpenWord,
		OpenOfflinePage,
		OpenOfflineHomapage,
		OpenOnlineContentPage,
		OpenOnlineHomepage,
		ScheduleRateConfirmContinue,
		ClickOurApps,
		TurnOnStayOffline,
		TurnOffStayOffline
	}
}
