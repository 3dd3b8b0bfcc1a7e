// Stand-in for an Android device: loads an app built against the Mono.Android stand-in, starts its Application and
// main launcher activity, and runs typed commands (screen, tap, type, enter, item, select, back, menu, intent, push, call,
// wait, quit), returning what the app sent to the outside and the screen after each command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidHost;

namespace AndroidDevice
{
    public class Device
    {
        public const string GcmReceive = "com.google.android.c2dm.intent.RECEIVE";
        readonly string _dataDir;
        public Device(string dataDir = null) { _dataDir = dataDir; }
        public bool Finished => Platform.Activities.Count == 0;
        public Activity TopActivity => Platform.TopActivity;

        // Loads the app, creates its [Application], starts the main launcher activity and returns the first screen.
        public string Start(string appDll)
        {
            Platform.Reset();
            Platform.EnterUiThread();
            Platform.Load(appDll, _dataDir);
            // The app's personal folders (Environment.SpecialFolder) live in its data dir, as on Android.
            var home = Path.Combine(Platform.DataDir, "files");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Directory.CreateDirectory(Path.Combine(home, ".local", "share"));
            Environment.SetEnvironmentVariable("HOME", home);
            Platform.StartApplication();
            var main = Platform.MainLauncher();
            if (main == null) Platform.Emit("device", "no activity with MainLauncher = true");
            else
            {
                var intent = new Intent(Intent.ActionMain).SetClass(Application.Context, main).AddCategory(Intent.CategoryLauncher);
                Platform.Post(() => Platform.Launch(main, intent));
            }
            Platform.Settle();
            return Platform.TakeOutput() + Screen();
        }

        public string Run(string line)
        {
            Platform.EnterUiThread();
            line = (line ?? "").Trim();
            int sp = line.IndexOf(' ');
            var cmd = sp < 0 ? line : line.Substring(0, sp);
            var rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            if (cmd.Length == 0 || cmd.StartsWith("#")) return "";
            try { ExecuteWhenOnScreen(cmd.ToLowerInvariant(), rest); }
            catch (DeviceError e) { Platform.Emit("device", e.Message); }
            catch (Exception e) { Platform.Crash(e); }
            if (cmd == "wait") Platform.Pump(rest.Length > 0 && int.TryParse(rest, out int ms) ? ms : 1000);
            else Platform.Settle();
            var output = Platform.TakeOutput();
            return cmd == "quit" ? output : output + Screen();
        }

        // A view or menu item that is not on the screen yet is waited for while the app runs (it may still be handling
        // a reply, however busy the machine), up to ScreenWaitMs.
        public static int ScreenWaitMs = 30000;
        void ExecuteWhenOnScreen(string cmd, string rest)
        {
            for (long end = Platform.Now + ScreenWaitMs; ; Platform.Pump(50))
                try { Execute(cmd, rest); return; }
                catch (NotOnScreen) when (Platform.Now < end) { }
        }

