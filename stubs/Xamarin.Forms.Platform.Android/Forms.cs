// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init and the platform
// services Xamarin.Forms asks of it (main thread, timers, named sizes, opening links), the system resources, and
// [assembly: ExportRenderer] registration. The main thread is the stand-in device's UI thread.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Host = AndroidHost.Platform;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            // The idiom is always Phone here, whereas Xamarin.Forms picks Tablet on wide screens.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            if (!Host.ScreenProviders.OfType<FormsScreen>().Any())
                Host.ScreenProviders.Add(new FormsScreen());
            global::Android.Webkit.WebView.ScriptRunner = (web, script) => FormsScreen.RunScript(web, script, 0, true);
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes in this stub; Xamarin.Forms reads them from the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Host.IsUiThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here; Xamarin.Forms follows the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Host.Post(action);

        public Ticker CreateTicker() => new UiTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        /// <summary>
        /// Throws in this stub, where Xamarin.Forms returns application storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("isolated storage");

        // A link opened from the app goes to the device as a VIEW intent.
        public void OpenUriAction(Uri uri)
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString()));
            intent.AddFlags(ActivityFlags.NewTask);
            (Forms.Context ?? global::Android.App.Application.Context).StartActivity(intent);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var ms = (long)Math.Max(1, interval.TotalMilliseconds);
            Action tick = null;
            tick = () => { if (callback()) Host.Post(tick, ms); };
            Host.Post(tick, ms);
        }

        public void QuitApplication() => (Forms.Context as global::Android.App.Activity)?.Finish();

        /// <summary>
        /// Always zero here, while Xamarin.Forms measures the element's native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    // Animation frames come every 16 ms on the UI thread while some animation runs.
    sealed class UiTicker : Ticker
    {
        bool _on;
        protected override void EnableTimer() { if (_on) return; _on = true; Host.Post(Tick, 16); }
        protected override void DisableTimer() => _on = false;
        void Tick() { if (!_on) return; SendSignals(16); if (_on) Host.Post(Tick, 16); }
    }
}
