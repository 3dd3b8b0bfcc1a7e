/*
 * Loads either the Content or the Url of a WebViewDialogViewModel into one WebView, and remembers
 * what it loaded so repeated model changes do not reload it. A nested WebViewClient sends link
 * taps to an outside viewer when OpenLinks is set, and reports load errors to the model when
 * ShowError is set. Dismiss blanks the page and forgets what was loaded, so the next showing loads
 * again.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Webkit;
using Gardaria.Games.ViewModel.Dialogs;
using Uri = Android.Net.Uri;

namespace Gardaria.Games.WordHub.Droid.Views
{
    /// <summary>
    /// Shows the view model's HTML content (with the assets folder as base) or its URL; links of
    /// local content open in the browser, and a failed load is reported when ShowError is set.
    /// </summary>
    public class WebViewDialog : BaseDialog<WebViewDialogViewModel>
    {
        private WebView _webView;
        /// <summary>
        /// The last Content or Url handed to the WebView; it is compared with the model to skip
        /// reloading the same value.
        /// </summary>
        private string _loaded;

        protected WebViewDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public WebViewDialog(Activity activity) : base(activity)
        {
            Init();
        }

        private void Init()
        {
            SetContentView(Resource.Layout.webviewdialog);
            _webView = FindViewById<WebView>(Resource.Id.webview_dialog_view);
            // The client keeps the dialog so each callback reads the view model that is current at
            // that moment.
            _webView.SetWebViewClient(new Client(this));
        }

        protected override void OnViewModelChanged()
        {
            var vm = ViewModel;
            if (vm == null) return;
            // Non-blank Content wins over Url; if both are blank nothing is loaded and the
            // previous page stays.
            if (!string.IsNullOrWhiteSpace(vm.Content))
            {
                if (_loaded == vm.Content) return;
                _loaded = vm.Content;
                _webView.LoadDataWithBaseURL("file:///android_asset/", vm.Content, "text/html", "utf8", null);
            }
            else if (!string.IsNullOrWhiteSpace(vm.Url))
            {
                if (_loaded == vm.Url) return;
                _loaded = vm.Url;
                // The model's user agent and JavaScript are applied only on the URL path, before
                // loading.
                _webView.Settings.UserAgentString = vm.UserAgent;
                _webView.Settings.JavaScriptEnabled = true;
                _webView.LoadUrl(vm.Url, new Dictionary<string, string>());
            }
        }

        public override void Dismiss()
        {
            base.Dismiss();
            _loaded = null;
            // Loading about:blank clears the old page so it does not show on the next opening, and
            // the cleared _loaded forces a reload.
            _webView.LoadUrl("about:blank");
        }

        private class Client : WebViewClient
        {
            private readonly WebViewDialog _dialog;

            public Client(WebViewDialog dialog)
            {
                _dialog = dialog;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Returning true stops the WebView from navigating itself and sends the link to a
                // view intent instead; with OpenLinks false, or no model, returning false lets the
                // WebView follow the link.
                if (_dialog.ViewModel?.OpenLinks == true)
                {
                    _dialog.Context.StartActivity(new Intent(Intent.ActionView, Uri.Parse(url)));
                    return true;
                }
                return false;
            }

            public override void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
            {
                // With no model, or ShowError false, load errors are ignored.
                if (_dialog.ViewModel?.ShowError == true)
                {
                    _dialog.ViewModel.OnError();
                }
            }
        }
    }
}