        void Execute(string cmd, string rest)
        {
            var top = Platform.TopActivity;
            var provider = top == null ? null : Platform.ScreenProviders.FirstOrDefault(p => p.Handles(top));
            var args = Args(cmd, rest);
            if (provider != null && Platform.ShownDialogs.Count == 0 && (ActionMode.Current == null || cmd == "select") && cmd != "intent" && cmd != "push" && cmd != "call" && cmd != "wait" && cmd != "quit" && cmd != "screen"
                && provider.Run(top, cmd, args)) return;
            switch (cmd)
            {
                case "screen": case "wait": break;
                case "tap": Tap(rest); break;
                case "type":
                    {
                        var v = Find(args[0]);
                        var text = args.Length > 1 ? args[1] : "";
                        if (v is SearchView sv) sv.SetQuery(text, false);
                        else if (v is SeekBar sb) sb.Drag(int.TryParse(text, out int p) ? p : throw new DeviceError("a seek bar takes a number"));
                        else if (v is TextView tv) { tv.RequestFocus(); tv.Text = text; }
                        else Platform.Emit("device", "cannot type into " + Describe(v));
                        break;
                    }
                case "enter":
                    {
                        var v = rest.Length == 0 ? Window()?.FindFocus() : Find(rest);
                        if (v is SearchView sv) sv.Submit();
                        else if (v is TextView tv) { if (!tv.OnEditorAction(tv.ImeOptions == 0 ? Android.Views.InputMethods.ImeAction.Done : tv.ImeOptions)) tv.DispatchKey(Keycode.Enter); }
                        else Platform.Emit("device", "nothing to enter");
                        break;
                    }
                case "item":
                    {
                        var list = FindList(args[0]);
                        if (list == null) throw new NotOnScreen("no list " + args[0]);
                        if (!int.TryParse(args[1], out int n)) throw new DeviceError("usage: item <list> <n>");
                        if (!list.ClickRow(n)) Platform.Emit("device", "item " + n + " not clickable");
                        break;
                    }
                case "back": Back(top); break;
                case "menu": Menu(top, rest); break;
                case "intent":
                    {
                        var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(rest));
                        var type = Platform.ResolveComponent(intent, typeof(Activity)) ?? Platform.MainLauncher();
                        Platform.Post(() => Platform.Launch(type, intent));
                        break;
                    }
                case "push":
                    {
                        var intent = new Intent(GcmReceive);
                        foreach (var pair in rest.Split(';', StringSplitOptions.RemoveEmptyEntries))
                        {
                            int eq = pair.IndexOf('=');
                            intent.PutExtra(eq < 0 ? pair.Trim() : pair.Substring(0, eq).Trim(), eq < 0 ? "" : pair.Substring(eq + 1));
                        }
                        Platform.SendBroadcast(intent, true);
                        break;
                    }
                case "call":
                    {
                        // An incoming call rings over the app (which is paused) and ends unanswered; the app hears it
                        // through its phone state listeners and is resumed.
                        var phone = (Android.Telephony.TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
                        bool resumed = top?.State == Activity.Resumed;
                        foreach (var l in phone.Listeners.ToList()) l.OnCallStateChanged(Android.Telephony.CallState.Ringing, rest);
                        if (resumed) top.Perform(Activity.Started);
                        foreach (var l in phone.Listeners.ToList()) l.OnCallStateChanged(Android.Telephony.CallState.Idle, rest);
                        if (resumed) top.Perform(Activity.Resumed);
                        break;
                    }
                case "quit": foreach (var a in Platform.Activities.ToList()) a.Finish(); break;
                default: Platform.Emit("device", "unknown command " + cmd); break;
            }
        }

        class DeviceError : Exception { public DeviceError(string message) : base(message) { } }
        sealed class NotOnScreen : DeviceError { public NotOnScreen(string message) : base(message) { } }

        static string[] Args(string cmd, string rest)
        {
            if (cmd == "type" || cmd == "item")
            {
                int sp = rest.IndexOf(' ');
                return sp < 0 ? new[] { rest, "" } : new[] { rest.Substring(0, sp), rest.Substring(sp + 1) };
            }
            return new[] { rest };
        }

        // ---- finding views ----
        static View Window()
        {
            var d = Platform.ShownDialogs.LastOrDefault();
            return d != null ? d.Window.DecorView : Platform.TopActivity?.Window.DecorView;
        }

        static IEnumerable<View> Visible(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            foreach (var c in v.Children) foreach (var d in Visible(c)) yield return d;
        }

        internal static string IdName(View v)
        {
            if (v.Id == View.NoId) return null;
            var name = Platform.Res.NameOf(v.Id);
            return name != null && Platform.Res.TypeOfId(v.Id).StartsWith("android:") ? "android:" + name.ToLowerInvariant() : name;
        }

        // A view by id name, text or content description; "text [n]" takes the n-th of several equal ones.
        static View Find(string target)
        {
            int nth = 1;
            var m = Regex.Match(target, @"^(.*\S)\s+\[(\d+)\]$");
            if (m.Success) { target = m.Groups[1].Value; nth = int.Parse(m.Groups[2].Value); }
            var all = Visible(Window()).ToList();
            var t = target.TrimStart('#');
            var rules = new Func<View, bool>[]
            {
                v => IdName(v) == t || IdName(v) == "android:" + t,
                v => v is TextView tv && tv.Text.Trim() == target,
                v => v.ContentDescription == target,
                v => v is TextView tv && string.Equals(tv.Text.Trim(), target, StringComparison.OrdinalIgnoreCase),
                v => string.Equals(IdName(v), t, StringComparison.OrdinalIgnoreCase),
            };
            foreach (var rule in rules)
            {
                var found = all.Where(rule).ToList();
                if (found.Count >= nth) return found[nth - 1];
            }
            throw new NotOnScreen("no view \"" + target + "\"" + (nth > 1 ? " [" + nth + "]" : "") + " on the screen");
        }

