// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): the stand-in device's view of a
// Forms activity. `screen` prints the navigation and modal stacks and the shown page's elements (labels,
// buttons, entries, switches, sliders, list rows, and what a renderer's web view shows); `tap`, `type`, `enter`
// and `item` act on elements found by x:Name, StyleId, AutomationId, text or type (`type` sets a slider's value),
// and on the links and click handlers of a web view's page (a handler runs the page's functions and its calls to
// the JavaScript interfaces with literal arguments). `select <text>` selects text on a web view's page, which
// starts the web view's action mode; the calls to the JavaScript interfaces in scripts given to a web view are
// made when their arguments are known (literals, variables only ever given literals, the selection).
// `back` and `menu` go to the activity, as on a device. The items of a bindable layout are printed as rows, and
// rows and named elements show a background colour the app gave them (bg=#RRGGBB).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using AndroidHost;
using Xamarin.Forms.Internals;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Renders a Forms activity as text for the host and runs its commands. Screen and Run both
    /// call Render on the last page of the platform's Chain. Walk then goes over the visible
    /// logical tree: Screen prints each element through Describe, and Run gathers Targets that Find
    /// picks by name, text, case-blind text or type. Taps call the Forms controller methods
    /// directly, not through native views and touch events as on a device. Web views are read as
    /// HTML text with regular expressions, not rendered or run by a JavaScript engine.
    /// </summary>
    sealed class FormsScreen : IScreenProvider
    {
        sealed class Target
        {
            public string Name, Text, Kind;
            public Element Element;
            public Action Tap;
        }

        static FormsPlatform PlatformOf(Activity a) => (a as FormsApplicationActivity)?.Platform;

        public bool Handles(Activity activity) => PlatformOf(activity) != null;

        // ---- the screen ----
        public string Screen(Activity activity)
        {
            var p = PlatformOf(activity);
            var sb = new StringBuilder();
            var main = p.TopPage == null ? null : p.Chain().First();
            var modal = Application.Current?.NavigationProxy.ModalStack;
            sb.Append("navigation: ").Append(string.Join(" > ", Stack(Application.Current?.MainPage).Select(Title))).Append('\n');
            if (modal != null && modal.Count > 0)
                sb.Append("modal: ").Append(string.Join(" > ", modal.SelectMany(Stack).Select(Title))).Append('\n');
            var page = p.Chain().LastOrDefault();
            if (page == null)
                return sb.ToString();
            p.Render(page);
            Walk(p, page, 1, sb, null, new XNames());
            return sb.ToString();
        }

        static IEnumerable<Page> Stack(Page page)
        {
            if (page is NavigationPage nav)
                return nav.Navigation.NavigationStack.SelectMany(Stack);
            return page == null ? Enumerable.Empty<Page>() : new[] { page };
        }

        static string Title(Page p) => p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " \"" + p.Title + "\"");

        // Walks the page's visible elements, printing them (sb) and/or gathering what can be tapped (targets).
        static void Walk(FormsPlatform p, Element e, int depth, StringBuilder sb, List<Target> targets, XNames names, int index = -1)
        {
            if (e is VisualElement ve && !ve.IsVisible)
                return;
            var name = names.Of(e);
            bool plain = e is Page || e is Layout || e is ContentView || e is ScrollView || e is ContentPresenter;
            if (!plain || name != null || index >= 0)
            {
                sb?.Append(' ', depth * 2).Append(index >= 0 ? "[" + index + "] " : "").Append(Describe(p, e, name)).Append('\n');
                depth++;
            }
            targets?.Add(new Target { Name = name, Text = TextOf(e), Kind = e.GetType().Name, Element = e, Tap = () => Tap(e) });
            if (e is ListView list)
            {
                var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (int i = 0; i < rows.Count; i++)
                {
                    var cell = rows[i];
                    int row = i;
                    sb?.Append(' ', depth * 2).Append('[').Append(i).Append("] ").Append(Describe(p, cell, names.Of(cell))).Append('\n');
                    targets?.Add(new Target { Name = names.Of(cell), Text = TextOf(cell), Kind = cell.GetType().Name, Element = cell, Tap = () => ((IListViewController)list).NotifyRowTapped(row, cell) });
                    if (cell is ViewCell vc && vc.View != null)
                        Walk(p, vc.View, depth + 1, sb, targets, names);
                }
                return;
            }
            if (e is TableView table)
            {
                foreach (var section in table.Root)
                {
                    if (!string.IsNullOrEmpty(section.Title))
                        sb?.Append(' ', depth * 2).Append("section \"").Append(section.Title).Append("\"\n");
                    foreach (var cell in section)
                    {
                        sb?.Append(' ', depth * 2 + 2).Append(Describe(p, cell, names.Of(cell))).Append('\n');
                        targets?.Add(new Target { Name = names.Of(cell), Text = TextOf(cell), Kind = cell.GetType().Name, Element = cell, Tap = () => Tap(cell) });
                        if (cell is ViewCell vc && vc.View != null)
                            Walk(p, vc.View, depth + 2, sb, targets, names);
                    }
                }
                return;
            }
            if (targets != null && WebViewOf(p, e) is AWebView web)
                foreach (var (text, action) in Links(web))
                    targets.Add(new Target { Text = text, Kind = "link", Element = e, Tap = action });
            int item = e is Layout && BindableLayout.GetItemsSource(e) != null ? 0 : -1;
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                if (!(child is Cell))
                    Walk(p, child, depth, sb, targets, names, item < 0 ? -1 : item++);
        }

        static string TextOf(Element e)
        {
            switch (e)
            {
                case Label l: return l.FormattedText?.ToString() ?? l.Text;
                case Button b: return b.Text;
                case Entry en: return string.IsNullOrEmpty(en.Text) ? en.Placeholder : en.Text;
                case SearchBar s: return string.IsNullOrEmpty(s.Text) ? s.Placeholder : s.Text;
                case Editor ed: return ed.Text;
                case TextCell tc: return tc.Text;
                case SwitchCell sc: return sc.Text;
                case EntryCell ec: return ec.Label;
                case ToolbarItem ti: return ti.Text;
                default: return null;
            }
        }

        static string Q(string s) => " \"" + (s ?? "").Replace("\n", "\\n") + "\"";

        static string Describe(FormsPlatform p, Element e, string name)
        {
            var sb = new StringBuilder(e.GetType().Name);
            if (name != null)
                sb.Append(" #").Append(name);
            switch (e)
            {
                case Label l: sb.Append(Q(TextOf(l))); break;
                case Button b: sb.Append(Q(b.Text)); break;
                case InputView iv:
                    sb.Append(Q((iv as Entry)?.Text ?? (iv as Editor)?.Text ?? (iv as SearchBar)?.Text));
                    if (!string.IsNullOrEmpty(iv.Placeholder))
                        sb.Append(" hint=\"").Append(iv.Placeholder).Append('"');
                    break;
                case Switch s: sb.Append(s.IsToggled ? " [x]" : " [ ]"); break;
                case CheckBox c: sb.Append(c.IsChecked ? " [x]" : " [ ]"); break;
                case Slider s: sb.Append(' ').Append(s.Value).Append(" (").Append(s.Minimum).Append("..").Append(s.Maximum).Append(')'); break;
                case Stepper s: sb.Append(' ').Append(s.Value); break;
                case Image i when i.Source is FileImageSource f: sb.Append(" <").Append(f.File).Append('>'); break;
                case ActivityIndicator a when a.IsRunning: sb.Append(" (busy)"); break;
                case ProgressBar pb: sb.Append(' ').Append(pb.Progress); break;
                case TextCell tc: sb.Append(Q(tc.Text)); if (!string.IsNullOrEmpty(tc.Detail)) sb.Append(Q(tc.Detail)); break;
                case SwitchCell sc: sb.Append(Q(sc.Text)).Append(sc.On ? " [x]" : " [ ]"); break;
                case EntryCell ec: sb.Append(Q(ec.Label)).Append(Q(ec.Text)); break;
            }
            var colored = e is ViewCell vc ? vc.View : e is Page ? null : e as VisualElement;
            if (colored != null && colored.BackgroundColor != Color.Default)
                sb.Append(" bg=#").Append(string.Concat(new[] { colored.BackgroundColor.R, colored.BackgroundColor.G, colored.BackgroundColor.B }.Select(c => ((int)Math.Round(c * 255)).ToString("X2"))));
            if (WebViewOf(p, e) is AWebView web)
            {
                sb.Append(" url=").Append(web.Url ?? "(none)");
                var text = PageText(web.Html);
                if (text != null)
                    sb.Append(Q(text.Length > 600 ? text.Substring(0, 600) + "..." : text));
            }
            if (e is VisualElement v && !v.IsEnabled || e is Cell c2 && !c2.IsEnabled)
                sb.Append(" (disabled)");
            return sb.ToString();
        }

        static AWebView WebViewOf(FormsPlatform p, Element e) =>
            (p.RendererOf(e as VisualElement)?.View as global::Android.Views.View)?.Traverse().OfType<AWebView>().FirstOrDefault();

        /// <summary>
        /// This stands in for what a device would render. Script, style and head blocks and
        /// block-level tags become spaces, other tags vanish, whitespace collapses and entities are
        /// decoded, so "&lt;p&gt;a&amp;amp;b&lt;/p&gt;&lt;p&gt;c&lt;/p&gt;" gives "a&amp;b c".
        /// </summary>
        static string PageText(string html)
        {
            if (html == null)
                return null;
            var text = Regex.Replace(html, "<(script|style|head)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</?(p|div|br|li|ul|ol|h\d|tr|td|th|table|footer|header|section)\b[^>]*>", " ", RegexOptions.IgnoreCase);
            text = Regex.Replace(Regex.Replace(text, "<[^>]*>", ""), "\\s+", " ").Trim();
            return WebUtility.HtmlDecode(text);
        }

        // x:Name of elements: the fields a XAML class keeps for its named elements.
        sealed class XNames
        {
            readonly Dictionary<Element, string> _names = new Dictionary<Element, string>();
            readonly HashSet<Element> _seen = new HashSet<Element>();

            public string Of(Element e)
            {
                for (var x = e; x != null && _seen.Add(x); x = x.Parent)
                    if (x.GetType().Assembly != typeof(Element).Assembly)
                        foreach (var f in x.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(x) is Element named && !_names.ContainsKey(named))
                                _names[named] = f.Name;
                if (_names.TryGetValue(e, out var n))
                    return n;
                return !string.IsNullOrEmpty(e.StyleId) ? e.StyleId : !string.IsNullOrEmpty(e.AutomationId) ? e.AutomationId : null;
            }
        }

        // ---- commands ----
        public bool Run(Activity activity, string command, string[] args)
        {
            var p = PlatformOf(activity);
            var page = p.Chain().LastOrDefault();
            if (page == null)
                return false;
            p.Render(page);
            var targets = new List<Target>();
            Walk(p, page, 1, null, targets, new XNames());
            foreach (var item in p.ToolbarItems())
                targets.Add(new Target { Text = item.Text, Kind = "ToolbarItem", Element = item, Tap = () => ((IMenuItemController)item).Activate() });
            switch (command)
            {
                case "tap":
                    {
                        var t = Find(targets, args[0], x => true);
                        if (t == null)
                            return false;
                        t.Tap();
                        return true;
                    }
                case "type":
                    {
                        var t = Find(targets, args[0], x => x.Element is InputView || x.Element is Slider);
                        if (t == null)
                            return false;
                        if (t.Element is Slider slider)
                            slider.Value = double.TryParse(args.Length > 1 ? args[1] : "", System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : slider.Value;
                        else
                            t.Element.GetType().GetProperty("Text").SetValue(t.Element, args.Length > 1 ? args[1] : "");
                        ((VisualElement)t.Element).Focus();
                        return true;
                    }
                case "enter":
                    {
                        var inputs = targets.Where(x => x.Element is Entry || x.Element is SearchBar).ToList();
                        var t = args[0].Length > 0 ? Find(inputs, args[0], x => true) : inputs.FirstOrDefault(x => ((VisualElement)x.Element).IsFocused) ?? (inputs.Count == 1 ? inputs[0] : null);
                        if (t == null)
                            return false;
                        if (t.Element is SearchBar bar)
                            ((ISearchBarController)bar).OnSearchButtonPressed();
                        else
                            ((IEntryController)t.Element).SendCompleted();
                        return true;
                    }
                case "select":
                    {
                        var web = targets.Select(x => WebViewOf(p, x.Element)).FirstOrDefault(w => w != null && PageText(w.Html)?.Contains(args[0]) == true);
                        if (web == null)
                            AndroidHost.Platform.Emit("device", "no text \"" + args[0] + "\" on a web page");
                        else
                        {
                            global::Android.Views.ActionMode.Current?.Finish();
                            web.Selection = args[0];
                            web.StartActionMode(new SelectionActions(web));
                        }
                        return true;
                    }
                case "item":
                    {
                        var lists = targets.Where(x => x.Element is ListView).ToList();
                        var t = Find(lists, args[0], x => true) ?? (lists.Count == 1 ? lists[0] : null);
                        if (t == null)
                            return false;
                        var list = (ListView)t.Element;
                        var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                        if (!int.TryParse(args.Length > 1 ? args[1] : "", out int n) || n < 0 || n >= rows.Count)
                            AndroidHost.Platform.Emit("device", "no item " + (args.Length > 1 ? args[1] : "") + " in " + t.Kind);
                        else
                            ((IListViewController)list).NotifyRowTapped(n, rows[n]);
                        return true;
                    }
                default:
                    return false;
            }
        }

        // By name, then text, then text ignoring case, then type name; "target [n]" takes the n-th match.
        static Target Find(List<Target> targets, string target, Func<Target, bool> ok)
        {
            int nth = 1;
            var m = Regex.Match(target, @"^(.*\S)\s+\[(\d+)\]$");
            if (m.Success)
            {
                target = m.Groups[1].Value;
                nth = int.Parse(m.Groups[2].Value);
            }
            var t = target.TrimStart('#');
            var rules = new Func<Target, bool>[]
            {
                x => x.Name == t,
                x => x.Text?.Trim() == target,
                x => string.Equals(x.Text?.Trim(), target, StringComparison.OrdinalIgnoreCase),
                x => x.Kind == t,
            };
            foreach (var rule in rules)
            {
                var found = targets.Where(x => ok(x) && rule(x)).ToList();
                if (found.Count >= nth)
                    return found[nth - 1];
            }
            return null;
        }

        // A tap goes to the element or the nearest parent that takes it: buttons, switches, tap gestures, cells.
        static void Tap(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled)
                {
                    AndroidHost.Platform.Emit("device", e.GetType().Name + " is disabled");
                    return;
                }
                switch (e)
                {
                    case Button b: ((IButtonController)b).SendClicked(); return;
                    case ImageButton ib: ((IButtonController)ib).SendClicked(); return;
                    case Switch s: s.IsToggled = !s.IsToggled; return;
                    case CheckBox c: c.IsChecked = !c.IsChecked; return;
                    case InputView iv: iv.Focus(); return;
                    case Cell cell when cell.Parent is ListView list:
                        var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                        for (int i = 0; i < rows.Count; i++)
                            if (rows[i] == cell)
                                ((IListViewController)list).NotifyRowTapped(i, cell);
                        return;
                    case SwitchCell sc: sc.On = !sc.On; return;
                    case Cell cell when cell.Parent is TableView table: ((ITableViewController)table).Model.RowSelected(cell); return;
                }
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
            }
            AndroidHost.Platform.Emit("device", element.GetType().Name + " takes no taps");
        }

        // ---- the page in a web view: links and click handlers ----
        static readonly Regex Anchor = new Regex(@"<a\b([^>]*)>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex Clickable = new Regex(@"<(\w+)\b([^>]*\bonclick\s*=[^>]*)>(.*?)</\1>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// On a device, layout decides what can be tapped in a web view. Here the only targets are
        /// a elements with href or onclick, and other elements that have onclick and a matching
        /// closing tag. Each is named by its text, and a non-a element is also named by its id.
        /// </summary>
        static IEnumerable<(string Text, Action Tap)> Links(AWebView web)
        {
            if (web.Html == null)
                yield break;
            foreach (Match m in Anchor.Matches(web.Html))
            {
                var href = Attr(m.Groups[1].Value, "href");
                var click = Attr(m.Groups[1].Value, "onclick");
                if (href == null && click == null)
                    continue;
                yield return (PageText(m.Groups[2].Value), () =>
                {
                    if (click != null)
                        RunScript(web, click, 0);
                    if (href != null && href.StartsWith("javascript:"))
                        RunScript(web, href.Substring(11), 0);
                    else if (href != null && !href.StartsWith("#"))
                        web.FollowLink(Resolve(web, href));
                });
            }
            foreach (Match m in Clickable.Matches(web.Html))
            {
                if (m.Groups[1].Value.Equals("a", StringComparison.OrdinalIgnoreCase))
                    continue;
                var click = Attr(m.Groups[2].Value, "onclick");
                var id = Attr(m.Groups[2].Value, "id");
                yield return (PageText(m.Groups[3].Value), () => RunScript(web, click, 0));
                if (id != null)
                    yield return (id, () => RunScript(web, click, 0));
            }
        }

        static string Attr(string attrs, string name)
        {
            var m = Regex.Match(attrs, @"\b" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }

        static string Resolve(AWebView web, string href)
        {
            var baseUrl = web.BaseUrl ?? web.Url;
            return Uri.TryCreate(href, UriKind.Absolute, out var abs) ? abs.ToString()
                : baseUrl != null && Uri.TryCreate(new Uri(baseUrl), href, out var rel) ? rel.ToString() : href;
        }

        // The platform's own action on a selection, for web views that keep it: copy.
        sealed class SelectionActions : Java.Lang.Object, global::Android.Views.ActionMode.ICallback
        {
            readonly AWebView _web;
            public SelectionActions(AWebView web) { _web = web; }
            /// <summary>
            /// Only Copy (item id 1) is offered, whereas a device's web view selection mode also
            /// shows items such as Select all and Share.
            /// </summary>
            public bool OnCreateActionMode(global::Android.Views.ActionMode mode, global::Android.Views.IMenu menu) { menu.Add(0, 1, 0, "Copy"); return true; }
            public bool OnPrepareActionMode(global::Android.Views.ActionMode mode, global::Android.Views.IMenu menu) => false;
            public void OnDestroyActionMode(global::Android.Views.ActionMode mode) { }
            public bool OnActionItemClicked(global::Android.Views.ActionMode mode, global::Android.Views.IMenuItem item)
            {
                ((global::Android.Content.ClipboardManager)_web.Context.GetSystemService(global::Android.Content.Context.ClipboardService)).Text = _web.Selection;
                mode.Finish();
                return true;
            }
        }

        // Runs what a click handler does that reaches outside the page: the page's own functions it calls,
        // calls to the app's JavaScript interfaces (with literal arguments) and location changes. A script given
        // to the web view (injected) makes only the interface calls whose arguments are all known.
        internal static void RunScript(AWebView web, string script, int depth, bool injected = false)
        {
            // Nothing runs as JavaScript, unlike on a device; the script is only scanned, in three
            // passes. First, each bare-name call with empty parentheses, such as go(), is looked
            // up as a function declaration in the page's HTML, and its body is scanned in turn, to
            // at most four nested levels. Second, each name.method(args) whose name is a
            // registered interface invokes the first public method whose Export name, or else CLR
            // name, matches. Third, a quoted location or location.href assignment follows the
            // link.
            if (script == null || depth > 4)
                return;
            foreach (Match m in Regex.Matches(script, @"(?<![\w.])(\w+)\s*\(\s*\)"))
            {
                var body = FunctionBody(web.Html, m.Groups[1].Value);
                if (body != null)
                    RunScript(web, body, depth + 1, injected);
            }
            foreach (Match m in Regex.Matches(script, @"\b(\w+)\.(\w+)\s*\(([^()]*)\)"))
            {
                if (!web.JsInterfaces.TryGetValue(m.Groups[1].Value, out var target))
                    continue;
                var method = target.GetType().GetMethods().FirstOrDefault(x => (x.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? x.Name) == m.Groups[2].Value);
                if (method == null)
                    continue;
                var values = Literals(m.Groups[3].Value, script, web);
                if (injected && values.Contains(null))
                    continue;
                // Values the scan could not work out are passed as null, where a device would
                // evaluate them, and parameters beyond the given arguments are null too. For
                // injected scripts, such calls were already skipped above.
                var args = method.GetParameters().Select((par, i) => i < values.Count ? values[i] : null).ToArray();
                try
                {
                    method.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    AndroidHost.Platform.Crash(e.InnerException ?? e);
                }
            }
            var location = Regex.Match(script, @"location(?:\.href)?\s*=\s*(['""])(.*?)\1");
            if (location.Success)
                web.FollowLink(Resolve(web, location.Groups[2].Value));
        }

        static string FunctionBody(string html, string name)
        {
            var m = Regex.Match(html ?? "", @"function\s+" + Regex.Escape(name) + @"\s*\([^)]*\)\s*\{");
            if (!m.Success)
                return null;
            int depth = 1, i = m.Index + m.Length;
            for (int j = i; j < html.Length; j++)
            {
                if (html[j] == '{')
                    depth++;
                else if (html[j] == '}' && --depth == 0)
                    return html.Substring(i, j - i);
            }
            return null;
        }

        /// <summary>
        /// Only literals are understood here, where a device evaluates any expression. The argument
        /// list splits into quoted strings and other comma-separated pieces; a bare identifier
        /// other than true or false goes to Variable, and anything else goes to Value. For example,
        /// args 'hi', x in a script holding x = "yo"; give ["hi", "yo"].
        /// </summary>
        static List<string> Literals(string args, string script, AWebView web)
        {
            var values = new List<string>();
            foreach (Match m in Regex.Matches(args, @"'((?:[^'\\]|\\.)*)'|""((?:[^""\\]|\\.)*)""|([^,\s][^,]*)"))
                values.Add(m.Groups[3].Success && Regex.IsMatch(m.Groups[3].Value.Trim(), @"^[A-Za-z_$][\w$]*$") && !Regex.IsMatch(m.Groups[3].Value.Trim(), "^(true|false)$")
                    ? Variable(m.Groups[3].Value.Trim(), script, web) : Value(m.Value, web));
            return values;
        }

        // A literal's value (or the web view's selection); null for anything else.
        static string Value(string expression, AWebView web)
        {
            var m = Regex.Match(expression.Trim(), @"^(?:'((?:[^'\\]|\\.)*)'|""((?:[^""\\]|\\.)*)""|(-?\d+(?:\.\d+)?|true|false)|(window\.getSelection\(\)\.toString\(\)))$");
            return !m.Success ? null : m.Groups[1].Success ? Regex.Unescape(m.Groups[1].Value) : m.Groups[2].Success ? Regex.Unescape(m.Groups[2].Value)
                : m.Groups[3].Success ? m.Groups[3].Value : web.Selection;
        }

        // A variable's last value, if every value the script gives it is known.
        static string Variable(string name, string script, AWebView web)
        {
            string value = null;
            foreach (Match m in Regex.Matches(script, @"(?<![\w.$])" + Regex.Escape(name) + @"\s*=(?!=)\s*([^;}\n]*)"))
                if ((value = Value(m.Groups[1].Value, web)) == null)
                    return null;
            return value;
        }
    }
}
