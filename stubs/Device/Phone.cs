// Stand-in for the phone that hosts the app: the renderer-less Xamarin.Forms platform with its main-thread loop,
// the push services (they hand the app its push handles a moment after start), the dialogs, the screen as text and
// typed touches. Tests use it in-process; Program wraps it in a console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public sealed class PhoneOptions
    {
        // Folder of the app's saved files; default: a folder under the user's local app data.
        public string DataFolder { get; set; }

        // The HTTP proxy that reaches the servers (the Server stand-in); null keeps the process default.
        public Uri ProxyUri { get; set; }

        // The app is opened by tapping a push notification.
        public bool FromNotification { get; set; }
    }

    public sealed partial class Phone : IDisposable
    {
        static readonly object startGate = new object();
        static Phone current;

        readonly MainLoop loop;
        readonly Dialogs dialogs = new Dialogs();
        readonly List<string> notes = new List<string>();
        readonly Timer pushTimer;
        Application app;
        bool disposed;

        Phone(PhoneOptions options)
        {
            loop = new MainLoop(e => Note("[error] " + Describe(e)));
            HeadlessPlatform.Loop = loop;
            HeadlessPlatform.Notice = text => Note("[" + text + "]");

            XFLib.Helpers.Constants.XFLibGlobal.DataFolder = options.DataFolder;
            System.IO.Directory.CreateDirectory(options.DataFolder);
            if (options.ProxyUri != null)
                HttpClient.DefaultProxy = new WebProxy(options.ProxyUri);
            Acr.UserDialogs.UserDialogs.Instance = dialogs;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => dialogs.ShowAlert(arguments));
            lanlaLor.NotificationHelp.LaunchFromNotification = options.FromNotification;
            lanlaLor.Helpers.MainHelper.PSNHandleManager.Items = new XFLib.Models.PSNHandle();

            loop.Post(() =>
            {
                app = new lanlaLor.App();
                EnablePlatform(app.MainPage);
                app.DescendantAdded += (sender, e) => EnablePlatform(e.Element);
                app.ModalPushed += (sender, e) => EnablePlatform(e.Modal);
                app.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        EnablePlatform(app.MainPage);
                };
                app.SendStart();
            });

            // The push services register a moment after start and hand over their handles.
            var handles = PushHandles(options.DataFolder);
            pushTimer = new Timer(_ => loop.Post(() =>
            {
                var items = lanlaLor.Helpers.MainHelper.PSNHandleManager.Items;
                items.Token = handles[0];
                items.HasGooglePlay = true;
                items.BaiduChannelId = handles[1];
                items.BaiduUserId = handles[2];
                lanlaLor.NotificationHelp.Token = handles[0];
                lanlaLor.NotificationHelp.TokenGetTime = DateTime.Now;
            }), null, 1000, Timeout.Infinite);
        }

        // Sets up the platform and starts the app on a new phone; a phone still running stops first.
        public static Phone Start(PhoneOptions options)
        {
            lock (startGate)
            {
                current?.Dispose();
                HeadlessPlatform.Install();
                HttpActivity.Install();
                var resolved = new PhoneOptions
                {
                    DataFolder = options?.DataFolder ?? System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lanlaLor"),
                    ProxyUri = options?.ProxyUri,
                    FromNotification = options?.FromNotification ?? false
                };
                current = new Phone(resolved);
                current.Settle();
                return current;
            }
        }

        // The screen as text.
        public string Screen() => Read().Text;

        // The number of the first numbered element whose line contains the text, or -1.
        public int Find(string text) => Read().Items.FirstOrDefault(i => i.Line.Contains(text))?.Number ?? -1;

        // Waits until the screen shows the text; false when it does not within the time.
        public bool WaitFor(string text, double seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                if (Screen().Contains(text))
                    return true;
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            pushTimer.Dispose();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            loop.Dispose();
            if (HeadlessPlatform.Loop == loop)
                HeadlessPlatform.Loop = null;
            lock (startGate)
                if (current == this)
                    current = null;
        }

        // The page on show, the alerts waiting and the notes (errors), for a watcher that prints the screen when
        // they change.
        internal string ChangeKey() => loop.Invoke(() =>
        {
            var page = ScreenReader.TopPage(app);
            string[] shown;
            lock (notes)
                shown = notes.ToArray();
            return (page == null ? "" : page.GetType().Name + "#" + page.GetHashCode()) + "|" +
                string.Join("|", dialogs.Open.Where(d => !d.IsLoading).Select(d => d.Line).Concat(shown));
        });

        ScreenModel Read() => loop.Invoke(() =>
        {
            string[] shown;
            lock (notes)
                shown = notes.ToArray();
            return ScreenReader.Read(app, dialogs.Open.Select(d => d.Line).Concat(shown));
        });

        // Lets the app settle: the loop idle, no loading message and no request under way for a short while,
        // for at most the given time.
        internal void Settle(int maxMilliseconds = 15000)
        {
            var end = Environment.TickCount64 + maxMilliseconds;
            var quietSince = -1L;
            while (Environment.TickCount64 < end && !loop.IsDisposed)
            {
                var quiet = loop.IsIdleFor(0) && !dialogs.IsLoading && HttpActivity.InFlight == 0;
                var now = Environment.TickCount64;
                if (!quiet)
                    quietSince = -1;
                else if (quietSince < 0)
                    quietSince = now;
                else if (now - quietSince >= 300 && loop.IsIdleFor(300))
                    return;
                Thread.Sleep(20);
            }
        }

        void Note(string line)
        {
            lock (notes)
                notes.Add(line);
        }

        // What a renderer does when it shows an element: a page gets its platform (its DisplayAlert calls go
        // out from then on), a web view loads its source.
        void EnablePlatform(Element element)
        {
            if (element == null)
                return;
            if (element is Page page)
                page.IsPlatformEnabled = true;
            if (element is WebView web)
                Browse(web);
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                EnablePlatform(child);
            if (element is NavigationPage navigation)
                foreach (var p in navigation.Navigation.NavigationStack)
                    EnablePlatform(p);
        }

        static string Describe(Exception e)
        {
            while (e is AggregateException || e is System.Reflection.TargetInvocationException)
            {
                if (e.InnerException == null)
                    break;
                e = e.InnerException;
            }
            return e.GetType().Name + ": " + e.Message;
        }

        // Made-up push handles (FCM token, Baidu channel and user), the same for the same phone (data folder).
        static string[] PushHandles(string dataFolder)
        {
            byte[] hash;
            using (var sha = SHA256.Create())
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(dataFolder));
            var hex = string.Concat(hash.Select(b => b.ToString("x2")));
            var digits = string.Concat(hash.Select(b => (b % 10).ToString()));
            return new[] { "fcm:" + hex, digits.Substring(0, 19), digits.Substring(19, 12) };
        }
    }
}