        static AbsListView FindList(string target)
        {
            var all = Visible(Window()).OfType<AbsListView>().ToList();
            return all.FirstOrDefault(v => IdName(v) == target.TrimStart('#')) ?? all.FirstOrDefault(v => v.GetType().Name == target) ?? (all.Count == 1 ? all[0] : null);
        }

        // A tap goes to the view found, or the nearest parent that takes clicks; a list row gives the list's item click.
        static void Tap(string target)
        {
            var found = Find(target);
            for (var v = found; v != null; v = v.Parent as View)
            {
                if (!v.Enabled) { Platform.Emit("device", Describe(v) + " is disabled"); return; }
                if (v.Parent is AbsListView list)
                {
                    int pos = list.PositionOf(v);
                    if (pos >= 0 && !v.HandlesClick) { list.ClickRow(pos); return; }
                    int h = list.Headers.ToList().IndexOf(v), f = list.Footers.ToList().IndexOf(v);
                    if (!v.HandlesClick && (h >= 0 || f >= 0)) { list.PerformItemClick(v, h >= 0 ? h : list.HeaderViewsCount + (list.Adapter?.Count ?? 0) + f, -1); return; }
                }
                if (v.HandlesClick) { v.PerformClick(); return; }
                if (v.Clickable && v != found) return;
            }
            throw new NotOnScreen(Describe(found) + " takes no taps");
        }

