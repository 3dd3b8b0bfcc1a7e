using System;
using Gardaria.MobileBook.Utils;
using Gardaria.MobileBook.ViewModels;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Pages
{
    /// <summary>
    /// The book's page: the web view with the article, the article toolbar (quiz, previous,
    /// next), the find-in-page and information panels. Their events go to the view model, which
    /// reaches back here for scripts.
    /// </summary>
    public partial class MainPage : ContentPage
    {
        public MainPageViewModel ViewModel { get; set; }

        public MainPage()
        {
            InitializeComponent();
            ViewModel = (MainPageViewModel)BindingContext;
            ViewModel.Page = this;

            ContentWebView.Navigating += ViewModel.OnWebViewNavigating;
            ContentWebView.LoadStarted += ViewModel.OnWebViewLoadStarted;
            ContentWebView.LoadFinished += ViewModel.OnWebViewLoadFinished;
            ContentWebView.LoadError += ViewModel.OnWebViewLoadError;
            ContentWebView.PageChecked += ViewModel.OnWebViewPageChecked;
            ContentWebView.GetLinksForCheck += ViewModel.OnGetLinksForCheck;
            ContentWebView.FindOnPageResult += ViewModel.OnFindOnPageResult;
            // A swipe to the left turns to the next article, to the right to the previous one.
            ContentWebView.LeftSwipe += ViewModel.OnNextArticleTapped;
            ContentWebView.RightSwipe += ViewModel.OnPrevArticleTapped;

            ArticleToolbar.QuizTapped += ViewModel.OnQuizTapped;
            ArticleToolbar.PrevArticleTapped += ViewModel.OnPrevArticleTapped;
            ArticleToolbar.NextArticleTapped += ViewModel.OnNextArticleTapped;

            FindInPageResultPanel.CloseTapped += ViewModel.OnFindInPageCloseTapped;
            FindInPageResultPanel.NextTapped += ViewModel.OnFindInPageNextTapped;
            FindInPageResultPanel.PreviousTapped += ViewModel.OnFindInPagePreviousTapped;

            OfflineModeInfoPanel.PanelTapped += ViewModel.OnOfflineModePanelTapped;
            NoInternetInfoPanel.PanelTapped += ViewModel.OnNoInternetPanelTapped;
        }

        public void OpenHomepage()
        {
            ViewModel.OpenHomepage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.OnPageAppearing();
        }

        /// <summary>
        /// Back goes through the reading history; at its start the platform handles it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return ViewModel.GoBackInHistory();
        }

        public void ExecuteJavascript(string js)
        {
            ContentWebView.InjectJavaScript(js);
        }

        public void GetWebViewHtmlText(Action<string> action)
        {
            ContentWebView.GetHtmlContent(action);
        }

        public void PerformBrokenLinksCheck()
        {
            var js = Utility.GetJsWrap(Utility.GetCheckBrokenLinksJs());
            Device.BeginInvokeOnMainThread(() => ExecuteJavascript(js));
        }

        public void PerformFindOnPage(string js)
        {
            Device.BeginInvokeOnMainThread(() => ExecuteJavascript(Utility.GetJsWrap(js)));
        }
    }
}
