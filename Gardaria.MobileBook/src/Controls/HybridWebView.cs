/*
 * Source changes decide what is shown. An html source clears Uri and pushes the markup through
 * LoadContentRequested; a url source only sets Uri. Named callbacks and native functions are kept
 * in two dictionaries, which the platform side reads through TryGetAction and TryGetFunc. Requests
 * to the platform side go through public delegate fields and are dropped while none is assigned.
 * The On* methods re-raise with this view as the sender, not the renderer's sender.
 */
using System;
using System.Collections.Generic;
using Gardaria.MobileBook.Common;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Controls
{
    /// <summary>
    /// The web view of the book's pages. A new Source goes to the platform renderer through the
    /// *Requested delegates it sets (html is loaded at once, a url through Uri); the renderer
    /// reports loads, page checks, links to check, find-in-page results and swipes back through
    /// the On* methods, which raise the events of the same names.
    /// </summary>
    public class HybridWebView : View
    {
        /// <summary>
        /// This property has no change callback; ShowSource is what writes it.
        /// </summary>
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(HybridWebView), null);

        /// <summary>
        /// Like any bindable property, the callback runs only when the value changes, so assigning
        /// the same source object again does not reload the page.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(WebViewSource), typeof(HybridWebView), null,
                propertyChanged: (b, o, n) => ((HybridWebView)b).ShowSource((WebViewSource)n));

        /// <summary>
        /// Keyed by name. Registering a name again replaces the earlier entry instead of throwing.
        /// </summary>
        private readonly Dictionary<string, Action<string>> _actions = new Dictionary<string, Action<string>>();
        private readonly Dictionary<string, Func<string, object[]>> _funcs = new Dictionary<string, Func<string, object[]>>();

        /// <summary>
        /// These are plain delegate fields, not events, so the platform side can assign them with =
        /// and replace an earlier handler. While a field is null, InjectJavaScript,
        /// LoadFromContent, GetHtmlContent and html sources do nothing.
        /// </summary>
        public EventHandler<string> JavaScriptLoadRequested;
        public EventHandler<string> LoadFromContentRequested;
        public EventHandler<string> LoadContentRequested;
        public EventHandler<Action<string>> GetHtmlContentRequested;

        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<EventArgs<PageLoadInfo>> LoadStarted;
        public event EventHandler<EventArgs<PageLoadInfo>> LoadFinished;
        public event EventHandler<EventArgs<PageLoadInfo>> LoadError;
        public event EventHandler<EventArgs<PageLoadInfo>> PageChecked;
        public event EventHandler<string> GetLinksForCheck;
        public event EventHandler<string> FindOnPageResult;
        public event EventHandler LeftSwipe;
        public event EventHandler RightSwipe;

        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public WebViewSource Source
        {
            get { return (WebViewSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// The html of the page shown, or null for an online page.
        /// </summary>
        public string HtmlText
        {
            // Also null when there is no source or when it is a url source.
            get { return (Source as HtmlWebViewSource)?.Html; }
        }

        private void ShowSource(WebViewSource source)
        {
            // Sources of other types change nothing here.
            var html = source as HtmlWebViewSource;
            if (html != null)
            {
                // Uri is cleared first so a previous online page's address does not stay set next
                // to the html.
                Uri = null;
                LoadContentRequested?.Invoke(this, html.Html);
            }
            else if (source is UrlWebViewSource)
            {
                // The Uri constructor needs an absolute address. A relative or malformed Url
                // throws here, and a null Url throws ArgumentNullException.
                Uri = new Uri(((UrlWebViewSource)source).Url);
            }
        }

        public void RegisterCallback(string name, Action<string> action)
        {
            _actions[name] = action;
        }

        public void RegisterNativeFunction(string name, Func<string, object[]> func)
        {
            _funcs[name] = func;
        }

        public bool TryGetAction(string name, out Action<string> action)
        {
            return _actions.TryGetValue(name, out action);
        }

        public bool TryGetFunc(string name, out Func<string, object[]> func)
        {
            return _funcs.TryGetValue(name, out func);
        }

        public void InjectJavaScript(string script)
        {
            JavaScriptLoadRequested?.Invoke(this, script);
        }

        public void GetHtmlContent(Action<string> callback)
        {
            GetHtmlContentRequested?.Invoke(this, callback);
        }

        public void LoadFromContent(string contentName)
        {
            LoadFromContentRequested?.Invoke(this, contentName);
        }

        /// <summary>
        /// The args pass through unchanged, so a handler's changes to them, such as Cancel, are
        /// seen by the caller.
        /// </summary>
        public void OnNavigating(WebNavigatingEventArgs args)
        {
            Navigating?.Invoke(this, args);
        }

        public void OnLoadStarted(object sender, EventArgs<PageLoadInfo> e)
        {
            LoadStarted?.Invoke(this, e);
        }

        public void OnLoadFinished(object sender, EventArgs<PageLoadInfo> e)
        {
            LoadFinished?.Invoke(this, e);
        }

        public void OnLoadError(object sender, EventArgs<PageLoadInfo> e)
        {
            LoadError?.Invoke(this, e);
        }

        public void OnPageChecked(object sender, EventArgs<PageLoadInfo> e)
        {
            PageChecked?.Invoke(this, e);
        }

        public void OnGetLinksForCheck(object sender, string links)
        {
            GetLinksForCheck?.Invoke(this, links);
        }

        public void OnFindOnPageResult(object sender, string matchesCount)
        {
            FindOnPageResult?.Invoke(this, matchesCount);
        }

        public void OnLeftSwipe(object sender, EventArgs e)
        {
            LeftSwipe?.Invoke(this, e);
        }

        public void OnRightSwipe(object sender, EventArgs e)
        {
            RightSwipe?.Invoke(this, e);
        }
    }
}
