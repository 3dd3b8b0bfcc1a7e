// Stand-in for the Android platform (Mono.Android): Android.Content (Context, Intent, broadcasts, SharedPreferences
// kept in a file per app, clipboard), Content.PM, Content.Res (resources read from the app's Resources folder,
// assets from its Assets folder), Android.OS, Android.Net, Android.Provider, Android.Telephony and Android.Util.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Path = System.IO.Path;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Color = Android.Graphics.Color;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidHost;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method", TelephonyService = "phone", NotificationService = "notification",
            ClipboardService = "clipboard", ConnectivityService = "connectivity", PowerService = "power", AudioService = "audio",
            LayoutInflaterService = "layout_inflater", WindowService = "window", VibratorService = "vibrator", ActivityService = "activity",
            AlarmService = "alarm", WifiService = "wifi";
        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual Resources Resources => Resources.App;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual Context ApplicationContext => Application.Context;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual string PackageName => Platform.PackageName;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Resources.Theme Theme => new Resources.Theme();
        public Java.IO.File FilesDir => new Java.IO.File(Path.Combine(Platform.DataDir ?? Path.GetTempPath(), "files"));
        public Java.IO.File CacheDir => new Java.IO.File(Path.Combine(Platform.DataDir ?? Path.GetTempPath(), "cache"));
        /// <summary>
        /// The type is ignored and the internal files folder comes back; the real method gives a
        /// per-type folder on external storage, or null when that storage is unavailable.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type) => FilesDir;
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] args) => Resources.GetString(resId, args);
        public Java.Lang.ICharSequence GetText(int resId) => new Java.Lang.String(Resources.GetString(resId));
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(set, attrs);
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);
        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, attrs);
        public virtual void StartActivity(Intent intent) => Platform.StartActivity(this, intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual ComponentName StartService(Intent service) => Platform.StartService(this, service);
        /// <summary>
        /// Nothing is stopped and true is always returned; the real method stops the service and
        /// returns false when it was not running.
        /// </summary>
        public virtual bool StopService(Intent service) => true;
        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(name, this);
        public virtual void SendBroadcast(Intent intent) => Platform.SendBroadcast(intent, false);
        public virtual void SendOrderedBroadcast(Intent intent, string receiverPermission) => Platform.SendBroadcast(intent, true);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { Platform.Receivers.Add((receiver, filter)); return null; }
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Platform.Receivers.RemoveAll(r => r.R == receiver);
        public Stream OpenFileOutput(string name, FileCreationMode mode) => new FileStream(Path.Combine(FilesDir.AbsolutePath, name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        public Stream OpenFileInput(string name) => File.OpenRead(Path.Combine(FilesDir.AbsolutePath, name));
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        public ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Context BaseContext { get; }
    }
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        /// <summary>
        /// The theme id is dropped here and in SetTheme, so no theme is ever applied, unlike the
        /// real wrapper.
        /// </summary>
        public ContextThemeWrapper(Context c, int theme) : base(c) { }
        public ContextThemeWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual void SetTheme(int resid) { }
    }

    static class SystemServices
    {
        static readonly Dictionary<string, Java.Lang.Object> s_services = new Dictionary<string, Java.Lang.Object>();
        public static Java.Lang.Object Get(string name, Context c)
        {
            if (name == Context.LayoutInflaterService) return LayoutInflater.FromContext(c);
            lock (s_services)
            {
                if (s_services.TryGetValue(name, out var s)) return s;
                Java.Lang.Object o = name switch
                {
                    Context.InputMethodService => new InputMethodManager(),
                    Context.TelephonyService => new Android.Telephony.TelephonyManager(),
                    Context.NotificationService => NotificationManager.Instance,
                    Context.ClipboardService => new ClipboardManager(),
                    Context.ConnectivityService => new Android.Net.ConnectivityManager(),
                    Context.PowerService => new PowerManager(),
                    Context.AudioService => new Android.Media.AudioManager(),
                    Context.WindowService => new WindowManager(),
                    Context.VibratorService => new Vibrator(),
                    _ => null
                };
                if (o != null) s_services[name] = o;
                return o;
            }
        }
    }

    public enum FileCreationMode { Private = 0, Append = 0x8000, WorldReadable = 1, WorldWriteable = 2, MultiProcess = 4 }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000, SingleTop = 0x20000000, NewTask = 0x10000000, MultipleTask = 0x08000000, ClearTop = 0x04000000,
        ForwardResult = 0x02000000, PreviousIsTop = 0x01000000, ExcludeFromRecents = 0x00800000, BroughtToFront = 0x00400000,
        ResetTaskIfNeeded = 0x00200000, LaunchedFromHistory = 0x00100000, ClearWhenTaskReset = 0x00080000, NoAnimation = 0x00010000,
        ReorderToFront = 0x00020000, ClearTask = 0x00008000, TaskOnHome = 0x00004000
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public ComponentName(Context c, Type t) : this(c.PackageName, t.FullName) { }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException { public ActivityNotFoundException() { } public ActivityNotFoundException(string message) : base(message) { } }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW", ActionSend = "android.intent.action.SEND",
            ActionSendto = "android.intent.action.SENDTO", ActionChooser = "android.intent.action.CHOOSER", ActionDial = "android.intent.action.DIAL",
            ActionCall = "android.intent.action.CALL", ActionEdit = "android.intent.action.EDIT", ActionSearch = "android.intent.action.SEARCH",
            ActionWebSearch = "android.intent.action.WEB_SEARCH", ActionBootCompleted = "android.intent.action.BOOT_COMPLETED",
            CategoryBrowsable = "android.intent.category.BROWSABLE", CategoryDefault = "android.intent.category.DEFAULT",
            CategoryLauncher = "android.intent.category.LAUNCHER", CategoryHome = "android.intent.category.HOME",
            ExtraEmail = "android.intent.extra.EMAIL", ExtraSubject = "android.intent.extra.SUBJECT", ExtraText = "android.intent.extra.TEXT",
            ExtraTitle = "android.intent.extra.TITLE", ExtraIntent = "android.intent.extra.INTENT", ExtraStream = "android.intent.extra.STREAM",
            ExtraCc = "android.intent.extra.CC", ExtraBcc = "android.intent.extra.BCC", ExtraHtmlText = "android.intent.extra.HTML_TEXT";
        Bundle _extras;
        readonly List<string> _categories = new List<string>();
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(Intent o) { Action = o.Action; Data = o.Data; Type = o.Type; Flags = o.Flags; ComponentType = o.ComponentType; ComponentClassName = o.ComponentClassName; Package = o.Package; if (o._extras != null) PutExtras(o._extras); _categories.AddRange(o._categories); }
        public Intent(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        internal Type ComponentType;
        internal string ComponentClassName;
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);
        public ICollection<string> Categories => _categories;
        public ComponentName Component => ComponentType != null ? new ComponentName(Platform.PackageName, ComponentType.FullName) : ComponentClassName != null ? new ComponentName(Package, ComponentClassName) : null;
        Bundle X => _extras ?? (_extras = new Bundle());
        public static Intent CreateChooser(Intent target, string title) { var i = new Intent(ActionChooser); i.X.Put(ExtraIntent, target); i.X.Put(ExtraTitle, title); return i; }
        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title) => CreateChooser(target, title?.ToString());
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public string[] GetStringArrayExtra(string name) => _extras?.GetRaw(name) as string[];
        public int GetIntExtra(string name, int def) => _extras?.GetInt(name, def) ?? def;
        public long GetLongExtra(string name, long def) => _extras?.GetLong(name, def) ?? def;
        public bool GetBooleanExtra(string name, bool def) => _extras?.GetBoolean(name, def) ?? def;
        public Bundle GetBundleExtra(string name) => _extras?.GetRaw(name) as Bundle;
        public bool HasExtra(string name) => _extras?.ContainsKey(name) == true;
        public Intent PutExtra(string name, string value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, double value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { X.Put(name, value); return this; }
        public Intent PutExtras(Bundle extras) { if (extras != null) foreach (var k in extras.KeySet()) X.Put(k, extras.GetRaw(k)); return this; }
        public Intent PutExtras(Intent src) => PutExtras(src?._extras);
        public void RemoveExtra(string name) => _extras?.Remove(name);
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetClass(Context packageContext, Type type) { ComponentType = type; return this; }
        public Intent SetClassName(string packageName, string className) { Package = packageName; ComponentClassName = className; return this; }
        public Intent SetClassName(Context c, string className) => SetClassName(c.PackageName, className);
        public Intent SetComponent(ComponentName c) => SetClassName(c.PackageName, c.ClassName);
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public override string ToString() => "Intent { " + Platform.Describe(this) + " }";
    }

    public sealed class IntentSender : Java.Lang.Object { internal IntentSender(Intent i) { Intent = i; } internal Intent Intent; }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();
        readonly List<string> _categories = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { _actions.Add(action); }
        public int Priority { get; set; }
        public void AddAction(string action) => _actions.Add(action);
        public void AddCategory(string category) => _categories.Add(category);
        /// <summary>
        /// Only the action is compared, so categories added to the filter and the intent's data
        /// never affect a match, unlike real intent filters.
        /// </summary>
        internal bool Matches(Intent i) => _actions.Contains(i.Action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        internal bool Aborted;
        public bool IsOrderedBroadcast { get; private set; }
        public Result ResultCode { get; set; }
        public string ResultData { get; set; }
        internal void Begin(bool ordered) { IsOrderedBroadcast = ordered; Aborted = false; }
        public abstract void OnReceive(Context context, Intent intent);
        public void InvokeAbortBroadcast() { if (IsOrderedBroadcast) Aborted = true; }
        public void AbortBroadcast() => InvokeAbortBroadcast();
        /// <summary>
        /// The extras are ignored in both overloads, whereas the real receiver keeps them as result
        /// extras.
        /// </summary>
        public void SetResult(Result code, string data, Bundle extras) { ResultCode = code; ResultData = data; }
        public void SetResult(int code, string data, Bundle extras) { ResultCode = (Result)code; ResultData = data; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string Permission { get; set; }
    }

    public interface IDialogInterfaceOnCancelListener : IJavaObject { void OnCancel(IDialogInterface dialog); }
    public interface IDialogInterfaceOnShowListener : IJavaObject { void OnShow(IDialogInterface dialog); }
    public interface IDialogInterfaceOnDismissListener : IJavaObject { void OnDismiss(IDialogInterface dialog); }
    public interface IDialogInterfaceOnClickListener : IJavaObject { void OnClick(IDialogInterface dialog, int which); }

    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }
    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    // Preferences of one name, kept as JSON in <data dir>/shared_prefs/<name>.json.
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> s_open = new Dictionary<string, SharedPreferences>();
        readonly string _file;
        readonly Dictionary<string, object> _map = new Dictionary<string, object>();
        public static SharedPreferences Get(string name)
        {
            var file = Path.Combine(Platform.DataDir ?? Path.Combine(Path.GetTempPath(), "android-data"), "shared_prefs", (name ?? "default") + ".json");
            lock (s_open) { if (!s_open.TryGetValue(file, out var p)) s_open[file] = p = new SharedPreferences(file); return p; }
        }
        SharedPreferences(string file)
        {
            _file = file;
            if (!File.Exists(file)) return;
            // Values are read from a JSON object of strings with the type prefix that Save writes,
            // where real preferences live in XML files.
            foreach (var p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
            {
                var v = p.Value.GetString();
                var s = v.Substring(2);
                _map[p.Name] = v[0] switch { 'i' => (object)int.Parse(s, CultureInfo.InvariantCulture), 'l' => long.Parse(s, CultureInfo.InvariantCulture), 'f' => float.Parse(s, CultureInfo.InvariantCulture), 'b' => s == "True", _ => s };
            }
        }
        public IDictionary<string, object> All { get { lock (_map) return new Dictionary<string, object>(_map); } }
        public bool Contains(string key) { lock (_map) return _map.ContainsKey(key); }
        T Get<T>(string key, T def) { lock (_map) return _map.TryGetValue(key, out var v) && v is T t ? t : def; }
        public string GetString(string key, string defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);
        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            Dictionary<string, string> d;
            lock (_map) d = _map.ToDictionary(k => k.Key, k => (k.Value is int ? "i:" : k.Value is long ? "l:" : k.Value is float ? "f:" : k.Value is bool ? "b:" : "s:") + Convert.ToString(k.Value, CultureInfo.InvariantCulture));
            File.WriteAllText(_file, JsonSerializer.Serialize(d));
        }
        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _p;
            readonly List<Action<Dictionary<string, object>>> _ops = new List<Action<Dictionary<string, object>>>();
            public Editor(SharedPreferences p) { _p = p; }
            ISharedPreferencesEditor Put(string k, object v) { _ops.Add(m => { if (v == null) m.Remove(k); else m[k] = v; }); return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
            public ISharedPreferencesEditor Clear() { _ops.Add(m => m.Clear()); return this; }
            /// <summary>
            /// Edits apply in call order, so PutInt then Clear leaves the file empty; the real
            /// editor always does a Clear first, keeping that put.
            /// </summary>
            public bool Commit() { lock (_p._map) foreach (var op in _ops) op(_p._map); _ops.Clear(); _p.Save(); return true; }
            /// <summary>
            /// Writes the file at once on the calling thread, unlike the real Apply, which commits
            /// in memory and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }

    public class ContentResolver : Java.Lang.Object { internal static readonly ContentResolver Instance = new ContentResolver(); }

    public class ClipData : Java.Lang.Object
    {
        ClipData(string label, string text) { Label = label; Text = text; }
        public string Label { get; }
        internal string Text;
        /// <summary>
        /// Every clip holds exactly one item and any index returns it, whereas the real ClipData
        /// throws for an index out of range.
        /// </summary>
        public int ItemCount => 1;
        public Item GetItemAt(int index) => new Item(Text);
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
        public class Item : Java.Lang.Object { public Item(string text) { Text = text; } public string Text { get; } }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        ClipData _clip;
        public ClipData PrimaryClip { get => _clip; set { _clip = value; Platform.Emit("clipboard", value?.Text); } }
        public bool HasPrimaryClip => _clip != null;
        public string Text { get => _clip?.Text; set => PrimaryClip = ClipData.NewPlainText("text", value); }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = path; Directory.CreateDirectory(path); }
        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        public override string ToString() => AbsolutePath;
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6, SensorPortrait = 7 }
    [Flags] public enum ConfigChanges { Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, FontScale = 0x40000000 }
    [Flags] public enum PackageInfoFlags { Activities = 1, MetaData = 128, MatchDefaultOnly = 65536 }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        public const string FeatureCamera = "android.hardware.camera";
        // Besides the app's own activities the device has a browser, the store, a mail app and a dialer.
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var t = Platform.ResolveComponent(intent, typeof(Activity));
            if (t != null) return new List<ResolveInfo> { Info(Platform.PackageName, t.FullName) };
            var scheme = intent.Data?.Scheme?.ToLowerInvariant();
            var pkg = intent.ComponentClassName != null ? null
                : intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https") ? "com.android.chrome"
                : intent.Action == Intent.ActionView && scheme == "market" ? "com.android.vending"
                : (intent.Action == Intent.ActionSendto || intent.Action == Intent.ActionView) && scheme == "mailto" || intent.Action == Intent.ActionSend ? "com.google.android.gm"
                : intent.Action == Intent.ActionDial || scheme == "tel" ? "com.android.dialer" : null;
            // A Package on the intent that differs from the chosen app empties the result, and the
            // flags are ignored, so MatchDefaultOnly filters nothing, unlike the real
            // PackageManager.
            return pkg == null || intent.Package != null && intent.Package != pkg ? new List<ResolveInfo>() : new List<ResolveInfo> { Info(pkg, pkg + ".Main") };
        }
        static ResolveInfo Info(string pkg, string name) => new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = pkg, Name = name } };
        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => QueryIntentActivities(intent, flags).FirstOrDefault();
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known, so asking about any other one, even a package
            // QueryIntentActivities lists, throws NameNotFoundException.
            if (packageName != Platform.PackageName) throw new NameNotFoundException(packageName);
            var v = Platform.AppAssembly?.GetName().Version;
            // LastUpdateTime stays 0, whereas the platform reports a time no earlier than
            // FirstInstallTime.
            return new PackageInfo { PackageName = packageName, VersionName = v == null ? "1.0" : v.ToString(3), VersionCode = v?.Major ?? 1, FirstInstallTime = InstallTime() };
        }
        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            var meta = new Bundle();
            foreach (var m in Platform.AppAssembly?.GetCustomAttributes(typeof(MetaDataAttribute), false).OfType<MetaDataAttribute>() ?? Enumerable.Empty<MetaDataAttribute>()) meta.PutString(m.Name, m.Value);
            foreach (var m in Platform.ManifestMetaData()) meta.PutString(m.Key, m.Value);
            return new ApplicationInfo { PackageName = packageName, MetaData = meta };
        }
        /// <summary>
        /// Every feature reads as absent, camera included, unlike the real call, which is true for
        /// features the device has.
        /// </summary>
        public bool HasSystemFeature(string name) => false;
        static long InstallTime()
        {
            var f = System.IO.Path.Combine(Platform.DataDir ?? System.IO.Path.GetTempPath(), "installed");
            if (!File.Exists(f)) { Directory.CreateDirectory(System.IO.Path.GetDirectoryName(f)); File.WriteAllText(f, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString()); }
            return long.Parse(File.ReadAllText(f).Trim());
        }
        public class NameNotFoundException : Java.Lang.Exception { public NameNotFoundException(string name) : base(name) { } }
    }
    public class ResolveInfo : Java.Lang.Object { public ActivityInfo ActivityInfo { get; set; } }
    public class PackageItemInfo : Java.Lang.Object { public string PackageName { get; set; } public string Name { get; set; } public Bundle MetaData { get; set; } }
    public class ActivityInfo : PackageItemInfo { }
    public class ApplicationInfo : PackageItemInfo { }
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long FirstInstallTime { get; set; }
        public long LastUpdateTime { get; set; }
    }
}

