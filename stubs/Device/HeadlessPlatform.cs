// Stand-in for the phone: the renderer-less Xamarin.Forms platform (the part a platform project's
// Forms.Init plays on Android): platform services, device info and system resources. Xamarin.Forms keeps
// these process-wide, so they are set once; main-thread work goes to the loop of the phone running now.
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
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public sealed class HeadlessPlatform : IPlatformServices
    {
        static readonly object gate = new object();
        static bool installed;

        // The loop of the phone running now; main-thread work and timers go there.
        public static MainLoop Loop { get; set; }

        // What the platform shows outside the app (an opened link, a quit); the running phone listens.
        public static Action<string> Notice { get; set; }

        public static void Install()
        {
            lock (gate)
            {
                if (installed)
                    return;
                installed = true;
                Xamarin.Forms.Device.PlatformServices = new HeadlessPlatform();
                Xamarin.Forms.Device.Info = new HeadlessDeviceInfo();
                Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
                Xamarin.Forms.Device.SetFlags(new List<string>());
                DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            }
        }

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public bool IsInvokeRequired
        {
            get
            {
                var loop = Loop;
                return loop != null && !loop.IsLoopThread;
            }
        }

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Loop?.Post(action);

        // Like Android's handler: the callback runs on the main thread after each interval while it returns
        // true; a timer of a phone that is gone stops.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var loop = Loop;
            if (loop == null)
                return;
            Timer timer = null;
            timer = new Timer(_ => loop.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies()
        {
            var seen = new Dictionary<string, Assembly>();
            void Add(Assembly a)
            {
                var name = a.GetName().Name;
                if (seen.ContainsKey(name))
                    return;
                seen[name] = a;
                if (name.StartsWith("System") || name.StartsWith("Microsoft") || name == "netstandard" || name == "mscorlib")
                    return;
                foreach (var r in a.GetReferencedAssemblies())
                {
                    try { Add(Assembly.Load(r)); }
                    catch (Exception) { }
                }
            }
            Add(typeof(HeadlessPlatform).Assembly);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                if (!a.IsDynamic)
                    Add(a);
            return seen.Values.ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        // Android's sizes in dp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var client = new HttpClient();
            var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new FolderStorage(Path.Combine(XFLib.Helpers.Constants.XFLibGlobal.DataFolder, "isolated"));

        public void OpenUriAction(Uri uri) => Notice?.Invoke("opened " + uri);

        public void QuitApplication() => Notice?.Invoke("the app quit");

        // Nothing is drawn, so native views have no size.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        sealed class HeadlessTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                timer?.Dispose();
                timer = new Timer(_ => Loop?.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        sealed class FolderStorage : IIsolatedStorageFile
        {
            readonly string root;
            public FolderStorage(string root) { this.root = root; Directory.CreateDirectory(root); }
            string Full(string path) => Path.Combine(root, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(File.Open(Full(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }
    }

    // A 1080x1920 phone at 3x (360x640 dp), held upright.
    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    // The platform's own styles (Device.Styles keys) that the app's resources may refer to.
    public sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            void Style(string key, double size)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                dictionary[key] = style;
            }
            Style(Xamarin.Forms.Device.Styles.TitleStyleKey, 24);
            Style(Xamarin.Forms.Device.Styles.SubtitleStyleKey, 16);
            Style(Xamarin.Forms.Device.Styles.BodyStyleKey, 16);
            Style(Xamarin.Forms.Device.Styles.CaptionStyleKey, 12);
            Style(Xamarin.Forms.Device.Styles.ListItemTextStyleKey, 16);
            Style(Xamarin.Forms.Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }
}
