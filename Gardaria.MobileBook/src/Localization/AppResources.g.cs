namespace Gardaria.MobileBook.Localization {
    using System.Reflection;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Gardaria.MobileBook.Localization.AppResources", typeof(AppResources).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddBookmark {
            get {
                return ResourceManager.GetString("AddBookmark", resourceCulture);
            }
        }
        
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        internal static string BookmarkRemove {
            get {
                return ResourceManager.GetString("BookmarkRemove", resourceCulture);
            }
        }
        
        internal static string BookmarkRemoveAll {
            get {
                return ResourceManager.GetString("BookmarkRemoveAll", resourceCulture);
            }
        }
        
        internal static string BookmarkRemoveAllPrompt {
            get {
                return ResourceManager.GetString("BookmarkRemoveAllPrompt", resourceCulture);
            }
        }
        
        internal static string Bookmarks {
            get {
                return ResourceManager.GetString("Bookmarks", resourceCulture);
            }
        }
        
        internal static string BookmarksPageName {
            get {
                return ResourceManager.GetString("BookmarksPageName", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string ClearAllQuizResultsPrompt {
            get {
                return ResourceManager.GetString("ClearAllQuizResultsPrompt", resourceCulture);
            }
        }
        
        internal static string ClearAllRecentPagesPrompt {
            get {
                return ResourceManager.GetString("ClearAllRecentPagesPrompt", resourceCulture);
            }
        }
        
        internal static string ClearAllUserResults {
            get {
                return ResourceManager.GetString("ClearAllUserResults", resourceCulture);
            }
        }
        
        internal static string ClearRecent {
            get {
                return ResourceManager.GetString("ClearRecent", resourceCulture);
            }
        }
        
        internal static string CloseButtonCaption {
            get {
                return ResourceManager.GetString("CloseButtonCaption", resourceCulture);
            }
        }
        
        internal static string de {
            get {
                return ResourceManager.GetString("de", resourceCulture);
            }
        }
        
        internal static string Definition {
            get {
                return ResourceManager.GetString("Definition", resourceCulture);
            }
        }
        
        internal static string DidYouMean {
            get {
                return ResourceManager.GetString("DidYouMean", resourceCulture);
            }
        }
        
        internal static string en {
            get {
                return ResourceManager.GetString("en", resourceCulture);
            }
        }
        
        internal static string ErrorNotEnoughSpace {
            get {
                return ResourceManager.GetString("ErrorNotEnoughSpace", resourceCulture);
            }
        }
        
        internal static string ErrorSendEmail {
            get {
                return ResourceManager.GetString("ErrorSendEmail", resourceCulture);
            }
        }
        
        internal static string es {
            get {
                return ResourceManager.GetString("es", resourceCulture);
            }
        }
        
        internal static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        internal static string FontSize {
            get {
                return ResourceManager.GetString("FontSize", resourceCulture);
            }
        }
        
        internal static string fr {
            get {
                return ResourceManager.GetString("fr", resourceCulture);
            }
        }
        
        internal static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        internal static string it {
            get {
                return ResourceManager.GetString("it", resourceCulture);
            }
        }
        
        internal static string NextButtonCaption {
            get {
                return ResourceManager.GetString("NextButtonCaption", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string NoInternetAvailable {
            get {
                return ResourceManager.GetString("NoInternetAvailable", resourceCulture);
            }
        }
        
        internal static string NoInternetAvailableRetrying {
            get {
                return ResourceManager.GetString("NoInternetAvailableRetrying", resourceCulture);
            }
        }
        
        internal static string OfflineModeCaption {
            get {
                return ResourceManager.GetString("OfflineModeCaption", resourceCulture);
            }
        }
        
        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        internal static string OpenUserProgress {
            get {
                return ResourceManager.GetString("OpenUserProgress", resourceCulture);
            }
        }
        
        internal static string PreviousButtonCaption {
            get {
                return ResourceManager.GetString("PreviousButtonCaption", resourceCulture);
            }
        }
        
        internal static string pt {
            get {
                return ResourceManager.GetString("pt", resourceCulture);
            }
        }
        
        internal static string PurchaseRestored {
            get {
                return ResourceManager.GetString("PurchaseRestored", resourceCulture);
            }
        }
        
        internal static string QuestionNofM {
            get {
                return ResourceManager.GetString("QuestionNofM", resourceCulture);
            }
        }
        
        internal static string Quiz {
            get {
                return ResourceManager.GetString("Quiz", resourceCulture);
            }
        }
        
        internal static string QuizAdditionalInfo {
            get {
                return ResourceManager.GetString("QuizAdditionalInfo", resourceCulture);
            }
        }
        
        internal static string QuizAdditionalInfoPassed {
            get {
                return ResourceManager.GetString("QuizAdditionalInfoPassed", resourceCulture);
            }
        }
        
        internal static string QuizClearResultPrompt {
            get {
                return ResourceManager.GetString("QuizClearResultPrompt", resourceCulture);
            }
        }
        
        internal static string QuizPassedConfirmationWindowTitle {
            get {
                return ResourceManager.GetString("QuizPassedConfirmationWindowTitle", resourceCulture);
            }
        }
        
        internal static string QuizReviewMyResult {
            get {
                return ResourceManager.GetString("QuizReviewMyResult", resourceCulture);
            }
        }
        
        internal static string QuizStartOver {
            get {
                return ResourceManager.GetString("QuizStartOver", resourceCulture);
            }
        }
        
        internal static string QuizYourScoreIs {
            get {
                return ResourceManager.GetString("QuizYourScoreIs", resourceCulture);
            }
        }
        
        internal static string RateCouldBeBetter {
            get {
                return ResourceManager.GetString("RateCouldBeBetter", resourceCulture);
            }
        }
        
        internal static string RateFiveStars {
            get {
                return ResourceManager.GetString("RateFiveStars", resourceCulture);
            }
        }
        
        internal static string RateUs {
            get {
                return ResourceManager.GetString("RateUs", resourceCulture);
            }
        }
        
        internal static string RateUsText {
            get {
                return ResourceManager.GetString("RateUsText", resourceCulture);
            }
        }
        
        internal static string RecommendedApps {
            get {
                return ResourceManager.GetString("RecommendedApps", resourceCulture);
            }
        }
        
        internal static string RedirectedFrom {
            get {
                return ResourceManager.GetString("RedirectedFrom", resourceCulture);
            }
        }
        
        internal static string RemoveAds {
            get {
                return ResourceManager.GetString("RemoveAds", resourceCulture);
            }
        }
        
        internal static string RestoreFailed {
            get {
                return ResourceManager.GetString("RestoreFailed", resourceCulture);
            }
        }
        
        internal static string RestorePreviousPurchase {
            get {
                return ResourceManager.GetString("RestorePreviousPurchase", resourceCulture);
            }
        }
        
        internal static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        internal static string SearchBarPlaceholder {
            get {
                return ResourceManager.GetString("SearchBarPlaceholder", resourceCulture);
            }
        }
        
        internal static string SearchModeContain {
            get {
                return ResourceManager.GetString("SearchModeContain", resourceCulture);
            }
        }
        
        internal static string SearchModeEndWith {
            get {
                return ResourceManager.GetString("SearchModeEndWith", resourceCulture);
            }
        }
        
        internal static string SearchModeInPage {
            get {
                return ResourceManager.GetString("SearchModeInPage", resourceCulture);
            }
        }
        
        internal static string SearchModeRegular {
            get {
                return ResourceManager.GetString("SearchModeRegular", resourceCulture);
            }
        }
        
        internal static string SearchModeStartWith {
            get {
                return ResourceManager.GetString("SearchModeStartWith", resourceCulture);
            }
        }
        
        internal static string SearchModeWildcard {
            get {
                return ResourceManager.GetString("SearchModeWildcard", resourceCulture);
            }
        }
        
        internal static string SearchSettings {
            get {
                return ResourceManager.GetString("SearchSettings", resourceCulture);
            }
        }
        
        internal static string SelectDate {
            get {
                return ResourceManager.GetString("SelectDate", resourceCulture);
            }
        }
        
        internal static string SendFeedback {
            get {
                return ResourceManager.GetString("SendFeedback", resourceCulture);
            }
        }
        
        internal static string SettingsPageName {
            get {
                return ResourceManager.GetString("SettingsPageName", resourceCulture);
            }
        }
        
        internal static string Share {
            get {
                return ResourceManager.GetString("Share", resourceCulture);
            }
        }
        
        internal static string ShareApp {
            get {
                return ResourceManager.GetString("ShareApp", resourceCulture);
            }
        }
        
        internal static string ShareHeader {
            get {
                return ResourceManager.GetString("ShareHeader", resourceCulture);
            }
        }
        
        internal static string SharePage {
            get {
                return ResourceManager.GetString("SharePage", resourceCulture);
            }
        }
        
        internal static string SummaryButtonCaption {
            get {
                return ResourceManager.GetString("SummaryButtonCaption", resourceCulture);
            }
        }
        
        internal static string SwitchOffline {
            get {
                return ResourceManager.GetString("SwitchOffline", resourceCulture);
            }
        }
        
        internal static string SwitchOnline {
            get {
                return ResourceManager.GetString("SwitchOnline", resourceCulture);
            }
        }
        
        internal static string SwitchOnlineHtmlCaption {
            get {
                return ResourceManager.GetString("SwitchOnlineHtmlCaption", resourceCulture);
            }
        }
        
        internal static string TrySearchInAnotherLang {
            get {
                return ResourceManager.GetString("TrySearchInAnotherLang", resourceCulture);
            }
        }
        
        internal static string UserProgressPageName {
            get {
                return ResourceManager.GetString("UserProgressPageName", resourceCulture);
            }
        }
        
        internal static string WildcardSearchResult {
            get {
                return ResourceManager.GetString("WildcardSearchResult", resourceCulture);
            }
        }
        
        internal static string WildcardTipHeader {
            get {
                return ResourceManager.GetString("WildcardTipHeader", resourceCulture);
            }
        }
        
        internal static string WildcardTipQuestion {
            get {
                return ResourceManager.GetString("WildcardTipQuestion", resourceCulture);
            }
        }
        
        internal static string WildcardTipSun {
            get {
                return ResourceManager.GetString("WildcardTipSun", resourceCulture);
            }
        }
        
        internal static string WordNotFound {
            get {
                return ResourceManager.GetString("WordNotFound", resourceCulture);
            }
        }
        
        internal static string WordNotFoundInOfflineDictionary {
            get {
                return ResourceManager.GetString("WordNotFoundInOfflineDictionary", resourceCulture);
            }
        }
        
        internal static string WordsContaining {
            get {
                return ResourceManager.GetString("WordsContaining", resourceCulture);
            }
        }
        
        internal static string WordsEndingWith {
            get {
                return ResourceManager.GetString("WordsEndingWith", resourceCulture);
            }
        }
        
        internal static string WordsStartingWith {
            get {
                return ResourceManager.GetString("WordsStartingWith", resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        internal static string YourTotalScoreIs {
            get {
                return ResourceManager.GetString("YourTotalScoreIs", resourceCulture);
            }
        }
        
        internal static string YouTookNQuizzesOutOfM {
            get {
                return ResourceManager.GetString("YouTookNQuizzesOutOfM", resourceCulture);
            }
        }
    }
}
