/*
 * Hosts a single WebView that is created in code and cached across OnCreateView calls. When the
 * view appears, it loads the view model's HTML Content if that is non-blank. Otherwise it loads
 * Url with JavaScript, DOM storage, file access and the view model's user agent enabled, and first
 * sets a UToken cookie when a token exists. Navigation goes through CustomWebClient, which either
 * opens links in an external activity or keeps them in the same WebView. On unload the page is
 * replaced with a blank one.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Net;
using Android.Views;
using Android.Webkit;

using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Common;

namespace Gardaria.WordHub.Android.Fragments
{
    /// <summary>
    /// Web viewer.
    /// </summary>
    public class WebViewer : BaseFragment<WebViewerViewModel>
    {
        private WebView _webView;

        public WebViewer()
        {
        }

        protected WebViewer(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Holds the fragment so it can read OpenLinks at the moment of each navigation and start
        /// activities through it.
        /// </summary>
        private class CustomWebClient: WebViewClient
        {
            private readonly WebViewer _webViewer;

            public CustomWebClient(WebViewer webViewer)
            {
                _webViewer = webViewer;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // With OpenLinks set, the URL goes to whatever activity handles ACTION_VIEW.
                // Returning true tells the WebView that the host handled the navigation.
                if (_webViewer.ViewModel.OpenLinks)
                {
                    var intent = new Intent(Intent.ActionView, Uri.Parse(url));
                    _webViewer.StartActivity(intent);
                    return true;
                }
                view.LoadUrl(url);
                return false;
            }
        }

        public string Title { get; private set; }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (_webView == null)
            {
                _webView = new WebView(Activity);
                _webView.SetBackgroundColor(Color.Transparent);
                _webView.SetWebViewClient(new CustomWebClient(this));
            }
            return _webView;
        }

        protected override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Content takes priority. Url is used only when Content is null, empty or whitespace.
            if (!string.IsNullOrWhiteSpace(ViewModel.Content))
            {
                _webView.HorizontalScrollBarEnabled = false;
                // The asset base URL lets relative references in the HTML resolve to files bundled
                // in the app's assets.
                _webView.LoadDataWithBaseURL("file:///android_asset/", ViewModel.Content, "text/html", "utf8", null);
            }
            else if (!string.IsNullOrWhiteSpace(ViewModel.Url))
            {
                _webView.Settings.UserAgentString = ViewModel.UserAgent;
                _webView.Settings.JavaScriptEnabled = true;
                _webView.Settings.AllowFileAccess = true;
                _webView.Settings.DomStorageEnabled = true;
                _webView.HorizontalScrollBarEnabled = false;
                var headers = new Dictionary<string, string>();

                if (!string.IsNullOrWhiteSpace(ViewModel.Token))
                {
                    // The cookie is set before LoadUrl so the first request to the URL carries it.
                    CookieManager.Instance.SetCookie(ViewModel.Url, "UToken=" + ViewModel.Token);
                }
                _webView.LoadUrl(ViewModel.Url, headers);
            }
        }

        public override void ViewUnloaded()
        {
            // A zero Handle means the Java WebView has already been released, and calling into it
            // would fail.
            if (_webView != null && _webView.Handle != System.IntPtr.Zero)
            {
                _webView.LoadUrl("about:blank");
            }
            base.ViewUnloaded();
        }
    }
}