        static void Back(Activity top)
        {
            var dialog = Platform.ShownDialogs.LastOrDefault();
            if (dialog != null) { dialog.OnBackPressed(); return; }
            if (ActionMode.Current != null) { ActionMode.Current.Finish(); return; }
            if (top == null) return;
            if (!top.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back))) top.OnBackPressed();
        }

        static void Menu(Activity top, string title)
        {
            var mode = ActionMode.Current;
            var modeItem = mode == null ? null : Items(mode.Menu).FirstOrDefault(i => Same(i.Title, title));
            if (modeItem != null) { mode.Callback.OnActionItemClicked(mode, modeItem); return; }
            if (top == null) return;
            IMenuItem item = title.ToLowerInvariant() == "home" || title.ToLowerInvariant() == "up"
                ? new MenuItemRef(Android.Resource.Id.Home, title)
                : Items(top.OptionsMenu).FirstOrDefault(i => i.IsVisible && Same(i.Title, title));
            if (item == null) throw new NotOnScreen("no menu item \"" + title + "\"");
            if (!top.OnMenuItemSelected(0, item) && top is Android.Support.V4.App.FragmentActivity fa)
                foreach (var f in fa.SupportFragmentManager.Fragments.Where(f => f.HasOptionsMenu && f.IsVisible)) if (f.OnOptionsItemSelected(item)) break;
        }
        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        static IEnumerable<IMenuItem> Items(IMenu m) { for (int i = 0; i < m.Size(); i++) yield return m.GetItem(i); }
        sealed class MenuItemRef : Android.Views.MenuItem { public MenuItemRef(int id, string title) : base(0, id, title) { } }

        // ---- the screen ----
        public string Screen()
        {
            var sb = new StringBuilder();
            var top = Platform.TopActivity;
            if (top == null) return "screen: (no activity)\n";
            var title = top.Title;
            sb.Append("activity: ").Append(top.GetType().Name).Append(title != null ? " \"" + title + "\"" : "").Append('\n');
            var provider = Platform.ScreenProviders.FirstOrDefault(p => p.Handles(top));
            var custom = provider?.Screen(top);
            if (custom != null) sb.Append(custom.EndsWith("\n") ? custom : custom + "\n");
            else foreach (var c in top.Window.Content.Children) Print(sb, c, 1, null);
            if (top is Android.Support.V4.App.FragmentActivity fa && fa.SupportFragmentManager.Fragments.Count > 0)
                sb.Append("fragments: ").Append(string.Join(", ", fa.SupportFragmentManager.Fragments.Select(f => f.GetType().Name + (f.IsHidden ? " (hidden)" : "")))).Append('\n');
            try
            {
                var menu = Items(top.OptionsMenu).Where(i => i.IsVisible && i.Title != null).Select(i => i.Title).ToList();
                if (menu.Count > 0) sb.Append("menu: ").Append(string.Join(" | ", menu)).Append('\n');
            }
            catch (Exception e) { Platform.Crash(e); }
            if (ActionMode.Current != null) sb.Append("action mode: ").Append(string.Join(" | ", Items(ActionMode.Current.Menu).Where(i => i.IsVisible).Select(i => i.Title))).Append('\n');
            foreach (var d in Platform.ShownDialogs)
            {
                sb.Append("dialog: ").Append(d.GetType().Name).Append(d.Title != null ? " \"" + d.Title + "\"" : "").Append('\n');
                foreach (var c in d.Window.Content.Children) Print(sb, c, 1, null);
            }
            return sb.ToString();
        }

        static readonly HashSet<Type> s_plain = new HashSet<Type> { typeof(LinearLayout), typeof(FrameLayout), typeof(RelativeLayout), typeof(ScrollView), typeof(HorizontalScrollView), typeof(TableLayout), typeof(TableRow), typeof(ViewGroup) };

        static void Print(StringBuilder sb, View v, int depth, string prefix)
        {
            if (v.Visibility != ViewStates.Visible) return;
            var line = Describe(v);
            bool plain = s_plain.Contains(v.GetType()) && v.Id == View.NoId || v.GetType() == typeof(View) && v.Id == View.NoId || v is ImageView && v.Id == View.NoId && !v.HandlesClick;
            if (!plain || prefix != null)
            {
                sb.Append(' ', depth * 2).Append(prefix).Append(line).Append('\n');
                depth++;
            }
            if (v is AbsListView list)
            {
                foreach (var h in list.Headers) Print(sb, h, depth, "header: ");
                foreach (var r in list.Rows) Print(sb, r, depth, "[" + list.PositionOf(r) + "] ");
                foreach (var f in list.Footers) Print(sb, f, depth, "footer: ");
                return;
            }
            if (v is SearchView) return;
            foreach (var c in v.Children) Print(sb, c, depth, null);
        }

        static string Describe(View v)
        {
            var sb = new StringBuilder(v.GetType().Name);
            var id = IdName(v);
            if (id != null) sb.Append(" #").Append(id);
            if (v is CompoundButton cb) sb.Append(cb.Checked ? " [x]" : " [ ]");
            if (v is SearchView sv) sb.Append(" \"").Append(sv.Query).Append('"').Append(sv.QueryHint != null ? " hint=\"" + sv.QueryHint + "\"" : "");
            if (v is TextView tv)
            {
                bool password = (tv.InputType & Android.Text.InputTypes.TextVariationPassword) != 0;
                if (tv.Text.Length > 0 || v is EditText) sb.Append(" \"").Append(password ? new string('*', tv.Text.Length) : tv.Text.Replace("\n", "\\n")).Append('"');
                if (v is EditText && !string.IsNullOrEmpty(tv.Hint)) sb.Append(" hint=\"").Append(tv.Hint).Append('"');
                if (v.IsFocused) sb.Append(" (focused)");
            }
            if (v is ProgressBar pb) sb.Append(pb.Indeterminate ? " (busy)" : " " + pb.Progress + "/" + pb.Max);
            if (v is ImageView iv && iv.Drawable?.Name != null) sb.Append(" <").Append(iv.Drawable.Name).Append('>');
            if (v is WebView wv)
            {
                sb.Append(" url=").Append(wv.Url ?? "(none)");
                if (wv.Html != null)
                {
                    var text = Regex.Replace(Regex.Replace(Regex.Replace(wv.Html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]*>", " "), "\\s+", " ").Trim();
                    text = System.Net.WebUtility.HtmlDecode(text);
                    sb.Append(" \"").Append(text.Length > 400 ? text.Substring(0, 400) + "..." : text).Append('"');
                }
            }
            if (!v.Enabled) sb.Append(" (disabled)");
            return sb.ToString();
        }
    }
}