namespace Android.Content.Res
{
    public enum Access { Unknown = 0, Random = 1, Streaming = 2, Buffer = 3 }
    public class Configuration : Java.Lang.Object { public Java.Util.Locale Locale => Java.Util.Locale.Default; }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();
        public static Resources System => App;
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();
        static ResourceTable R => Platform.Res;
        static Exception NotFound(int id) => new NotFoundException("Resource ID #0x" + id.ToString("x"));
        public string GetString(int id) => R.Value("string", id) ?? throw NotFound(id);
        public string GetString(int id, params Java.Lang.Object[] args) => JavaFormat(GetString(id), args.Select(Java.Lang.Object.Unwrap).ToArray());
        public Java.Lang.ICharSequence GetText(int id) => new Java.Lang.String(GetString(id));
        public string[] GetStringArray(int id) => R.Array(id)?.ToArray() ?? throw NotFound(id);
        public int GetInteger(int id) => int.Parse(R.Value("integer", id) ?? throw NotFound(id), CultureInfo.InvariantCulture);
        public bool GetBoolean(int id) => (R.Value("bool", id) ?? throw NotFound(id)) == "true";
        public Color GetColor(int id) => Color.Parse(R.Value("color", id) ?? throw NotFound(id));
        public Color GetColor(int id, Theme theme) => GetColor(id);
        public float GetDimension(int id) => ParseDimension(R.Value("dimen", id) ?? throw NotFound(id), DisplayMetrics.Density);
        /// <summary>
        /// Math.Round rounds halves to even, so 2.5 pixels gives 2 where the platform gives 3, and
        /// 0.3 gives 0 where the platform keeps any non-zero size at least one pixel.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);
        public Drawable GetDrawable(int id) => new Drawable { Name = R.NameOf(id) ?? throw NotFound(id) };
        public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);
        public int GetIdentifier(string name, string defType, string defPackage) => R.Lookup(defPackage == "android" ? "android:" + defType : defType, name);
        public string GetResourceName(int id) => R.NameOf(id) is string n ? Platform.PackageName + ":" + R.TypeOfId(id) + "/" + n : throw NotFound(id);
        public string GetResourceEntryName(int id) => R.NameOf(id) ?? throw NotFound(id);
        public Stream OpenRawResource(int id) => File.OpenRead(R.FindFile(id) ?? throw NotFound(id));
        public AssetManager Assets => AssetManager.Instance;

        internal static float ParseDimension(string s, float density)
        {
            s = s.Trim();
            int i = 0;
            while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.' || s[i] == '-')) i++;
            float v = float.Parse(s.Substring(0, i), CultureInfo.InvariantCulture);
            var unit = s.Substring(i);
            // sp is scaled by density rather than the scaled density the platform uses; pt gives 2
            // * 160 / 72, about 4.44 pixels each, matching Xdpi 320 / 72; in and mm fall through
            // as raw pixels, so "1in" gives 1 where the platform gives Xdpi.
            return unit == "dp" || unit == "dip" || unit == "sp" ? v * density : unit == "pt" ? v * density * 160f / 72f : v;
        }
        internal static string JavaFormat(string format, object[] args)
        {
            int next = 0;
            // Only %s, %d, %f and %% with an optional n$ index are replaced; width and flags are
            // dropped, so "%5d" of 42 gives "42" where Java pads it, "%.2f" of 3.14159 gives
            // "3.14", and a missing argument prints as empty where Java throws.
            return global::System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?([-0-9.]*)([sdf%])", m =>
            {
                if (m.Groups[3].Value == "%") return "%";
                int idx = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                var a = idx < args.Length ? args[idx] : null;
                return m.Groups[3].Value == "f" && a != null ? Convert.ToDouble(a).ToString("F" + (m.Groups[2].Value.Contains('.') ? m.Groups[2].Value.Split('.')[1] : "6"), CultureInfo.InvariantCulture) : Convert.ToString(a, CultureInfo.InvariantCulture);
            });
        }

        /// <summary>
        /// With no attribute set, every lookup in the returned array misses and callers get their
        /// defaults, unlike a real theme, which supplies styled values.
        /// </summary>
        public class Theme : Java.Lang.Object { public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, attrs); }
        public class NotFoundException : Java.Lang.Exception { public NotFoundException(string message) : base(message) { } }
    }

    // Attribute values of an inflated element, by the index of the attribute in the styleable array.
    public class TypedArray : Java.Lang.Object
    {
        readonly IAttributeSet _set;
        readonly int[] _attrs;
        internal TypedArray(IAttributeSet set, int[] attrs) { _set = set; _attrs = attrs ?? new int[0]; }
        public int IndexCount => _attrs.Length;
        string Raw(int index)
        {
            if (_set == null || index < 0 || index >= _attrs.Length) return null;
            var name = Platform.Res.NameOf(_attrs[index]);
            return name == null ? null : _set.GetAttributeValue(null, name);
        }
        string Resolved(int index) => Platform.Res.Resolve(Raw(index));
        public bool HasValue(int index) => Raw(index) != null;
        public string GetString(int index) => Resolved(index);
        public Java.Lang.ICharSequence GetText(int index) => Resolved(index) is string s ? new Java.Lang.String(s) : null;
        public bool GetBoolean(int index, bool defValue) => Resolved(index) is string s ? s == "true" : defValue;
        public int GetInteger(int index, int defValue) => Resolved(index) is string s && int.TryParse(s, out int v) ? v : defValue;
        public int GetInt(int index, int defValue) => GetInteger(index, defValue);
        public float GetFloat(int index, float defValue) => Resolved(index) is string s && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defValue;
        public float GetDimension(int index, float defValue) => Resolved(index) is string s ? Resources.ParseDimension(s, Resources.App.DisplayMetrics.Density) : defValue;
        /// <summary>
        /// Truncates, so 0.3dp at density 2 gives 0; the platform rounds and keeps any non-zero
        /// size at least one pixel, giving 1.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => Resolved(index) is string s ? (int)Resources.ParseDimension(s, Resources.App.DisplayMetrics.Density) : defValue;
        public Color GetColor(int index, int defValue) => Resolved(index) is string s ? Color.Parse(s) : new Color(defValue);
        public int GetResourceId(int index, int defValue) => Raw(index) is string s && s.StartsWith("@") ? Platform.Res.Lookup(null, s.Substring(1).TrimStart('+')) : defValue;
        public Drawable GetDrawable(int index) => Raw(index) is string s ? new Drawable { Name = s.Substring(s.IndexOf('/') + 1) } : null;
        public void Recycle() { }
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { Colors = colors; }
        internal int[] Colors;
        public int DefaultColor => Colors.Length > 0 ? Colors[Colors.Length - 1] : 0;
        public static ColorStateList ValueOf(Color c) => new ColorStateList(new[] { new int[0] }, new[] { c.ToArgb() });
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
        static string PathOf(string name) => Path.Combine(Platform.AssetsDir ?? "Assets", name.Replace('/', Path.DirectorySeparatorChar));
        public Stream Open(string fileName) => File.OpenRead(PathOf(fileName));
        public Stream Open(string fileName, Access access) => Open(fileName);
        public string[] List(string path) => Directory.Exists(PathOf(path)) ? Directory.GetFileSystemEntries(PathOf(path)).Select(Path.GetFileName).OrderBy(x => x).ToArray() : new string[0];
    }
}

