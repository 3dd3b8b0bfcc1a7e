/*
 * Renders the shared HybridWebView control on Android as a native WebView and carries calls both
 * ways between page script and app code. The renderer creates and configures the WebView once,
 * loads a Uri, an HtmlWebViewSource or raw HTML, and attaches delegates to the shared element so
 * the element can request scripts, content and the page HTML. Page script reaches the app in two
 * ways: URL schemes caught by the web client's ShouldOverrideUrlLoading, and the "Xamarin" and
 * "tfd" JavaScript interfaces. Both routes end in actions or events on the element. Selecting text
 * opens a custom action-mode menu whose items run scripts that send the selection back through the
 * same interface.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using Android.Runtime;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Webkit;
using Gardaria.Core;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Droid;
using Gardaria.MobiDic.Localization;
using Gardaria.MobiDic.Utils;
using Android.Views;
using Android.Content;
using Java.Interop;
using ClipboardManager = Android.Content.ClipboardManager;
using Environment = Gardaria.Core.Environment;
using WebView = Android.Webkit.WebView;

using Android.Print;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Controls = Gardaria.MobiDic.Controls;

[assembly: ExportRenderer(typeof(Gardaria.MobiDic.Controls.HybridWebView), typeof(Gardaria.MobiDic.Controls.HybridWebViewRenderer))]


namespace Gardaria.MobiDic.Controls
{
    public partial class HybridWebViewRenderer : ViewRenderer<HybridWebView, HybridWebViewRenderer.NativeWebView>, ActionMode.ICallback
    {
        private const string Format = "^(file|http|https)://(local|LOCAL)/Action(=|%3D)(?<Action>[\\w]+)/";
        private const string FuncFormat = "^(file|http|https)://(local|LOCAL)/Func(=|%3D)(?<CallbackIdx>[\\d]+)(&|%26)(?<FuncName>[\\w]+)/";
        private static readonly Regex Expression = new Regex(Format);
        private static readonly Regex FuncExpression = new Regex(FuncFormat);

        #region Actionmode callback

        /// <summary>
        /// User agent read from the first WebView. It is kept so the environment suffix is always
        /// appended to the bare value and never stacked on an earlier suffix.
        /// </summary>
        private string _initialUA;
        /// <summary>
        /// One-shot callback for GetHtmlContentRequested. It is set before the HTML script runs and
        /// cleared by the getHtml interface method once it has been answered.
        /// </summary>
        private Action<string> _getHtmlTextCallback;
        ActionMode mCurrentActionMode;

        /// <summary>
        /// Each item runs a script in the page that reads the current selection and hands it to the
        /// matching Xamarin interface method. If reading the selection throws, an empty string is
        /// sent, and those methods ignore blank text. Returning true marks the click as handled;
        /// unknown items return false.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            if (Control == null)
                return false;

            switch (item.ItemId)
            {
                case Resource.Id.cab_lookup:
                    // The lookup item copies the selection to the clipboard through copyText.
                    Control.LoadUrl("javascript:{   var selection = '';   try {     selection = window.getSelection().toString();   } catch(e) {}   Xamarin.copyText(selection); } ");
                    return true;
                case Resource.Id.cab_share:
                    Control.LoadUrl("javascript:{   var selection = '';   try {     selection = window.getSelection().toString();   } catch(e) {}   Xamarin.shareText(selection); } ");
                    return true;
                case Resource.Id.cab_global_search:
                    Control.LoadUrl("javascript:{   var selection = '';   try {     selection = window.getSelection().toString();   } catch(e) {}   Xamarin.searchText(selection); } ");
                    return true;
                case Resource.Id.cab_find_on_page:
                    Control.LoadUrl("javascript:{   var selection = '';   try {     selection = window.getSelection().toString();   } catch(e) {}   Xamarin.findOnPage(selection); } ");
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Fills the menu shown for a text selection. When no MainActivity exists it returns false,
        /// so no action mode starts, because that activity's MenuInflater is needed.
        /// </summary>
        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            if (MainActivity.Current == null)
                return false;
            
            MainActivity.Current.MenuInflater.Inflate(Resource.Menu.webview_selection_action_mode_menu, menu);

            // Only the find-on-page title is localized here; the other items keep the titles from
            // the menu resource.
            menu.FindItem(Resource.Id.cab_find_on_page).SetTitle(GardariaLocalizer.GetString("SearchModeInPage"));
            return true;
        }

        /// <summary>
        /// Clearing selection and focus when the menu closes removes the highlight from the
        /// WebView.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            if (Control != null)
            {
                Control.Selected = false;
                Control.ClearFocus();
            }

            mCurrentActionMode = null;
        }

        /// <summary>
        /// Returning false tells Android the menu was not changed, so it stays as
        /// OnCreateActionMode built it.
        /// </summary>
        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// The native WebView is created only on the first call, while Control is still null; later
        /// calls for a new element reuse it and only rebind. Unbind must run before Bind so the old
        /// element's delegates and Navigating handler are detached before the new element's are
        /// attached.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                var webView = new NativeWebView(this);

                webView.Focusable = true;
                // JavaScript is needed for the injected scripts and both interfaces. File and
                // content access are on, but access from file URLs is off. Caching is disabled so
                // each load fetches the page again.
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
                webView.Settings.SetAppCacheEnabled(false);
                webView.Settings.CacheMode = CacheModes.NoCache;
               
                webView.SetWebViewClient(new Client(this));
                webView.SetWebChromeClient(new ChromeClient(this));
                // These names become the globals that page script calls, such as Xamarin.copyText
                // or tfd.playSound. They must match the names removed in HandleCleanup.
                webView.AddJavascriptInterface(new Xamarin(this), "Xamarin");
                webView.AddJavascriptInterface(new Tfd(this), "tfd");

                if (string.IsNullOrWhiteSpace(_initialUA))
                    _initialUA = webView.Settings.UserAgentString;

                webView.Settings.UserAgentString = _initialUA + Environment.Current.UserAgent;

                // The handler holds the WebView only weakly, so the subscription does not keep it
                // alive; if the target has been collected or its Java handle is zero, the update
                // is skipped. It runs on the main thread and rewrites the user agent only when the
                // environment suffix has changed.
                var weakView = new WeakReference<NativeWebView>(webView);
                var initialUA = _initialUA;
                Gardaria.Core.Infrastructure.AdStateUpdated += (sender, args) =>
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        NativeWebView view;
                        if (!weakView.TryGetTarget(out view) || view.Handle == IntPtr.Zero)
                            return;
                        if (view.Settings.UserAgentString != initialUA + Environment.Current.UserAgent)
                            view.Settings.UserAgentString = initialUA + Environment.Current.UserAgent;
                    });

                // NativeWebView.StartActionMode uses this callback in place of the one Android
                // passes, so the renderer's menu replaces the default selection menu.
                webView.ActionModeCallback = this;

                SetNativeControl(webView);
            }
            Unbind(e.OldElement);
            Bind();
        }

        /// <summary>
        /// Reports a zero size, so the control takes its size from the layout that hosts it rather
        /// than from page content.
        /// </summary>
        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            return new SizeRequest(Size.Zero, Size.Zero);
        }

        /// <summary>
        /// The Native helper is injected again after every page load, because each navigation
        /// discards the previous page's script globals.
        /// </summary>
        void OnPageFinished(PageLoadInfo e)
        {
            InjectNativeFunctionScript();

            if (Element != null)
                Element.OnLoadFinished(this, new Common.EventArgs<PageLoadInfo>(e));
        }

        void OnPageStarted(PageLoadInfo e)
        {
            if (Element != null)
                Element.OnLoadStarted(this, new Common.EventArgs<PageLoadInfo>(e));
        }

        void OnReceivedError(PageLoadInfo e)
        {
            if (Element != null)
                Element.OnLoadError(this, new Common.EventArgs<PageLoadInfo>(e));
        }

        /// <summary>
        /// Defines a page-wide Native(action, data) function that forwards to Xamarin.call. Object
        /// data is first turned into a JSON string; other values pass as they are. Xamarin.call
        /// then runs the element action of that name through TryInvoke.
        /// </summary>
        void InjectNativeFunctionScript()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("function Native(action, data){ ");
            sb.Append("Xamarin.call(action,  (typeof data == \"object\") ? JSON.stringify(data) : data);");
            sb.Append("}");

            Inject(sb.ToString());
        }

        /// <summary>
        /// oldElement is null on the first attachment, when there is no previous element.
        /// </summary>
        private void Unbind(HybridWebView oldElement)
        {
            if (oldElement == null)
                return;

            // These are single delegates, so assigning null detaches them outright; the Navigating
            // event instead needs the same handler removed.
            oldElement.JavaScriptLoadRequested = null;
            oldElement.LoadFromContentRequested = null;
            oldElement.LoadContentRequested = null;
            oldElement.GetHtmlContentRequested = null;
            oldElement.Navigating -= OnNavigating;
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // An online page comes as a new Uri; the html of an offline page through LoadContentRequested.
            if (e.PropertyName == HybridWebView.UriProperty.PropertyName && Element.Uri != null)
                Load(Element.Uri);
        }

        /// <summary>
        /// Loads the element's Uri if it has one, otherwise its Source, then attaches the element's
        /// request delegates to this renderer. Uri takes precedence over Source.
        /// </summary>
        private void Bind()
        {
            if (Element != null)
            {
                if (Element.Uri != null)
                    Load(Element.Uri);
                else 
                    LoadSource();
                    
                Element.JavaScriptLoadRequested = OnInjectRequest;
                Element.LoadFromContentRequested = LoadFromContent;
                Element.LoadContentRequested = LoadContent;
                Element.GetHtmlContentRequested = GetHtmlContentRequested;
                Element.Navigating += OnNavigating;
            }
        }

        /// <summary>
        /// An HtmlWebViewSource is loaded as markup against the environment base URL. A
        /// UrlWebViewSource is parsed into a Uri, which throws if the string is not an absolute
        /// URI. Any other source loads nothing.
        /// </summary>
        private void LoadSource()
        {
            var htmlSource = Element.Source as HtmlWebViewSource;
            if (htmlSource != null)
            {
                LoadFromString(htmlSource.Html);
            }
            else
            {
                var urlSource = Element.Source as UrlWebViewSource;
                if (urlSource != null)
                    Load(new Uri(urlSource.Url));
            }
        }

        void OnInjectRequest(object sender, string script)
        {
            Inject(script);
        }

        void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        /// <summary>
        /// The script collects the innerHTML of the first html element, or an empty string if that
        /// fails, and returns it through Xamarin.getHtml, which calls and then clears the stored
        /// callback. A second request made before the reply replaces the first callback, so only
        /// the latest caller is answered.
        /// </summary>
        void GetHtmlContentRequested(object sender, Action<string> callback)
        {
            if (Control == null)
                return;

            _getHtmlTextCallback = callback;

            Control.LoadUrl("javascript:{   var htmlText = ''; var rootNode = null;   try {     var root = document.getElementsByTagName('html');     if (root) rootNode = root[0];     if (rootNode) htmlText = rootNode.innerHTML;   } catch(e) {}   Xamarin.getHtml(htmlText);} ");
        }

        void Inject(string script)
        {
            if (Control == null)
                return;        
                
            // A javascript: URL runs the script inside the current page instead of navigating away
            // from it.
            Control.LoadUrl("javascript: " + script);
        }

        void Load(Uri uri)
        {
            if (Control == null)
                return;

            if (uri != null)
                Control.LoadUrl(uri.AbsoluteUri);
        }

        /// <summary>
        /// Setting Element.Uri raises a property change that OnElementPropertyChanged turns into
        /// Load, so the page loads by that path. The name is appended to BaseUrl as plain text, so
        /// it must be a relative path that is valid under it.
        /// </summary>
        void LoadFromContent(object sender, string contentFullName)
        {
            Element.Uri = new Uri(Environment.Current.BaseUrl + contentFullName);
        }

        /// <summary>
        /// The string is loaded as the document markup itself, with BaseUrl as its base so relative
        /// links and resources resolve against it.
        /// </summary>
        void LoadContent(object sender, string contentFullName)
        {
            if (Control == null)
                return;    
                
            Control.LoadDataWithBaseURL(Environment.Current.BaseUrl, contentFullName, "text/html", "UTF-8", null);
        }
        
        void LoadFromString(string html)
        {
            if (Control == null)
                return;   
            
            Control.LoadDataWithBaseURL(Environment.Current.BaseUrl, html, "text/html", "UTF-8", null);
        }

        /// <summary>
        /// Detaches both clients and removes the two interface objects, so the WebView no longer
        /// calls back into this renderer. Nothing happens if no native control exists.
        /// </summary>
        void HandleCleanup()
        {
            if (Control == null)
                return;   
            
            Control.SetWebViewClient(null);
            Control.SetWebChromeClient(null);
            Control.RemoveJavascriptInterface("Xamarin");
            Control.RemoveJavascriptInterface("tfd");
        }

        /// <summary>
        /// At most one pattern can match, since the two need different words after the host. The
        /// data is whatever follows the matched prefix, URL-unescaped. Actions run on the calling
        /// thread; funcs are queued on the thread pool and their result is not used. The method
        /// returns true whenever a pattern matched, even if no action or func of that name is
        /// registered, so the URL is consumed and not loaded.
        /// </summary>
        bool CheckRequest(string request)
        {
            var match = Expression.Match(request);
            if (match.Success)
            {
                var name = match.Groups["Action"].Value;
                Action<string> func;

                if (Element.TryGetAction(name, out func))
                {
                    // Remove with the match's index and length cuts off the prefix; because the
                    // pattern is anchored, Index is 0.
                    var data = Uri.UnescapeDataString(request.Remove(match.Index, match.Length));
                    func.Invoke(data);
                }
            }

            var matchFunc = FuncExpression.Match(request);
            if (matchFunc.Success)
            {
				var funcName = matchFunc.Groups["FuncName"].Value;
                var callbackIdx = matchFunc.Groups["CallbackIdx"].Value;
                Func<string, object[]> func;

                if (Element.TryGetFunc(funcName, out func))
                {
                    var data = Uri.UnescapeDataString(request.Remove(matchFunc.Index, matchFunc.Length));

                    ThreadPool.QueueUserWorkItem(o =>
                    func.Invoke(data));
                }
            }

            return match.Success || matchFunc.Success;
        }

        /// <summary>
        /// Lets page script call element actions by name. Unknown names, and calls made after the
        /// element is gone, are ignored.
        /// </summary>
        void TryInvoke(string function, string data)
        {
            Action<string> func;
            if (Element != null && Element.TryGetAction(function, out func))
                func.Invoke(data);
        }

        #region WEBVIEW

        #region WEBCLIENT

        /// <summary>
        /// Tracks page-load state and routes navigation. webHybrid is null when Android creates the
        /// object through the JNI handle constructor, which is why each override checks it.
        /// </summary>
        private class Client : WebViewClient
        {
            /// <summary>
            /// Set once an error has been handled, so OnPageFinished skips the page check for that
            /// failed load. OnPageStarted clears it for the next page.
            /// </summary>
            private bool _isInternalError;
            private bool _isTimeout;

            private readonly HybridWebViewRenderer webHybrid;

            public Client(HybridWebViewRenderer webHybrid)
            {
                this.webHybrid = webHybrid;
                _isInternalError = false;
            }

            public Client(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

				_isTimeout = false;

                // For online pages the script looks for a marker element that identifies a
                // correctly loaded dictionary page. It then reads the first h1 text and the ad
                // flag from a data-value attribute and reports them through Xamarin.checkPage. If
                // the marker is missing, isCorrect stays 'false'.
                if (Utility.IsOnlineLink(url) && !_isInternalError)
                    view.LoadUrl("javascript:{   var isCorrect = 'false';   var pageTitle = '';  var showAdMobBottomAd = '';   var el = document.getElementById('IndicatorOfSuccessDictionaryPageLoading');   if (el) {     isCorrect = 'true';     var header = document.querySelector('h1');     if (header) pageTitle = header.innerText;       var am = document.getElementById('ShowAdMobBottomAd');       if (am) showAdMobBottomAd = am.getAttribute('data-value');   }   Xamarin.checkPage(isCorrect, pageTitle, showAdMobBottomAd); } ");

				// Passing true also removes cached files on disk, not only those in memory.
				view.ClearCache(true);

                if (webHybrid != null)
                    webHybrid.OnPageFinished(new PageLoadInfo
                    {
                        Url = url,
                        IsError = false,
                    });
            }

            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                _isInternalError = false;
                _isTimeout = true;

                if (webHybrid != null)
                    webHybrid.OnPageStarted(new PageLoadInfo
                    {
                        Url = url,
                        IsError = false,
                    });
            }

            /// <summary>
            /// This overload uses the older error signature. It stops the load, replaces the page
            /// with about:blank and reports the failing URL as an error.
            /// </summary>
            public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);

                _isTimeout = false;
                FireOnReceiveError(view, new PageLoadInfo
                {
                    Url = failingUrl,
                    IsError = true,
                });
            }

            private void FireOnReceiveError(WebView view, PageLoadInfo pageLoadInfo)
            {
                view.StopLoading();
                // Loading about:blank hides the WebView's own error page.
                view.LoadUrl("about:blank");
                _isInternalError = true;

                if (webHybrid != null)
                    webHybrid.OnReceivedError(pageLoadInfo);
            }

            /// <summary>
            /// Returning true stops the WebView from loading the URL itself. Scheme URLs handled by
            /// CheckRequest are always consumed. Other URLs raise the element's Navigating event
            /// with the current Source, and a handler that sets Cancel blocks the navigation.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (webHybrid != null)
                {
                    if (!webHybrid.CheckRequest(url))
                    {
                        var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webHybrid.Element.Source, url);
                        webHybrid.Element.OnNavigating(args);

                        if (args.Cancel) return true;
                        return base.ShouldOverrideUrlLoading(view, url);
                    }
                    return true;
                }
                return base.ShouldOverrideUrlLoading(view, url);
            }

            /// <summary>
            /// Cancelling aborts the load on any certificate error instead of going on.
            /// </summary>
            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
            {
                handler.Cancel();
            }
        }
        #endregion

        #region JS Interface

        /// <summary>
        /// Methods marked Export and JavascriptInterface can be called from page script as
        /// Xamarin.name. Android calls them on a WebView background thread, not the UI thread,
        /// which is why some of them hand work to the main thread.
        /// </summary>
        public class Xamarin : Java.Lang.Object
        {
            private readonly HybridWebViewRenderer webHybrid;

            public Xamarin(HybridWebViewRenderer webHybrid)
            {
                this.webHybrid = webHybrid;
            }

            public Xamarin(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }
            [Export("call")]
            [JavascriptInterface]
            public void Call(String function, String data)
            {
                webHybrid.TryInvoke(function, data);
            }
            [Export("checkPage")]
            [JavascriptInterface]
            public void CheckPage(string checkResult, string pageTitle, string showAdMobBottomAd)
            {
                if (webHybrid.Element == null)
                    return;

                // IsError is true unless the script reported exactly "true". Url stays empty
                // because the check script does not send it.
                webHybrid.Element.OnPageChecked(webHybrid, new Common.EventArgs<PageLoadInfo>(new PageLoadInfo() { Url = "", IsError = checkResult != "true", ShowAdMobBottomAd = showAdMobBottomAd, Title = pageTitle }));
            }

            [Export("searchText")]
            [JavascriptInterface]
            public void SearchText(string selection)
            {
                if (!string.IsNullOrWhiteSpace(selection) && webHybrid.Element != null)
                    App.SearchText(selection, false);
            }

            [Export("findOnPage")]
            [JavascriptInterface]
            public void FindOnPage(string selection)
            {
                if (!string.IsNullOrWhiteSpace(selection) && webHybrid.Element != null)
                    App.FindInPage(selection);
            }

            [Export("copyText")]
            [JavascriptInterface]
            public void CopyText(string selection)
            {
                if (!string.IsNullOrWhiteSpace(selection)) 
                {
                    if (webHybrid.Element != null)
                    {
                        // Forms.Context is used to reach the clipboard service; the clip label is
                        // "text".
                        var clipboard = (ClipboardManager)Forms.Context.GetSystemService(Context.ClipboardService);
                        var clipData = ClipData.NewPlainText("text", selection);
                        clipboard.PrimaryClip = clipData;
                    }
                }
            }

            [Export("shareText")]
            [JavascriptInterface]
            public void ShareText(string selection)
            {
                if (!string.IsNullOrWhiteSpace(selection) && webHybrid.Element != null)
                    App.ShareText(selection);
            }

            [Export("getHtml")]
            [JavascriptInterface]
            public void GetHtml(string html)
            {
                if (webHybrid.Element == null)
                    return;

                // The callback fires once and is then cleared, so a later getHtml call with no
                // pending request does nothing.
                if (webHybrid._getHtmlTextCallback != null)
                {
                    webHybrid._getHtmlTextCallback(html);
                    webHybrid._getHtmlTextCallback = null;
                }
            }

            [Export("openSearch")]
            [JavascriptInterface]
            public void OpenSearch()
            {
                Device.BeginInvokeOnMainThread(() => App.OpenSearch());
            }

            [Export("checkBrokenLinks")]
            [JavascriptInterface]
            public void CheckBrokenLinks(string links)
            {
                if (webHybrid.Element == null)
                    return;

                // links is passed on as the raw string the page sent.
                webHybrid.Element.OnGetLinksForCheck(webHybrid, links);
            }

            [Export("findOnPageResult")]
            [JavascriptInterface]
            public void FindOnPageResult(string matchesCount)
            {
                if (webHybrid.Element == null)
                    return;

                webHybrid.Element.OnFindOnPageResult(webHybrid, matchesCount);
            }
        }

        /// <summary>
        /// Exposed to page script as "tfd" for sound playback.
        /// </summary>
        public class Tfd : Java.Lang.Object
        {
            private readonly HybridWebViewRenderer webHybrid;

            public Tfd(HybridWebViewRenderer webHybrid)
            {
                this.webHybrid = webHybrid;
            }

            public Tfd(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            [Export("playSound")]
            [JavascriptInterface]
            public void PlaySound(string url)
            {
                if (webHybrid.Element == null)
                    return;

                // Playback starts on the main thread, with the URL passed on as the page sent it.
                Device.BeginInvokeOnMainThread(() => Gardaria.Core.Infrastructure.SoundManager.Play(url));
            }
        }

        #endregion

        private class ChromeClient : WebChromeClient
        {
            readonly HybridWebViewRenderer webHybrid;

            internal ChromeClient(HybridWebViewRenderer webHybrid)
            {
                this.webHybrid = webHybrid;
            }

            public ChromeClient(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            /// <summary>
            /// Keeps the default alert handling.
            /// </summary>
            public override bool OnJsAlert(WebView view, string url, string message, JsResult result)
            {
                return base.OnJsAlert(view, url, message, result);
            }

            public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
            {
                // Denies location to every origin and, because retain is false, does not remember
                // the answer, so the page may ask again.
                callback.Invoke(origin, false, false);
            }
        }

        /// <summary>
        /// Adds swipe detection and a custom selection menu to the WebView. The renderer sets
        /// ActionModeCallback after creating the view.
        /// </summary>
        public class NativeWebView : WebView
        {
            readonly MyGestureListener _listener;
            readonly GestureDetector _detector;
            public ActionMode.ICallback ActionModeCallback;

            public NativeWebView(HybridWebViewRenderer renderer)
                : base(renderer.Context)
            {
                _listener = new MyGestureListener(renderer);
                _detector = new GestureDetector(Context, _listener);
            }

            public NativeWebView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            #region Copy/Share

            /// <summary>
            /// From KitKat on, the callback Android passes is ignored and the parent starts the
            /// action mode with ActionModeCallback, so the renderer's menu is shown. Older versions
            /// keep the default. Without a parent, no action mode starts.
            /// </summary>
            public override ActionMode StartActionMode(ActionMode.ICallback callback)
            {
                if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
                    return base.StartActionMode(callback);

                if (Parent == null)
                    return null;

                return Parent.StartActionModeForChild(this, ActionModeCallback);
            }

            /// <summary>
            /// The typed overload is routed to the same logic, and the type is dropped.
            /// </summary>
            public override ActionMode StartActionMode(ActionMode.ICallback callback, ActionModeType type)
            {
                return StartActionMode(callback);
            }

            #endregion

            public override bool OnTouchEvent(MotionEvent e)
            {
                // Pass a motion event to our detector.
                _detector.OnTouchEvent(e);
                // The detector only watches; the event still reaches the WebView, so scrolling,
                // zoom and selection keep working.
                return base.OnTouchEvent(e);
            }

            private class MyGestureListener : GestureDetector.SimpleOnGestureListener
            {
                private const int SWIPE_MIN_DISTANCE = 120;
                private const int SWIPE_MAX_OFF_PATH = 200;
                private const int SWIPE_THRESHOLD_VELOCITY = 200;

                /// <summary>
                /// Held weakly so the listener, which the view owns, does not keep the renderer
                /// alive.
                /// </summary>
                WeakReference<Controls.HybridWebViewRenderer> _webHybrid;

                public MyGestureListener(Controls.HybridWebViewRenderer renderer)
                {
                    _webHybrid = new WeakReference<HybridWebViewRenderer>(renderer);
                }

                /// <summary>
                /// A fling counts as a swipe when horizontal speed exceeds 200 and horizontal
                /// travel exceeds 120 pixels. For example, velocityX 500 with start x 400 and end x
                /// 250 gives 150 &gt; 120 from right to left, so OnLeftSwipe is raised; an end x of
                /// 550 would raise OnRightSwipe. The base result is always returned.
                /// </summary>
                public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
                {
                    HybridWebViewRenderer renderer;
                    if (_webHybrid.TryGetTarget(out renderer))
                    {
                        if (Math.Abs(velocityX) > SWIPE_THRESHOLD_VELOCITY)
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
                    }
                    return base.OnFling(e1, e2, velocityX, velocityY);
                }
            }
        }

        #endregion
    }
}
