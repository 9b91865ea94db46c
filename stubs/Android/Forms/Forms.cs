// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: sets Xamarin.Forms' platform services
// to the device (main-thread dispatch through the main Looper, timers, assemblies, "Android", phone
// idiom, screen), puts the system resources in DependencyService and registers the app's
// [assembly: Dependency] and [assembly: ExportRenderer] types, as the real one does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Host;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static DeviceInfo _deviceInfo;

        public static bool IsInitialized { get; private set; }

        /// <summary>The context given to the latest Init (the activity).</summary>
        public static Context Context { get; private set; }

        /// <summary>Safe to call on every activity create: services are replaced, registrations repeated.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices(activity);
            // The idiom is always Phone here, whereas Xamarin.Forms sets Tablet on a device whose
            // smallest screen width is 600 dp or more.
            Device.SetIdiom(TargetIdiom.Phone);
            _deviceInfo?.Dispose();
            Device.Info = _deviceInfo = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute), typeof(ExportImageSourceHandlerAttribute) });
            IsInitialized = true;
            Phone.Report("forms", "Xamarin.Forms initialized");
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Xamarin.Forms' view of the device.</summary>
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly Context _context;

        public AndroidPlatformServices(Context context)
        {
            _context = context;
        }

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => Phone.DarkTheme ? OSAppTheme.Dark : OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() =>
            Phone.AppAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null && !a.IsDynamic).Distinct().ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Android's text sizes in dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        /// <summary>The device has no named system colours.</summary>
        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            FormsPlatform.MeasureNative(view, widthConstraint, heightConstraint);

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken);
            // A failed status throws HttpRequestException here. Xamarin.Forms' Android services
            // log a warning and return a null stream instead.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage(Path.Combine(Phone.DataDirectory, "files", ".config", ".isolated-storage"));

        /// <summary>Android apps do not quit themselves; the request is only reported.</summary>
        public void QuitApplication() => Phone.Report("forms", "the app asked to quit (not supported on Android)");

        public void OpenUriAction(Uri uri)
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString()));
            intent.AddFlags(ActivityFlags.NewTask);
            _context.StartActivity(intent);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    Looper.MainLooper.Post(Tick, (long)interval.TotalMilliseconds);
            }
            Looper.MainLooper.Post(Tick, (long)interval.TotalMilliseconds);
        }

        /// <summary>Animation frames on the main loop, every 16 ms while animations run.</summary>
        private sealed class LooperTicker : Ticker
        {
            private bool _enabled;

            protected override void EnableTimer()
            {
                if (_enabled)
                    return;
                _enabled = true;
                Looper.MainLooper.Post(Frame, 16);
            }

            protected override void DisableTimer()
            {
                _enabled = false;
            }

            private void Frame()
            {
                if (!_enabled)
                    return;
                SendSignals();
                if (_enabled)
                    Looper.MainLooper.Post(Frame, 16);
            }
        }

        /// <summary>The app's isolated storage, a folder in its private data.</summary>
        private sealed class AppStorage : IIsolatedStorageFile
        {
            private readonly string _root;

            public AppStorage(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            private string Full(string path) => Path.Combine(_root, path.TrimStart('/', '\\'));

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>The screen, as Xamarin.Forms sees it (in pixels and in dp).</summary>
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo()
        {
            CurrentOrientation = Phone.ScreenLandscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            Phone.ScreenChanged += OnScreenChanged;
        }

        public override Size PixelScreenSize => new Size(Phone.ScreenWidthNow, Phone.ScreenHeightNow);

        public override Size ScaledScreenSize => new Size(Phone.ScreenWidthNow / Phone.ScreenDensity, Phone.ScreenHeightNow / Phone.ScreenDensity);

        public override double ScalingFactor => Phone.ScreenDensity;

        private void OnScreenChanged()
        {
            CurrentOrientation = Phone.ScreenLandscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            OnPropertyChanged(nameof(PixelScreenSize));
            OnPropertyChanged(nameof(ScaledScreenSize));
        }

        protected override void Dispose(bool disposing)
        {
            Phone.ScreenChanged -= OnScreenChanged;
            base.Dispose(disposing);
        }
    }

    /// <summary>Android's text styles, as Xamarin.Forms' Device.Styles asks for them.</summary>
    internal sealed class ResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// The font sizes here are fixed numbers, whereas Xamarin.Forms' Android provider reads
        /// them from the text appearances of the activity's theme.
        /// </summary>
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = TextStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = TextStyle(16);
            resources[Device.Styles.BodyStyleKey] = TextStyle(16);
            resources[Device.Styles.CaptionStyleKey] = TextStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = TextStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14);
            return resources;
        }

        private static Style TextStyle(double size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
            return style;
        }
    }
}