namespace Android.OS
{
    public interface IParcelable : IJavaObject { }
    public interface IBinder : IJavaObject { }
    internal sealed class Binder : Java.Lang.Object, IBinder { }

    public class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        internal object GetRaw(string key) => Map.TryGetValue(key, out var v) ? v : null;
        internal void Put(string key, object value) => Map[key] = value;
        /// <summary>
        /// Returns a copy, so removing from it leaves the bundle unchanged, unlike the live key set
        /// of a real Bundle.
        /// </summary>
        public ICollection<string> KeySet() => Map.Keys.ToList();
        public bool ContainsKey(string key) => Map.ContainsKey(key);
        public void Remove(string key) => Map.Remove(key);
        public int Size() => Map.Count;
        public bool IsEmpty => Map.Count == 0;
        public void Clear() => Map.Clear();
        public Java.Lang.Object Get(string key) => Java.Lang.Object.Wrap(GetRaw(key));
        /// <summary>
        /// An int 5 under the key reads as "5" here, whereas the real Bundle returns null for a
        /// value that is not a string.
        /// </summary>
        public string GetString(string key) => GetRaw(key) is object v ? v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
        public string GetString(string key, string def) => GetString(key) ?? def;
        public int GetInt(string key, int def = 0) => GetRaw(key) is int v ? v : def;
        public long GetLong(string key, long def = 0) => GetRaw(key) is long v ? v : def;
        public bool GetBoolean(string key, bool def = false) => GetRaw(key) is bool v ? v : def;
        public double GetDouble(string key, double def = 0) => GetRaw(key) is double v ? v : def;
        public string[] GetStringArray(string key) => GetRaw(key) as string[];
        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutLong(string key, long value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);
        public void PutStringArray(string key, string[] value) => Put(key, value);
    }
    public class Bundle : BaseBundle, IParcelable
    {
        public Bundle() { }
        public Bundle(Bundle b) { if (b != null) foreach (var kv in b.Map) Map[kv.Key] = kv.Value; }
        public void PutBundle(string key, Bundle value) => Put(key, value);
        public Bundle GetBundle(string key) => GetRaw(key) as Bundle;
        public void PutParcelable(string key, IParcelable value) => Put(key, value);
        public void PutAll(Bundle b) { foreach (var kv in b.Map) Map[kv.Key] = kv.Value; }
    }

    public enum BuildVersionCodes { Base = 1, Honeycomb = 11, HoneycombMr1 = 12, IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29 }
    public static class Build
    {
        public static string Model => "Stand-in Device";
        public static string Manufacturer => "Gardaria";
        public static string Brand => "Gardaria";
        public static string Device => "standin";
        public static string Product => "standin";
        public static string Serial => "0000";
        public static class VERSION
        {
            public static string Release => "9";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
            public static int Sdk => 28;
        }
    }

    public sealed class Looper : Java.Lang.Object
    {
        static readonly Looper s_main = new Looper();
        public static Looper MainLooper => s_main;
        public static Looper MyLooper() => Platform.IsUiThread || Platform.UiThread == null ? s_main : null;
        /// <summary>
        /// Does nothing, so on a worker thread MyLooper stays null even after Prepare, whereas on
        /// the platform Prepare gives that thread its own looper.
        /// </summary>
        public static void Prepare() { }
        /// <summary>
        /// Always null, where the real looper returns the thread it runs on.
        /// </summary>
        public Java.Lang.Thread Thread => null;
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        /// <summary>
        /// The looper is ignored; every handler runs its work through Platform.Post, whereas a real
        /// handler runs on its looper's thread.
        /// </summary>
        public Handler(Looper looper) { }
        public Handler(Action<Message> handler) { _handle = handler; }
        public Handler(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        readonly Action<Message> _handle;
        public Looper Looper => Looper.MainLooper;
        public bool Post(Action action) { Platform.Post(action, 0, this); return true; }
        public bool Post(Java.Lang.IRunnable r) { Platform.Post(r.Run, 0, r); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Platform.Post(action, delayMillis, this); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { Platform.Post(r.Run, delayMillis, r); return true; }
        public void RemoveCallbacks(Java.Lang.IRunnable r) => Platform.RemoveCallbacks(r);
        /// <summary>
        /// The token is ignored and everything posted through this handler is dropped; the real
        /// call removes only entries whose token matches, or all of them for null.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Platform.RemoveCallbacks(this);
        public bool SendMessage(Message m) { Platform.Post(() => HandleMessage(m), 0, this); return true; }
        public bool SendEmptyMessage(int what) => SendMessage(new Message { What = what });
        public bool SendEmptyMessageDelayed(int what, long delay) { Platform.Post(() => HandleMessage(new Message { What = what }), delay, this); return true; }
        /// <summary>
        /// Drops every message and runnable posted through this handler, not just those with this
        /// what, as the real call does.
        /// </summary>
        public void RemoveMessages(int what) => Platform.RemoveCallbacks(this);
        public virtual void HandleMessage(Message msg) => _handle?.Invoke(msg);
        public Message ObtainMessage(int what) => new Message { What = what };
    }
    public class Message : Java.Lang.Object { public int What, Arg1, Arg2; public Java.Lang.Object Obj; }

    public class PowerManager : Java.Lang.Object
    {
        public static PowerManager FromContext(Android.Content.Context c) => (PowerManager)c.GetSystemService(Android.Content.Context.PowerService);
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag) => new WakeLock();
        public bool IsScreenOn => true;
        /// <summary>
        /// Holding is a single flag: two Acquire calls and one Release leave it released, and
        /// Acquire(timeout) never expires, whereas a real reference-counted lock stays held until
        /// released as often as acquired.
        /// </summary>
        public class WakeLock : Java.Lang.Object { public bool IsHeld { get; private set; } public void Acquire() => IsHeld = true; public void Acquire(long timeout) => IsHeld = true; public void Release() => IsHeld = false; }
    }
    [Flags] public enum WakeLockFlags { Partial = 1, ScreenDim = 6, ScreenBright = 10, Full = 26, AcquireCausesWakeup = 0x10000000, OnAfterRelease = 0x20000000 }

    public sealed class StatFs : Java.Lang.Object
    {
        readonly DriveInfo _d;
        public StatFs(string path) { _d = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path ?? "/"))); }
        public long BlockSizeLong => 4096;
        /// <summary>
        /// Block size is fixed at 4096 rather than the file system's own; 10000 free bytes on the
        /// drive give 2 blocks.
        /// </summary>
        public long FreeBlocksLong => _d.AvailableFreeSpace / 4096;
        public long AvailableBlocksLong => FreeBlocksLong;
        public int BlockSize => 4096;
        public int FreeBlocks => (int)Math.Min(int.MaxValue, FreeBlocksLong);
        public int AvailableBlocks => FreeBlocks;
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;
        /// <summary>
        /// The pid is ignored and the process keeps running; the activities on the stack are only
        /// finished, whereas the real call ends the process.
        /// </summary>
        public static void KillProcess(int pid) { Platform.Emit("app", "killed"); foreach (var a in Platform.Stack.ToList()) a.Finish(); }
    }

    public class Vibrator : Java.Lang.Object { public void Vibrate(long ms) => Platform.Emit("vibrate", ms.ToString()); public bool HasVibrator => true; }
    /// <summary>
    /// Both clocks read the same tick count, unlike the platform, where elapsed realtime also
    /// counts deep sleep and uptime does not.
    /// </summary>
    public class SystemClock { public static long ElapsedRealtime() => Environment.TickCount64; public static long UptimeMillis() => Environment.TickCount64; }
    public class AsyncTask : Java.Lang.Object { }
}

