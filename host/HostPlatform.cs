// Stands in for a phone head's platform layer (Xamarin.Forms.Platform.Android/iOS): the UI thread,
// timers, named sizes and system resources that Xamarin.Forms asks its platform for, and the app's
// platform interfaces of src/Interfaces, done as a device without a screen can.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using iService.Interfaces;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace iService.Host
{
    /// <summary>
    /// Sets up Xamarin.Forms and the app's platform services, as a phone head does before it
    /// creates the App.
    /// </summary>
    public static class HostPlatform
    {
        public static UiThread UiThread { get; private set; }

        /// <summary>
        /// The buttons of the question (alert or action sheet) the app waits on, and its answer.
        /// </summary>
        private static string[] _buttons;
        private static Action<string> _answer;

        /// <summary>
        /// The device folder of the Xamarin.Essentials stand-in, where the databases are kept too.
        /// </summary>
        public static string DeviceFolder => Environment.GetEnvironmentVariable("ISERVICE_DEVICE_FOLDER") ?? Path.Combine(Path.GetTempPath(), "iService-device");

        public static void Init()
        {
            if (UiThread != null) return;
            UiThread = new UiThread();
            Device.PlatformServices = new PlatformServices(UiThread);
            Device.Info = new HostDeviceInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDatabaseConnection>(new DatabaseConnection());
            DependencyService.RegisterSingleton<IStatusBarPlatformSpecific>(new StatusBar());
            DependencyService.RegisterSingleton<IForceKeyboardDismissalService>(new Keyboard());
            DependencyService.RegisterSingleton<ICloseApplication>(new CloseApplication());
        }

        /// <summary>
        /// Enables the platform of the page the host shows, as a phone's platform does, so that the
        /// app's alerts and action sheets on it come to the host (once), which prints each question
        /// with its buttons and keeps it for Answer.
        /// </summary>
        public static void Present(Page page)
        {
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(UiThread, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(UiThread, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(UiThread, Page.ActionSheetSignalName, (sender, sheet) => Ask(sheet.Title, sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel), sheet.SetResult));
            MessagingCenter.Subscribe<Page, AlertArguments>(UiThread, Page.AlertSignalName, (sender, alert) => Ask(alert.Title + ": " + alert.Message, new[] { alert.Accept, alert.Cancel }, button => alert.SetResult(button == alert.Accept)));
            page.IsPlatformEnabled = true;
        }

        /// <summary>
        /// Answers the question the app waits on with the button this line names, and says whether
        /// it did; other lines are let be.
        /// </summary>
        public static bool Answer(string line)
        {
            if (_buttons == null || !_buttons.Contains(line)) return false;
            _buttons = null;
            _answer(line);
            return true;
        }

        private static void Ask(string question, IEnumerable<string> buttons, Action<string> answer)
        {
            _buttons = buttons.Where(b => b != null).ToArray();
            _answer = answer;
            Console.WriteLine("Question: " + question + " [" + string.Join(" | ", _buttons) + "]");
        }

        private sealed class PlatformServices : IPlatformServices
        {
            private readonly UiThread _uiThread;

            public PlatformServices(UiThread uiThread) => _uiThread = uiThread;

            public bool IsInvokeRequired => !_uiThread.IsCurrent;

            public string RuntimePlatform => "Host";

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => _uiThread.Post(_ => action(), null);

            public Ticker CreateTicker() => new TimerTicker(_uiThread);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", string.Empty);
                }
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small:
                    case NamedSize.Caption: return 12;
                    case NamedSize.Medium:
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Large:
                    case NamedSize.Title: return 20;
                    case NamedSize.Header: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri);

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => File.AppendAllText(Path.Combine(DeviceFolder, "launches.txt"), "OpenUri\t" + uri + Environment.NewLine);

            public void QuitApplication() => Environment.Exit(0);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => _uiThread.Post(__ =>
                {
                    if (!callback()) timer.Dispose();
                }, null), null, interval, interval);
            }
        }

        private sealed class TimerTicker : Ticker
        {
            private readonly UiThread _uiThread;
            private Timer _timer;

            public TimerTicker(UiThread uiThread) => _uiThread = uiThread;

            protected override void EnableTimer() => _timer = new Timer(_ => _uiThread.Post(__ => SendSignals(), null), null, 16, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }

        private sealed class HostDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Opens the named SQLite file in the device folder with the given flags, date storage and
        /// key.
        /// </summary>
        private sealed class DatabaseConnection : IDatabaseConnection
        {
            public SQLiteConnection DbConnection(string dbName, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks, object key)
            {
                Directory.CreateDirectory(DeviceFolder);
                return new SQLiteConnection(new SQLiteConnectionString(Path.Combine(DeviceFolder, dbName), openFlags, storeDateTimeAsTicks, key));
            }
        }

        /// <summary>
        /// There is no status bar: its colour is kept so that it can be read.
        /// </summary>
        private sealed class StatusBar : IStatusBarPlatformSpecific
        {
            public Color Color { get; private set; }

            public void SetStatusBarColor(Color color) => Color = color;
        }

        /// <summary>
        /// There is no on-screen keyboard to hide.
        /// </summary>
        private sealed class Keyboard : IForceKeyboardDismissalService
        {
            public void DismissKeyboard()
            {
            }
        }

        /// <summary>
        /// Closing the app ends the host.
        /// </summary>
        private sealed class CloseApplication : ICloseApplication
        {
            public void CloseApp() => Environment.Exit(0);
        }
    }
}
