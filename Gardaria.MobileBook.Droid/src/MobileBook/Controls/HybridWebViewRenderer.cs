/*
 * Hosts a shared HybridWebView element in an Android WebView and links the two both ways.
 * OnElementChanged builds and configures the native view once; Bind then loads the element's Uri
 * or Source and points its request delegates (inject script, load content, fetch HTML) at methods
 * that drive the WebView. Page events pass from Client through the renderer to the element's load
 * events, and after each finished page a global Native function is injected so page script reaches
 * element actions via the Xamarin bridge. Local Action= and Func= URLs go to element handlers
 * instead of being loaded, and a custom selection menu sends selected text back through the
 * bridge.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.Controls;
using Gardaria.MobileBook.Droid;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Java.Interop;
using Java.Lang;
using Object = Java.Lang.Object;
using View = Android.Views.View;
using WebView = Android.Webkit.WebView;
using Gardaria.Core;
using ClipData = Android.Content.ClipData;
using System.Threading;

[assembly: ExportRenderer(typeof(Gardaria.MobileBook.Controls.HybridWebView), typeof(Gardaria.MobileBook.Controls.HybridWebViewRenderer))]

namespace Gardaria.MobileBook.Controls
{
    /// <summary>
    /// Implementation for HybridWebView
    /// </summary>
    public partial class HybridWebViewRenderer : ViewRenderer<HybridWebView, HybridWebViewRenderer.NativeWebView>, ActionMode.ICallback
    {
        /// <summary>
        /// The WebView's own user-agent string, saved the first time a native view is built. The
        /// app suffix is always added to this untouched value, never to an already extended one.
        /// </summary>
        private string _initialUA;
        /// <summary>
        /// One-shot receiver for the next getHtml reply from page script. GetHtmlContentRequested
        /// sets it and GetHtml clears it after one call, so a second request made before the reply
        /// replaces the first callback.
        /// </summary>
        private Action<string> _getHtmlTextCallback;
        private static readonly Regex Expression = new Regex(@"^(file|http|https)://(local|LOCAL)/Action(=|%3D)(?<Action>[\w]+)/");
        private static readonly Regex FuncExpression = new Regex(@"^(file|http|https)://(local|LOCAL)/Func(=|%3D)(?<CallbackIdx>[\d]+)(&|%26)(?<FuncName>[\w]+)/");
        private ActionMode mCurrentActionMode;

        /// <summary>
        /// Relays WebView page lifecycle, errors and navigation decisions to the owning renderer.
        /// Every relay is skipped when the renderer reference is null, as it is after the handle
        /// constructor.
        /// </summary>
        private class Client : WebViewClient
        {
            private readonly HybridWebViewRenderer webHybrid;
            /// <summary>
            /// Set once a failed page has been replaced with about:blank, so the page-check script
            /// in OnPageFinished is not run on it. OnPageStarted clears it for the next load.
            /// </summary>
            private bool _isInternalError;
            private bool _isTimeout;

            public Client(HybridWebViewRenderer webHybrid)
            {
                this.webHybrid = webHybrid;
                _isInternalError = false;
            }

            public Client(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                _isTimeout = false;

                // Runs only for online links that did not fail. The script looks for the success
                // marker element; if it is present, it reads the first h1 as the title and the ad
                // flag from the data-value attribute. It then reports all three to
                // Xamarin.checkPage, sending isCorrect 'false' when the marker is missing.
                if (Utility.IsOnlineLink(url) && !_isInternalError)
                {
                    view.LoadUrl(
                        "javascript:{" +
                           "   var isCorrect = 'false';" +
                           "   var pageTitle = '';" +
                           "  var showAdMobBottomAd = '';" + 

                           "   var el = document.getElementById('IndicatorOfSuccessDictionaryPageLoading');" +
                           "   if (el) {" +
                           "     isCorrect = 'true';" +
                           "     var header = document.querySelector('h1');" + 
                           "     if (header) pageTitle = header.innerText;" +

                           "       var am = document.getElementById('ShowAdMobBottomAd');" +
                           "       if (am) showAdMobBottomAd = am.getAttribute('data-value');" +
                           "   }" +
                           "   Xamarin.checkPage(isCorrect, pageTitle, showAdMobBottomAd); " +
                           "} "
                        );
                }

                // The cache is dropped after every page, in line with the no-cache settings chosen
                // in OnElementChanged.
                view.ClearCache(true);

                if (webHybrid != null)
                {
                    // The renderer then injects the Native helper and raises the element's
                    // load-finished event.
                    webHybrid.OnPageFinished(new PageLoadInfo { Url = url, IsError = false });
                }
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                // Each new load clears the error flag, so a later online page is checked again.
                _isInternalError = false;
                _isTimeout = true;

                if (webHybrid != null)
                {
                    webHybrid.OnPageStarted(new PageLoadInfo { Url = url, IsError = false });
                }
            }

            public override void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);

                _isTimeout = false;
                FireOnReceiveError(view, new PageLoadInfo { Url = failingUrl, IsError = true });

            }

            /// <summary>
            /// Stops the failed load, blanks the view and sets the error flag so OnPageFinished
            /// skips the page check. It then raises the element's load-error event with IsError
            /// true.
            /// </summary>
            private void FireOnReceiveError(WebView view, PageLoadInfo pageLoadInfo)
            {
                view.StopLoading(); //stop loading resources specified in url
                view.LoadUrl("about:blank"); //hide all text and images if any
                _isInternalError = true;

                if (webHybrid != null)
                {
                    webHybrid.OnReceivedError(pageLoadInfo);
                }
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Bridge URLs matched by CheckRequest return true, so the WebView never loads
                // them. Other URLs raise the element's Navigating event with the current source
                // and target. A handler that sets Cancel blocks the load; otherwise the default
                // behaviour applies.
                if (webHybrid != null)
                {
                    if (!webHybrid.CheckRequest(url))
                    {
                        var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webHybrid.Element.Source, url);
                        webHybrid.Element.OnNavigating(args);

                        if (args.Cancel)
                            return true;

                        return base.ShouldOverrideUrlLoading(view, url);
                    }

                    return true;
                }

                return base.ShouldOverrideUrlLoading(view, url);
            }

            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
            {
                // Any certificate error aborts the load instead of proceeding to the page.
                handler.Cancel();
            }
        }

        /// <summary>
        /// JavaScript bridge registered as window.Xamarin; each [JavascriptInterface] method marked
        /// with [Export] is callable from page script under the exported name. WebView invokes
        /// these on a background thread of its own, not the UI thread. OpenSearch and PlaySound
        /// post their work to the main thread.
        /// </summary>
        public class Xamarin : Object
        {
            private readonly HybridWebViewRenderer webHybrid;

            public Xamarin(HybridWebViewRenderer webHybrid)
            {
                this.webHybrid = webHybrid;
            }

            public Xamarin(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            [JavascriptInterface]
            [Export("call")]
            public void Call(string function, string data)
            {
                // Target of the injected Native(action, data) helper. It runs the element action
                // with that name if one is registered, and otherwise does nothing.
                webHybrid.TryInvoke(function, data);
            }

            [JavascriptInterface]
            [Export("checkPage")]
            public void CheckPage(string checkResult, string pageTitle, string showAdMobBottomAd)
            {
                if (webHybrid.Element == null)
                    return;

                // Only the exact string 'true' counts as success; the script sends 'false' when
                // the marker element is absent, which gives IsError true. Url is left empty here
                // because the loaded URL is reported separately through the load events.
                webHybrid.Element.OnPageChecked(webHybrid, 
                    new EventArgs<PageLoadInfo>(
                        new PageLoadInfo { 
                        Url = "", 
                        IsError = checkResult != "true", 
                        ShowAdMobBottomAd = showAdMobBottomAd,
                        Title = pageTitle}));
            }

            [JavascriptInterface]
            [Export("searchText")]
            public void SearchText(string selection)
            {
                // Blank or whitespace selections are ignored here, as in the sibling handlers. The
                // menu scripts send an empty string when reading the selection fails.
                if (!string.IsNullOrWhiteSpace(selection) && webHybrid.Element != null)
                {
                    App.SearchText(selection, false);
                }
            }

            [JavascriptInterface]
            [Export("findOnPage")]
            public void FindOnPage(string selection)
            {
                if (!string.IsNullOrWhiteSpace(selection) && webHybrid.Element != null)
                {
                    App.FindInPage(selection);
                }
            }

            [JavascriptInterface]
            [Export("copyText")]
            public void CopyText(string selection)
            {
                if (!string.IsNullOrWhiteSpace(selection) && webHybrid.Element != null)
                {
                    // Places the selection on the system clipboard as plain text labelled "text".
                    var clipboard = (ClipboardManager)Forms.Context.GetSystemService(Context.ClipboardService);
                    var clipData = ClipData.NewPlainText("text", selection);
                    clipboard.PrimaryClip = clipData;
                }
            }

            [JavascriptInterface]
            [Export("shareText")]
            public void ShareText(string selection)
            {
                if (!string.IsNullOrWhiteSpace(selection) && webHybrid.Element != null)
                {
                    App.ShareText(selection);
                }
            }

            [JavascriptInterface]
            [Export("getHtml")]
            public void GetHtml(string html)
            {
                if (webHybrid.Element == null)
                    return;
                
                // The callback runs once and is then cleared, so a later stray getHtml call finds
                // no receiver and is ignored.
                if (webHybrid._getHtmlTextCallback != null)
                {
                    webHybrid._getHtmlTextCallback(html);
                    webHybrid._getHtmlTextCallback = null;
                }
            }

            [JavascriptInterface]
            [Export("openSearch")]
            public void OpenSearch()
            {
                Device.BeginInvokeOnMainThread(() => { App.OpenSearch(); });
            }

            [JavascriptInterface]
            [Export("checkBrokenLinks")]
            public void CheckBrokenLinks(string links)
            {
                if (webHybrid.Element == null)
                    return;

                // The raw links string from page script is passed to the element unchanged.
                webHybrid.Element.OnGetLinksForCheck(webHybrid, links);
            }

            [JavascriptInterface]
            [Export("findOnPageResult")]
            public void FindOnPageResult(string matchesCount)
            {
                if (webHybrid.Element == null)
                    return;

                // matchesCount arrives as a string and is passed on without parsing.
                webHybrid.Element.OnFindOnPageResult(webHybrid, matchesCount);
            }
        }

        /// <summary>
        /// Second bridge, registered as window.tfd, which exposes only playSound.
        /// </summary>
        public class Tfd : Object
        {
            private readonly HybridWebViewRenderer webHybrid;

            public Tfd(HybridWebViewRenderer webHybrid)
            {
                this.webHybrid = webHybrid;
            }

            public Tfd(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            [JavascriptInterface]
            [Export("playSound")]
            public void PlaySound(string url)
            {
                if (webHybrid.Element == null)
                    return;

                // Playback is posted to the main thread. The call is dropped while no element is
                // attached.
                Device.BeginInvokeOnMainThread(() => { 
                    Infrastructure.SoundManager.Play(url);
                });
            }
        }

        /// <summary>
        /// Leaves alerts to default handling and refuses every geolocation request.
        /// </summary>
        private class ChromeClient : WebChromeClient
        {
            private readonly HybridWebViewRenderer webHybrid;

            internal ChromeClient(HybridWebViewRenderer webHybrid)
            {
                this.webHybrid = webHybrid;
            }

            public ChromeClient(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            public override bool OnJsAlert(WebView view, string url, string message, JsResult result)
            {
                return base.OnJsAlert(view, url, message, result);
            }

            public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
            {
                // Denies the origin and, with retain set to false, does not remember the answer,
                // so each later request is refused the same way.
                callback.Invoke(origin, false, false);
            }
        }

        /// <summary>
        /// Android WebView that adds horizontal swipe detection and can replace the text-selection
        /// action menu with the renderer's own.
        /// </summary>
        public class NativeWebView : WebView
        {
            class MyGestureListener : GestureDetector.SimpleOnGestureListener
            {
                const int SWIPE_MIN_DISTANCE = 120;
                const int SWIPE_MAX_OFF_PATH = 200;
                const int SWIPE_THRESHOLD_VELOCITY = 200;
                /// <summary>
                /// Weak reference, so the gesture detector held by the native view does not keep
                /// the renderer alive.
                /// </summary>
                private readonly WeakReference<HybridWebViewRenderer> _webHybrid;

                public MyGestureListener(HybridWebViewRenderer renderer)
                {
                    _webHybrid = new WeakReference<HybridWebViewRenderer>(renderer);
                }

                public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
                {
                    HybridWebViewRenderer renderer;
                    // A fling counts only when horizontal speed exceeds 200 px/s and the finger
                    // moved more than 120 px sideways. Example: down at x=500 and up at x=300 with
                    // velocityX -900 gives 500-300=200 > 120, which is a left swipe; the mirror
                    // path is a right swipe. Vertical travel is not checked.
                    if (_webHybrid.TryGetTarget(out renderer) && System.Math.Abs(velocityX) > SWIPE_THRESHOLD_VELOCITY)
                    {
                        if (e1.GetX() - e2.GetX() > SWIPE_MIN_DISTANCE)
                        {
                            renderer.Element.OnLeftSwipe(this, EventArgs.Empty);
                        }
                        else if (e2.GetX() - e1.GetX() > SWIPE_MIN_DISTANCE)
                        {
                            renderer.Element.OnRightSwipe(this, EventArgs.Empty);
                        }
                    }
                    return base.OnFling(e1, e2, velocityX, velocityY);
                }
            }

            readonly MyGestureListener _listener;
            readonly GestureDetector _detector;
            public ActionMode.ICallback ActionModeCallback;

            public NativeWebView(HybridWebViewRenderer renderer) : base(renderer.Context)
            {
                _listener = new MyGestureListener(renderer);
                _detector = new GestureDetector(Context, _listener);
            }

            public NativeWebView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            public override ActionMode StartActionMode(ActionMode.ICallback callback)
            {
                // Before KitKat the standard selection menu is kept. From KitKat on, the passed
                // callback is ignored and ActionModeCallback is used instead, so the custom
                // copy/share/search/find menu appears. With no parent, no action mode starts.
                if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat) 
                    return base.StartActionMode(callback);

                if (Parent == null)
                        return null;
                return Parent.StartActionModeForChild(this, ActionModeCallback);
            }

            /// <summary>
            /// The typed overload forwards here and drops the requested type, so floating action
            /// modes also get the custom menu.
            /// </summary>
            public override ActionMode StartActionMode(ActionMode.ICallback callback, ActionModeType type)
            {
                return StartActionMode(callback);
            }

            public override bool OnTouchEvent(MotionEvent e)
            {
                // The detector sees every touch first, but its result is ignored. The base handler
                // still processes the event, so scrolling and selection keep working.
                _detector.OnTouchEvent(e);
                return base.OnTouchEvent(e);
            }
        }

        #region IActionModeCallback implementation
        /// <summary>
        /// Each known item runs a script that reads the current selection, falling back to an empty
        /// string if reading throws, and passes it to the matching bridge method. The action mode
        /// is left open. Unknown items return false.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            if (Control == null) {
                return false;
            }
            switch (item.ItemId) {
            //copy
            case Resource.Id.actionCopyText:
                Control.LoadUrl(
                    "javascript:{" +
                    "   var selection = '';" +
                    "   try {" +
                    "     selection = window.getSelection().toString();" +
                    "   } catch(e) {}" +
                    "   Xamarin.copyText(selection); " +
                    "} "
                    );
                return true;
            //share
            case Resource.Id.actionShareText:
                Control.LoadUrl(
                    "javascript:{" +
                    "   var selection = '';" +
                    "   try {" +
                    "     selection = window.getSelection().toString();" +
                    "   } catch(e) {}" +
                    "   Xamarin.shareText(selection); " +
                    "} "
                    );
                return true;
            //search dictionary
            case Resource.Id.actionSearchText:
                Control.LoadUrl(
                    "javascript:{" +
                    "   var selection = '';" +
                    "   try {" +
                    "     selection = window.getSelection().toString();" +
                    "   } catch(e) {}" +
                    "   Xamarin.searchText(selection); " +
                    "} "
                    );
                return true;
            //find
            case Resource.Id.actionFindOnPage:
                Control.LoadUrl(
                    "javascript:{" +
                    "   var selection = '';" +
                    "   try {" +
                    "     selection = window.getSelection().toString();" +
                    "   } catch(e) {}" +
                    "   Xamarin.findOnPage(selection); " +
                    "} "
                    );
                return true;
            }
            return false;
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            // Returning false when there is no main activity cancels the action mode.
            if (MainActivity.Current == null) {
                return false;
            }
            MainActivity.Current.MenuInflater.Inflate(Resource.Menu.context_appbar, menu);
            // After inflation, the find item's title is replaced with a localized string.
            menu.FindItem(Resource.Id.actionFindOnPage).SetTitle(GardariaLocalizer.GetString("SearchModeInPage"));

            return true;
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
            // Deselects and unfocuses the view so the selection highlight goes away when the menu
            // closes.
            if (Control != null) {
                Control.Selected = false;
                Control.ClearFocus();
            }
            mCurrentActionMode = null;
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            // False tells Android the menu was not changed.
            return false;
        }

        #endregion

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            // The native view is created only on the first call. Later element swaps reuse it and
            // only rebind.
            if (Control == null)
            {
                var webView = new NativeWebView(this);
                webView.Focusable = true;

                // Script and DOM storage serve the page bridge. Files may be loaded, but file URLs
                // may not read other files or reach across origins.
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.DatabaseEnabled = true;
                webView.Settings.DomStorageEnabled = true;
                webView.Settings.DefaultTextEncodingName = "utf-8";
                webView.Settings.AllowContentAccess = true;
                webView.Settings.LoadsImagesAutomatically = true;
                webView.Settings.AllowFileAccess = true;
                webView.Settings.AllowFileAccessFromFileURLs = false;
                webView.Settings.AllowUniversalAccessFromFileURLs = false;
                webView.Settings.BuiltInZoomControls = true;
                webView.Settings.DisplayZoomControls = false;

                // Caching is off both here and through clearing the cache after every page.
                webView.Settings.SetAppCacheEnabled(false);
                webView.Settings.CacheMode = CacheModes.NoCache;

                webView.SetWebViewClient(new Client(this));
                webView.SetWebChromeClient(new ChromeClient(this));
                // The two bridge objects become window.Xamarin and window.tfd in page script.
                // These names must match the ones called by the injected scripts and removed in
                // HandleCleanup.
                webView.AddJavascriptInterface(new Xamarin(this), "Xamarin");
                webView.AddJavascriptInterface(new Tfd(this), "tfd");

                // Appending to the saved original keeps the suffix from stacking if this block
                // runs again: the result is the original plus the suffix, never the original plus
                // the suffix twice.
                if (string.IsNullOrWhiteSpace(_initialUA))
                {
                    _initialUA = webView.Settings.UserAgentString;
                }
                webView.Settings.UserAgentString = _initialUA + Core.Environment.Current.UserAgent;

                // Makes the renderer the callback that StartActionMode substitutes for the system
                // one.
                webView.ActionModeCallback = this;

                SetNativeControl(webView);
            }

            // The old element's delegates are cleared before the current one is bound, so requests
            // from a detached element no longer reach this view.
            Unbind(e.OldElement);
            Bind();

        }

        public override global::Xamarin.Forms.SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            // Reports a zero desired size whatever the constraints.
            return new global::Xamarin.Forms.SizeRequest(global::Xamarin.Forms.Size.Zero, global::Xamarin.Forms.Size.Zero);
        }

        #region Events

        private void OnPageFinished(PageLoadInfo e)
        {
            // Navigation discards earlier page globals, so Native is injected again after every
            // finished page. After that, the element's load-finished event is raised.
            InjectNativeFunctionScript();

            if (Element != null)
            {
                Element.OnLoadFinished(this, new EventArgs<PageLoadInfo>(e));
            }
        }

        private void OnPageStarted(PageLoadInfo e)
        {
            if (Element != null)
            {
                Element.OnLoadStarted(this, new EventArgs<PageLoadInfo>(e));
            }
        }

        private void OnReceivedError(PageLoadInfo e)
        {
            if (Element != null)
            {
                Element.OnLoadError(this, new EventArgs<PageLoadInfo>(e));
            }
        }

        private void InjectNativeFunctionScript()
        {
            // Defines a global Native(action, data) in the page. Object data is JSON-encoded and
            // any other value is passed as is, and the call goes through Xamarin.call to
            // TryInvoke.
            var sb = new StringBuilder();
            //native function
            sb.Append(
                "function Native(action, data){ " +
                "Xamarin.call(action,  (typeof data == \"object\") ? JSON.stringify(data) : data);" +
                "}"
                );

            Inject(sb.ToString());

        }
        #endregion

        private void Unbind(HybridWebView oldElement)
        {
            if (oldElement == null)
                return;

            // These delegates are plain properties, so they are nulled; Navigating is an event and
            // is removed with -=.
            oldElement.JavaScriptLoadRequested = null;
            oldElement.LoadFromContentRequested = null;
            oldElement.LoadContentRequested = null;
            oldElement.GetHtmlContentRequested = null;
            oldElement.Navigating -= OnNavigating;
        }

        private void Bind()
        {
            if (Element != null)
            {
                // A set Uri wins over Source; Source is used only when Uri is null.
                if (Element.Uri != null)
                {
                    Load(Element.Uri);
                }
                else
                {
                    LoadSource();
                }

                // Assignment replaces any handler the element already had, so only this renderer
                // serves these requests.
                Element.JavaScriptLoadRequested = OnInjectRequest;
                Element.LoadFromContentRequested = LoadFromContent;
                Element.LoadContentRequested = LoadContent;
                Element.GetHtmlContentRequested = GetHtmlContentRequested;
                Element.Navigating += OnNavigating;
            }
        }

        private void LoadSource()
        {
            // HTML sources are loaded with the app base URL, so relative references resolve
            // against it. URL sources are parsed into a Uri and loaded, and any other source type
            // loads nothing.
            var htmlSource = Element.Source as HtmlWebViewSource;

            if (htmlSource != null)
            {
                LoadFromString(htmlSource.Html);
            }
            else
            {
                var urlSource = Element.Source as UrlWebViewSource;

                if (urlSource != null)
                {
                    Load(new Uri(urlSource.Url));
                }
            }
        }

        private void OnInjectRequest(object sender, string script)
        {
            Inject(script);
        }

        private void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        private void GetHtmlContentRequested(object sender, Action<string> callback)
        {
            if (Control == null)
                return;
            
            // Stores the callback, then runs a script that sends the html element's innerHTML to
            // Xamarin.getHtml. If the script throws or there is no root, the reply is an empty
            // string.
            _getHtmlTextCallback = callback;
            Control.LoadUrl(
                    "javascript:{" +
                    "   var htmlText = ''; var rootNode = null;" +
                    "   try {" +
                    "     var root = document.getElementsByTagName('html');" +
                    "     if (root) rootNode = root[0];" +
                    "     if (rootNode) htmlText = rootNode.innerHTML;" +
                    "   } catch(e) {}" +
                    "   Xamarin.getHtml(htmlText);" +
                    "} " );
        }

        private void Inject(string script)
        {
            if (Control == null)
                return;

            // The "javascript: " prefix makes the WebView run the script in the current page
            // instead of navigating.
            Control.LoadUrl("javascript: " + script);
        }

        private void Load(Uri uri)
        {
            if (Control == null)
                return;

            if (uri != null)
            {
                // AbsoluteUri gives the full escaped form of the address.
                Control.LoadUrl(uri.AbsoluteUri);
            }
        }

        private void LoadFromContent(object sender, string contentFullName)
        {
            // Does not touch the WebView. It sets the element's Uri to the base URL string joined
            // directly with the given name, so a base ending in '/' plus 'page.html' gives that
            // page under the base.
            Element.Uri = new Uri(Gardaria.Core.Environment.Current.BaseUrl + contentFullName);
        }

        private void LoadContent(object sender, string contentFullName)
        {
            if (Control == null)
                return;

            // The string is loaded as the HTML markup itself, with the app base URL for resolving
            // relative references and no history URL.
            Control.LoadDataWithBaseURL(Gardaria.Core.Environment.Current.BaseUrl, contentFullName, "text/html", "UTF-8", null);
        }

        private void LoadFromString(string html)
        {
            if (Control == null)
                return;

            Control.LoadDataWithBaseURL(Gardaria.Core.Environment.Current.BaseUrl, html, "text/html", "UTF-8", null);
        }

        /// <summary>
        /// Releases resources associated with the native view.
        /// </summary>
        private void HandleCleanup()
        {
            // Detaches both clients and both bridge objects, so the native view no longer calls
            // back into this renderer.
            if (Control != null)
            {
                Control.SetWebViewClient(null);
                Control.SetWebChromeClient(null);
                Control.RemoveJavascriptInterface("Xamarin");
                Control.RemoveJavascriptInterface("tfd");
            }
        }

        private bool CheckRequest(string request)
        {
            // Both patterns are anchored at the start, so the match begins at index 0 and removing
            // it leaves just the data. An Action match calls the element action at once, while a
            // Func match runs the function on a thread-pool thread. The result is true whenever
            // either pattern matched, even if no handler is registered, so such URLs are never
            // loaded.
            var match = Expression.Match(request);
            if (match.Success)
            {
                string action = match.Groups["Action"].Value;
                Action<string> func;
                if (Element.TryGetAction(action, out func))
                {
                    string data = System.Uri.UnescapeDataString(request.Remove(match.Index, match.Length));
                    func(data);
                }
            }
            var funcMatch = FuncExpression.Match(request);
            if (funcMatch.Success)
            {
                var funcName = funcMatch.Groups["FuncName"].Value;
                var callbackId = funcMatch.Groups["CallbackIdx"].Value;
                Func<string, object[]> func;
                if (Element.TryGetFunc(funcName, out func))
                {
                    string data = System.Uri.UnescapeDataString(request.Remove(funcMatch.Index, funcMatch.Length));
                    ThreadPool.QueueUserWorkItem(o => func(data));
                }
            }
            return match.Success || funcMatch.Success;
        }
            
        private void TryInvoke(string function, string data)
        {
            Action<string> func;
            // Unknown names and a detached element are ignored without error.
            if (Element != null && Element.TryGetAction(function, out func))
            {
                func(data);
            }
        }
    }
}