namespace Java.Lang
{
    public class Thread : Object
    {
        public Thread(Action run) { _run = run; }
        public Thread(IRunnable r) { _run = r.Run; }
        readonly Action _run;
        /// <summary>
        /// Runs on a thread-pool task, not a new thread, and starting twice runs the body twice
        /// where Java throws; an exception goes to Platform.Crash through Platform.Post.
        /// </summary>
        public void Start() { System.Threading.Tasks.Task.Run(() => { try { _run(); } catch (System.Exception e) { AndroidHost.Platform.Post(() => AndroidHost.Platform.Crash(e)); } }); }
        public static void Sleep(long ms) => System.Threading.Thread.Sleep((int)ms);
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IComparable
    {
        readonly string _s;
        readonly System.Uri _u;
        Uri(string s) { _s = s; System.Uri.TryCreate(s, UriKind.Absolute, out _u); }
        public static Uri Parse(string s) => new Uri(s);
        /// <summary>
        /// The path is not percent-encoded, so a space stays a space, whereas the real FromFile
        /// encodes it as %20.
        /// </summary>
        public static Uri FromFile(Java.IO.File f) => new Uri("file://" + f.AbsolutePath);
        public static string Encode(string s) => System.Uri.EscapeDataString(s ?? "");
        public static string Decode(string s) => System.Uri.UnescapeDataString(s ?? "");
        public static readonly Uri Empty = new Uri("");
        public string Scheme => _u?.Scheme ?? (_s.Contains(':') ? _s.Substring(0, _s.IndexOf(':')) : null);
        public string Host => _u == null || string.IsNullOrEmpty(_u.Host) ? null : _u.Host;
        public int Port => _u?.IsDefaultPort == false ? _u.Port : -1;
        public string Path => _u == null ? null : System.Uri.UnescapeDataString(_u.AbsolutePath);
        public string EncodedPath => _u?.AbsolutePath;
        public string Query => _u == null || _u.Query.Length == 0 ? null : System.Uri.UnescapeDataString(_u.Query.Substring(1));
        public string EncodedQuery => _u == null || _u.Query.Length == 0 ? null : _u.Query.Substring(1);
        public string Fragment => _u == null || _u.Fragment.Length == 0 ? null : _u.Fragment.Substring(1);
        /// <summary>
        /// Left encoded, whereas the real SchemeSpecificPart is decoded; a string with no ':' comes
        /// back whole.
        /// </summary>
        public string SchemeSpecificPart => _s.Substring(_s.IndexOf(':') + 1);
        public IList<string> PathSegments => (Path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
        public string LastPathSegment => PathSegments.LastOrDefault();
        public bool IsAbsolute => Scheme != null;
        public string GetQueryParameter(string key)
        {
            foreach (var p in (EncodedQuery ?? "").Split('&'))
            {
                int eq = p.IndexOf('=');
                if ((eq < 0 ? p : p.Substring(0, eq)) == key) return eq < 0 ? "" : System.Uri.UnescapeDataString(p.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }
        public ICollection<string> QueryParameterNames => (EncodedQuery ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')[0]).ToList();
        public override string ToString() => _s;
        public int CompareTo(object o) => string.CompareOrdinal(_s, o?.ToString());
        public override bool Equals(object o) => o is Uri u && u._s == _s;
        public override int GetHashCode() => _s.GetHashCode();
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Always a connected Wi-Fi network, even when Mobile is asked for, whereas the real
        /// manager reflects the device and gives no active network when offline.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
        public NetworkInfo GetNetworkInfo(ConnectivityType type) => new NetworkInfo();
    }
    public enum ConnectivityType { Mobile = 0, Wifi = 1 }
    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
        public bool IsConnectedOrConnecting => true;
        public bool IsAvailable => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        /// <summary>
        /// These settings ignore the name and default: the scale is always 1 and the id is fixed,
        /// unlike real Settings reads, which return the stored value or the default.
        /// </summary>
        public static class Global { public const string AnimatorDurationScale = "animator_duration_scale"; public static float GetFloat(Android.Content.ContentResolver cr, string name, float def) => 1f; }
        public static class System { public const string AnimatorDurationScale = "animator_duration_scale"; public static float GetFloat(Android.Content.ContentResolver cr, string name, float def) => 1f; }
        public static class Secure { public const string AndroidId = "android_id"; public static string GetString(Android.Content.ContentResolver cr, string name) => "standin0000000000"; }
    }
}

namespace Android.Telephony
{
    [Flags] public enum PhoneStateListenerFlags { None = 0, CallState = 32 }
    public enum CallState { Idle = 0, Ringing = 1, Offhook = 2 }
    public class PhoneStateListener : Java.Lang.Object
    {
        public PhoneStateListener() { }
        public PhoneStateListener(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual void OnCallStateChanged(CallState state, string incomingNumber) { }
    }
    public class TelephonyManager : Java.Lang.Object
    {
        internal readonly List<PhoneStateListener> Listeners = new List<PhoneStateListener>();
        public void Listen(PhoneStateListener l, PhoneStateListenerFlags events) { if (events == PhoneStateListenerFlags.None) Listeners.Remove(l); else Listeners.Add(l); }
        public string DeviceId => "000000000000000";
        public string NetworkOperatorName => "";
        public string SimCountryIso => "us";
    }
}

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
        bool GetAttributeBooleanValue(string namespaceUri, string name, bool defaultValue);
        int GetAttributeIntValue(string namespaceUri, string name, int defaultValue);
        int GetAttributeResourceValue(string namespaceUri, string name, int defaultValue);
        string IdAttribute { get; }
    }
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }
    public static class StateSet { public static readonly int[] WildCard = new int[0]; public static readonly int[] NothingSpecified = new int[0]; }
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A fixed xhdpi screen of 720 by 1280 pixels at density 2, whereas real metrics come from
        /// the device.
        /// </summary>
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
        public int WidthPixels { get; set; } = 720;
        public int HeightPixels { get; set; } = 1280;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xhigh;
        public float Xdpi { get; set; } = 320;
        public float Ydpi { get; set; } = 320;
    }
    public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480 }
    public static class TypedValue
    {
        /// <summary>
        /// Every unit but Px is multiplied by density, so 1 in gives 2 here where the platform
        /// gives Xdpi, 320, and sp ignores the scaled density.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics m) => unit == ComplexUnitType.Px ? value : value * m.Density;
    }
    public static class Log
    {
        /// <summary>
        /// Prints to standard error only when ANDROID_LOGCAT is set, and each call returns 0 where
        /// the real Log returns the bytes written.
        /// </summary>
        static readonly bool s_on = Environment.GetEnvironmentVariable("ANDROID_LOGCAT") != null;
        static int W(string level, string tag, string msg) { if (s_on) Console.Error.WriteLine(level + "/" + tag + ": " + msg); return 0; }
        public static int Debug(string tag, string msg) => W("D", tag, msg);
        public static int Info(string tag, string msg) => W("I", tag, msg);
        public static int Warn(string tag, string msg) => W("W", tag, msg);
        public static int Error(string tag, string msg) => W("E", tag, msg);
        public static int Verbose(string tag, string msg) => W("V", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => W("D", tag, string.Format(format, args));
        public static int Error(string tag, string format, params object[] args) => W("E", tag, string.Format(format, args));
        public static int Info(string tag, string format, params object[] args) => W("I", tag, string.Format(format, args));
        public static int Warn(string tag, string format, params object[] args) => W("W", tag, string.Format(format, args));
    }
}
