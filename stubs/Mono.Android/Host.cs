// Stand-in for the Android platform (Mono.Android): the host side of the stand-in device. It keeps the UI thread's
// message queue, the app's resources (Resource class, Resources/values, layouts, files), the activity stack,
// services and broadcasts, and the lines the app sends to the outside (toast, intent, notification, sound).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidHost
{
    // A screen provider (e.g. Xamarin.Forms.Platform.Android) prints and drives activities it owns.
    // Run gets the command word (tap, type, enter, item, back, menu) and its arguments; false falls back to the native views.
    public interface IScreenProvider
    {
        bool Handles(Activity activity);
        string Screen(Activity activity);
        bool Run(Activity activity, string command, string[] args);
    }

    public static class Platform
    {
        public static readonly List<IScreenProvider> ScreenProviders = new List<IScreenProvider>();
        public static string AppDir { get; private set; }
        public static string ResourcesDir { get; private set; }
        public static string AssetsDir { get; private set; }
        public static string DataDir { get; private set; }
        public static string PackageName { get; private set; } = "com.example.app";
        public static Assembly AppAssembly { get; private set; }
        public static int QuietMs = 150, AfterWorkMs = 600, SettleCapMs = 60000;
        internal static ResourceTable Res = new ResourceTable(null, null);
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<(BroadcastReceiver R, IntentFilter F)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        public static Activity TopActivity => Stack.LastOrDefault(a => !a.IsFinishing) ?? Stack.LastOrDefault();
        public static IReadOnlyList<Activity> Activities => Stack;
        public static IReadOnlyList<Dialog> ShownDialogs => Dialogs;

        // ---- output to the outside ----
        static readonly StringBuilder s_out = new StringBuilder();
        public static void Emit(string kind, string text) { lock (s_out) s_out.Append(kind).Append(": ").Append(text).Append('\n'); }
        public static string TakeOutput() { lock (s_out) { var s = s_out.ToString(); s_out.Clear(); return s; } }

        // ---- UI thread, queue and timers ----
        sealed class Item { public long Due, Seq; public Action Work; public object Token; public bool Extends; }
        static readonly List<Item> s_queue = new List<Item>();
        static readonly AutoResetEvent s_signal = new AutoResetEvent(false);
        static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
        static long s_seq;
        static int s_busy;
        static long s_lastWorkEnd = -100000;
        public static Thread UiThread { get; private set; }
        public static readonly SynchronizationContext Context = new UiContext();
        public static long Now => s_clock.ElapsedMilliseconds;
        public static bool IsUiThread => Thread.CurrentThread == UiThread;
        public static void EnterUiThread() { UiThread = Thread.CurrentThread; SynchronizationContext.SetSynchronizationContext(Context); }
        public static void BeginWork() => Interlocked.Increment(ref s_busy);
        public static void EndWork() { s_lastWorkEnd = Now; Interlocked.Decrement(ref s_busy); s_signal.Set(); }

        // Work posted now by the UI thread, or while (or just after) background work such as an HTTP request is
        // pending, keeps Settle waiting; timer ticks and other posts from other threads run but do not.
        public static void Post(Action work, long delayMs = 0, object token = null)
        {
            bool extends = delayMs <= 0 && (IsUiThread || Volatile.Read(ref s_busy) > 0 || Now - s_lastWorkEnd < AfterWorkMs);
            lock (s_queue) s_queue.Add(new Item { Due = Now + Math.Max(0, delayMs), Seq = ++s_seq, Work = work, Token = token, Extends = extends });
            s_signal.Set();
        }
        public static void RunOnUi(Action work) { if (IsUiThread) Guard(work); else Post(work); }
        public static void RemoveCallbacks(object token) { lock (s_queue) s_queue.RemoveAll(i => token == null ? i.Token != null : Equals(i.Token, token)); }

        static Item TakeDue(out long nextDue)
        {
            lock (s_queue)
            {
                Item best = null; nextDue = long.MaxValue; long now = Now;
                foreach (var i in s_queue)
                {
                    if (i.Due <= now && (best == null || i.Due < best.Due || (i.Due == best.Due && i.Seq < best.Seq))) best = i;
                    else if (i.Due > now) nextDue = Math.Min(nextDue, i.Due);
                }
                if (best != null) s_queue.Remove(best);
                return best;
            }
        }

        // Runs the queue for ms milliseconds (timers that fall due run too), then until it is quiet.
        public static void Pump(int ms)
        {
            EnterUiThread();
            long end = Now + ms;
            while (true)
            {
                var it = TakeDue(out long next);
                if (it != null) { Guard(it.Work); continue; }
                long now = Now;
                if (now >= end) break;
                s_signal.WaitOne((int)Math.Max(1, Math.Min(end, next) - now));
            }
            Settle();
        }

        // Runs posted work until nothing new arrives for QuietMs and no background work (HTTP request, service) is pending.
        public static void Settle()
        {
            EnterUiThread();
            long cap = Now + SettleCapMs, quiet = Now + QuietMs, pool = ThreadPool.CompletedWorkItemCount;
            while (Now < cap)
            {
                var it = TakeDue(out long next);
                if (it != null) { Guard(it.Work); if (it.Extends) quiet = Math.Max(quiet, Now + QuietMs); continue; }
                // Background work the app started (tasks between its requests, queued or running) holds the device too.
                long done = ThreadPool.CompletedWorkItemCount;
                ThreadPool.GetMaxThreads(out int workers, out _);
                ThreadPool.GetAvailableThreads(out int idle, out _);
                bool pooled = ThreadPool.PendingWorkItemCount > 0 || done != pool || idle < workers;
                pool = done;
                if (Volatile.Read(ref s_busy) > 0 || pooled) quiet = Math.Max(quiet, Now + QuietMs);
                // What the app does with a reply (parsing it, then posting to the UI) may take a while.
                quiet = Math.Max(quiet, Volatile.Read(ref s_lastWorkEnd) + AfterWorkMs);
                long now = Now;
                if (now >= quiet) break;
                s_signal.WaitOne((int)Math.Max(1, Math.Min(Math.Min(quiet, next), cap) - now));
            }
        }

        public static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Crash(e); }
        }
        public static void Crash(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            if (Android.Runtime.AndroidEnvironment.Raise(e)) return;
            Emit("crash", e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Platform.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    Platform.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                    done.Wait();
                    if (error != null) throw new TargetInvocationException(error);
                }
            }
            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class HttpWatch : IObserver<System.Diagnostics.DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(System.Diagnostics.DiagnosticListener l) { if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this, n => n.StartsWith("System.Net.Http.HttpRequestOut")); }
            public void OnNext(KeyValuePair<string, object> e) { if (e.Key.EndsWith(".Start")) BeginWork(); else if (e.Key.EndsWith(".Stop")) EndWork(); }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
        static readonly IDisposable s_httpWatch = System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

        // ---- loading the app ----
        public static void Load(string appDll, string dataDir = null)
        {
            appDll = Path.GetFullPath(appDll);
            AppDir = Path.GetDirectoryName(appDll);
            ResourcesDir = Path.Combine(AppDir, "Resources");
            AssetsDir = Path.Combine(AppDir, "Assets");
            s_nuget = Environment.GetEnvironmentVariable("NUGET_PACKAGES") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
            System.Runtime.Loader.AssemblyLoadContext.Default.Resolving += (ctx, name) => ResolveDependency(appDll, name);
            AppAssembly = Assembly.LoadFrom(appDll);
            var resource = AppTypes().Where(t => t.Name == "Resource" && t.GetNestedTypes().Any(n => n.Name == "Id" || n.Name == "Layout" || n.Name == "String"))
                .OrderBy(t => (t.Namespace ?? "").Length).FirstOrDefault();
            PackageName = Environment.GetEnvironmentVariable("ANDROID_PACKAGE") ?? ManifestPackage()
                ?? (resource?.Namespace ?? AppAssembly.GetName().Name).ToLowerInvariant();
            Res = new ResourceTable(resource, ResourcesDir);
            DataDir = Path.Combine(dataDir ?? Environment.GetEnvironmentVariable("ANDROID_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "android-data"), PackageName);
            Directory.CreateDirectory(Path.Combine(DataDir, "files"));
        }

        static string ManifestPackage() => (string)Manifest()?.Root.Attribute("package");

        static XDocument Manifest()
        {
            foreach (var p in new[] { Path.Combine(AppDir, "AndroidManifest.xml"), Path.Combine(AppDir, "Properties", "AndroidManifest.xml") })
                if (File.Exists(p)) return XDocument.Load(p);
            return null;
        }

        // The <meta-data> entries of the manifest's <application>.
        internal static IEnumerable<KeyValuePair<string, string>> ManifestMetaData()
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            return Manifest()?.Root.Element("application")?.Elements("meta-data")
                .Select(e => new KeyValuePair<string, string>((string)e.Attribute(android + "name"), (string)e.Attribute(android + "value")))
                ?? Enumerable.Empty<KeyValuePair<string, string>>();
        }

        static string s_nuget;
        static Assembly ResolveDependency(string appDll, AssemblyName name)
        {
            var local = Path.Combine(Path.GetDirectoryName(appDll), name.Name + ".dll");
            if (File.Exists(local)) return Assembly.LoadFrom(local);
            try
            {
                var path = new System.Runtime.Loader.AssemblyDependencyResolver(appDll).ResolveAssemblyToPath(name);
                if (path != null && File.Exists(path)) return Assembly.LoadFrom(path);
            }
            catch (Exception) { }
            var cache = Path.Combine(s_nuget, name.Name.ToLowerInvariant());
            if (!Directory.Exists(cache)) return null;
            var found = Directory.GetFiles(cache, name.Name + ".dll", SearchOption.AllDirectories).Where(f => f.Contains(Path.DirectorySeparatorChar + "lib" + Path.DirectorySeparatorChar))
                .OrderByDescending(f => f.Contains("netstandard2") || f.Contains("net8") || f.Contains("net9") || f.Contains("net10")).ThenByDescending(f => f).FirstOrDefault();
            return found != null ? Assembly.LoadFrom(found) : null;
        }

        internal static IEnumerable<Type> AppTypes()
        {
            if (AppAssembly == null) return Enumerable.Empty<Type>();
            try { return AppAssembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        internal static Type FindAppType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.StartsWith(".")) name = PackageName + name;
            return AppTypes().FirstOrDefault(t => t.FullName == name)
                ?? AppTypes().FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                ?? AppTypes().FirstOrDefault(t => t.GetCustomAttribute<Android.Runtime.RegisterAttribute>()?.Name?.Replace('/', '.') == name
                    || t.GetCustomAttribute<ActivityAttribute>()?.Name == name);
        }

        // Creates the app's [Application] class (or a plain Application) and runs OnCreate.
        public static Application StartApplication()
        {
            var type = AppTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null)
                ?? AppTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
            Application app = null;
            Guard(() => app = type == null ? new Application() : (Application)Create(type));
            app = app ?? new Application();
            Application.Current = app;
            Guard(app.OnCreate);
            return app;
        }

        public static Type MainLauncher() => AppTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        internal static object Create(Type t, params object[] args)
        {
            if (args.Length == 0)
            {
                var plain = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (plain != null) return plain.Invoke(null);
                var jni = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
                if (jni != null) return jni.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
            }
            return Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        // ---- activities ----
        internal static Type ResolveComponent(Intent intent, Type baseType)
        {
            var t = intent.ComponentType ?? FindAppType(intent.ComponentClassName);
            if (t != null) return baseType.IsAssignableFrom(t) ? t : null;
            if (intent.ComponentClassName != null || intent.Package != null && intent.Package != PackageName) return null;
            if (intent.Action == null) return null;
            return AppTypes().Where(x => baseType.IsAssignableFrom(x) && !x.IsAbstract).FirstOrDefault(x => x.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Matches(intent)));
        }

        public static void StartActivity(Context from, Intent intent, int requestCode = -1)
        {
            var type = ResolveComponent(intent, typeof(Activity));
            var caller = from as Activity;
            if (type == null)
            {
                // An intent no app activity matches is reported and, for a request, answered with
                // Canceled. Android starts another app's activity or throws
                // ActivityNotFoundException.
                Emit("intent", Describe(intent));
                if (requestCode >= 0 && caller != null) Post(() => caller.DispatchActivityResult(requestCode, Result.Canceled, null));
                return;
            }
            Post(() => Launch(type, intent, caller, requestCode));
        }

        public static void Launch(Type type, Intent intent, Activity caller = null, int requestCode = -1)
        {
            var mode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? LaunchMode.Multiple;
            bool singleTop = mode != LaunchMode.Multiple || (intent.Flags & ActivityFlags.SingleTop) != 0;
            // SingleTask and SingleInstance only clear the one shared stack. Android gives a
            // SingleInstance activity a task of its own.
            bool clearTop = (intent.Flags & ActivityFlags.ClearTop) != 0 || mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance;
            var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if (existing != null && (clearTop || (singleTop && TopActivity == existing)))
            {
                foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToList()) Destroy(above);
                if (singleTop)
                {
                    bool resumed = existing.State == Activity.Resumed;
                    if (resumed) existing.Perform(Activity.Started);
                    existing.DispatchNewIntent(intent);
                    Bring(existing);
                    return;
                }
                Destroy(existing);
            }
            var prev = TopActivity;
            if (prev != null && prev.State == Activity.Resumed) prev.Perform(Activity.Started);
            Activity act;
            try { act = (Activity)Create(type); }
            catch (Exception e) { Crash(e); if (prev != null) Bring(prev); return; }
            act.Attach(intent, caller, requestCode);
            Stack.Add(act);
            act.Perform(Activity.Created);
            if (!act.IsFinishing) act.Perform(Activity.Resumed);
            if (prev != null && prev != act && prev.State > Activity.Created && !prev.IsFinishing) prev.Perform(Activity.Created);
        }

        static void Bring(Activity a)
        {
            if (a.State < Activity.Started && a.State > 0) a.DispatchRestart();
            a.Perform(Activity.Resumed);
        }

        internal static void Finish(Activity a)
        {
            if (!Stack.Contains(a)) return;
            bool wasTop = Stack.Last() == a || Stack.Skip(Stack.IndexOf(a) + 1).All(x => x.IsFinishing);
            if (a.State == Activity.Resumed) a.Perform(Activity.Started);
            Stack.Remove(a);
            var next = TopActivity;
            if (a.Caller != null && a.RequestCode >= 0) Guard(() => a.Caller.DispatchActivityResult(a.RequestCode, a.ResultCode, a.ResultData));
            if (wasTop && next != null && !next.IsFinishing) Bring(next);
            a.Perform(Activity.Destroyed);
            foreach (var d in Dialogs.Where(d => d.OwnerActivity == a).ToList()) Dialogs.Remove(d);
            if (Stack.Count == 0) Emit("app", "finished");
        }

        static void Destroy(Activity a) { a.MarkFinishing(); if (a.State == Activity.Resumed) a.Perform(Activity.Started); Stack.Remove(a); a.Perform(Activity.Destroyed); }

        // ---- services and broadcasts ----
        internal static ComponentName StartService(Context from, Intent intent)
        {
            var type = ResolveComponent(intent, typeof(Service));
            if (type == null) { Emit("intent", "service " + Describe(intent)); return null; }
            Post(() =>
            {
                // Every start creates a new service and calls OnCreate again. Android reuses a
                // running service and only calls OnStartCommand, with a startId that grows by one
                // each time.
                var svc = (Service)Create(type);
                svc.OnCreate();
                if (svc is IntentService isvc)
                {
                    BeginWork();
                    // Each intent runs on its own pool task, so several can run at once. Android's
                    // IntentService handles its intents one at a time on a single worker thread.
                    Task.Run(() => { try { isvc.HandleIntent(intent); } catch (Exception e) { Post(() => Crash(e)); } finally { EndWork(); } });
                }
                else svc.OnStartCommand(intent, StartCommandFlags.None, 1);
            });
            return new ComponentName(PackageName, type.FullName);
        }

        internal static void SendBroadcast(Intent intent, bool ordered)
        {
            var targets = Receivers.Where(x => x.F.Matches(intent)).Select(x => (x.R, x.F.Priority)).ToList();
            foreach (var t in AppTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null))
            {
                var f = t.GetCustomAttributes<IntentFilterAttribute>().FirstOrDefault(x => x.Matches(intent));
                if (f != null || intent.ComponentType == t) targets.Add(((BroadcastReceiver)Create(t), f?.Priority ?? 0));
            }
            targets = targets.OrderByDescending(x => x.Item2).ToList();
            Post(() =>
            {
                foreach (var (r, _) in targets)
                {
                    r.Begin(ordered);
                    Guard(() => r.OnReceive(Application.Context, intent));
                    if (ordered && r.Aborted) break;
                }
            });
        }

        internal static string Describe(Intent i)
        {
            if (i.Action == Intent.ActionChooser && i.Extras?.Get(Intent.ExtraIntent) is Intent inner)
                return "chooser \"" + i.GetStringExtra(Intent.ExtraTitle) + "\" " + Describe(inner);
            var parts = new List<string> { i.Action ?? i.ComponentClassName ?? i.ComponentType?.FullName ?? "(none)" };
            if (i.Data != null) parts.Add(i.Data.ToString());
            if (i.Type != null) parts.Add("type=" + i.Type);
            if (i.Package != null) parts.Add("package=" + i.Package);
            if (i.Extras != null && i.Extras.Size() > 0)
                parts.Add("{" + string.Join(", ", i.Extras.KeySet().OrderBy(k => k).Select(k => k + "=" + Show(i.Extras.GetRaw(k)))) + "}");
            return string.Join(" ", parts);
        }
        static string Show(object v) => v is string[] a ? "[" + string.Join(", ", a) + "]" : v is Intent n ? "(" + Describe(n) + ")" : Convert.ToString(v, CultureInfo.InvariantCulture);

        // Resets the host between runs (tests).
        public static void Reset()
        {
            Stack.Clear(); Dialogs.Clear(); Receivers.Clear(); Android.Views.Inflater.Reset(); Android.Views.ActionMode.Current = null;
            lock (s_queue) s_queue.Clear();
            TakeOutput();
        }
    }

    // The app's resources: ids from its Resource class, values from Resources/values*/..., layouts and files.
    internal sealed class ResourceTable
    {
        readonly Dictionary<string, Dictionary<string, int>> _ids = new Dictionary<string, Dictionary<string, int>>();
        readonly Dictionary<int, (string Type, string Name)> _names = new Dictionary<int, (string, string)>();
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        readonly Dictionary<string, List<string>> _arrays = new Dictionary<string, List<string>>();
        readonly Dictionary<string, XElement> _layouts = new Dictionary<string, XElement>();
        readonly string _dir;
        int _nextId = 0x7f7f0001;
        public Type ResourceClass { get; }

        public ResourceTable(Type resourceClass, string dir)
        {
            _dir = dir;
            ResourceClass = resourceClass;
            AddClass(typeof(Android.Resource), "android:");
            if (resourceClass != null) AddClass(resourceClass, "");
            // Only the unqualified "values" folder is read. Android also reads qualified folders
            // such as values-xx, chosen by the device configuration.
            if (dir != null && Directory.Exists(dir))
                foreach (var d in Directory.GetDirectories(dir).Where(d => Path.GetFileName(d).ToLowerInvariant() == "values"))
                    foreach (var f in Directory.GetFiles(d, "*.xml")) LoadValues(f);
        }

        static string TypeOf(string cls) => cls switch { "Dimension" => "dimen", "Animation" => "anim", "Attribute" => "attr", "Boolean" => "bool", _ => cls.ToLowerInvariant() };

        void AddClass(Type cls, string prefix)
        {
            foreach (var nested in cls.GetNestedTypes())
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var type = prefix + TypeOf(nested.Name);
                    int v = (int)f.GetValue(null);
                    Map(type)[f.Name] = v;
                    if (nested.Name != "Styleable" && !_names.ContainsKey(v)) _names[v] = (type, f.Name);
                }
        }

        Dictionary<string, int> Map(string type) { if (!_ids.TryGetValue(type, out var m)) _ids[type] = m = new Dictionary<string, int>(); return m; }

        public int Lookup(string type, string name)
        {
            if (name == null) return 0;
            var pkg = "";
            int colon = name.IndexOf(':');
            if (colon >= 0) { pkg = name.Substring(0, colon) == "android" ? "android:" : ""; name = name.Substring(colon + 1); }
            int slash = name.IndexOf('/');
            if (slash >= 0) { type = name.Substring(0, slash); name = name.Substring(slash + 1); }
            if (type == null) return 0;
            if (type.StartsWith("android:")) { pkg = "android:"; type = type.Substring(8); }
            var m = Map(pkg + type);
            name = name.Replace('.', '_');
            if (m.TryGetValue(name, out int v)) return v;
            // Names fall back to a case-insensitive match. Android resource names are
            // case-sensitive.
            var k = m.Keys.FirstOrDefault(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
            return k != null ? m[k] : 0;
        }

        public int IdFor(string name)
        {
            int v = Lookup("id", name);
            if (v != 0) return v;
            var type = name.StartsWith("android:") ? "android:id" : "id";
            var n = name.Substring(name.IndexOf(':') + 1).Replace('.', '_');
            // An unknown id name gets a new id at run time. On Android, every id is fixed when the
            // app is built.
            lock (_names) { v = _nextId++; Map(type)[n] = v; _names[v] = (type, n); }
            return v;
        }

        public string NameOf(int id) => _names.TryGetValue(id, out var n) ? n.Name : null;
        public string TypeOfId(int id) => _names.TryGetValue(id, out var n) ? n.Type : null;

        void LoadValues(string file)
        {
            XElement root;
            try { root = XDocument.Load(file).Root; } catch (Exception) { return; }
            foreach (var e in root.Elements())
            {
                var name = ((string)e.Attribute("name"))?.Replace('.', '_');
                if (name == null) continue;
                var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                switch (kind)
                {
                    case "string-array": case "integer-array": case "array":
                        _arrays[name] = e.Elements("item").Select(x => Unescape(Inner(x))).ToList(); break;
                    case "plurals":
                        // A plurals entry keeps only its last item, so every quantity reads the
                        // same text. Android picks the item by quantity.
                        _values["plurals/" + name] = Unescape(Inner(e.Elements("item").LastOrDefault() ?? e)); break;
                    case "style": case "declare-styleable": case "attr": case "eat-comment": break;
                    default: _values[kind + "/" + name] = kind == "string" ? Unescape(Inner(e)) : e.Value.Trim(); break;
                }
            }
        }

        static string Inner(XElement e) => string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n.ToString(SaveOptions.DisableFormatting)));

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public string Value(string type, int id) => id != 0 && _names.TryGetValue(id, out var n) ? Value(n.Type, n.Name) : null;
        public string Value(string type, string name)
        {
            if (type.StartsWith("android:")) return type == "android:string" ? FrameworkString(name) : null;
            return _values.TryGetValue(type + "/" + name, out var v) ? Resolve(v) : null;
        }
        public List<string> Array(int id) => NameOf(id) is string n && _arrays.TryGetValue(n, out var a) ? a.Select(Resolve).ToList() : null;

        static string FrameworkString(string name) => name switch { "ok" => "OK", "cancel" => "Cancel", "yes" => "Yes", "no" => "No", _ => name };

        // Resolves "@string/x", "@android:string/ok", "@color/x"... to their value; other text is returned as it is.
        public string Resolve(string raw, int depth = 0)
        {
            if (raw == null || depth > 8 || raw.Length < 2 || raw[0] != '@' && raw[0] != '?') return raw;
            // A theme attribute reference ("?attr/x") gives null in this stub, unlike Android,
            // which resolves it against the current theme.
            if (raw[0] == '?') return null;
            var body = raw.Substring(1).TrimStart('+');
            int slash = body.IndexOf('/');
            if (slash < 0) return raw;
            var type = body.Substring(0, slash);
            var pkg = "";
            if (type.Contains(':')) { pkg = type.StartsWith("android:") ? "android:" : ""; type = type.Substring(type.IndexOf(':') + 1); }
            var name = body.Substring(slash + 1).Replace('.', '_');
            if (type == "string" || type == "color" || type == "dimen" || type == "bool" || type == "integer")
            {
                var v = pkg == "android:" ? (type == "string" ? FrameworkString(name) : null) : _values.TryGetValue(type + "/" + name, out var x) ? x : null;
                // A missing app string gives its name here. A missing color, dimen, bool or
                // integer gives null. Android fails for a reference that does not exist.
                return v == null ? (type == "string" ? name : null) : Resolve(v, depth + 1);
            }
            return raw;
        }

        public XElement Layout(int id)
        {
            var name = _names.TryGetValue(id, out var n) && n.Type == "layout" ? n.Name : null;
            if (name == null) throw new Android.Views.InflateException("No layout resource with id 0x" + id.ToString("x"));
            lock (_layouts)
            {
                if (_layouts.TryGetValue(name, out var e)) return e;
                var file = FindFile("layout", name) ?? throw new Android.Views.InflateException("Layout file not found: layout/" + name + ".xml");
                return _layouts[name] = XDocument.Load(file).Root;
            }
        }
        public string LayoutName(int id) => _names.TryGetValue(id, out var n) && n.Type == "layout" ? n.Name : null;

        public XElement XmlOf(int id)
        {
            if (!_names.TryGetValue(id, out var n)) return null;
            var file = FindFile(n.Type, n.Name);
            return file == null ? null : XDocument.Load(file).Root;
        }

        public string FindFile(int id) => _names.TryGetValue(id, out var n) ? FindFile(n.Type, n.Name) : null;
        public string FindFile(string type, string name)
        {
            if (_dir == null || !Directory.Exists(_dir)) return null;
            // Among qualified folders the shortest name wins, with no regard to locale, density or
            // orientation. Android picks the best match for the configuration.
            foreach (var d in Directory.GetDirectories(_dir).Where(d => { var b = Path.GetFileName(d).ToLowerInvariant(); return b == type || b.StartsWith(type + "-"); })
                         .OrderBy(d => Path.GetFileName(d).Length))
                foreach (var f in Directory.GetFiles(d))
                {
                    var b = Path.GetFileName(f);
                    int dot = b.IndexOf('.');
                    if (string.Equals(dot < 0 ? b : b.Substring(0, dot), name, StringComparison.OrdinalIgnoreCase)) return f;
                }
            return null;
        }
    }
}
