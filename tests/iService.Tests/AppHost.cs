using System;
using System.IO;
using System.Threading.Tasks;
using iService.Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iService.Tests
{
    /// <summary>
    /// Starts the app as the host does, on a fresh device folder, and runs test steps on its UI
    /// thread.
    /// </summary>
    public static class AppHost
    {
        public const string CompanyCode = "DEVELOPMENT127.0.0.1:5000";

        public static string DeviceFolder => Environment.GetEnvironmentVariable("ISERVICE_DEVICE_FOLDER");

        /// <summary>
        /// A new device: an empty device folder, then the App created and started.
        /// </summary>
        public static App Start(Action<string> prepareDevice = null)
        {
            var folder = Path.Combine(Path.GetTempPath(), "iService-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("ISERVICE_DEVICE_FOLDER", folder);
            Environment.SetEnvironmentVariable("ISERVICE_SIGNUP_ENDPOINT", "http://127.0.0.1:5000/LanneviaAPI");
            Environment.SetEnvironmentVariable("ISERVICE_ZOHO_URL", "http://127.0.0.1:5000/crm/v2");
            prepareDevice?.Invoke(folder);
            HostPlatform.Init();
            App app = null;
            Run(() =>
            {
                app = new App();
                app.SendStart();
            });
            return app;
        }

        public static void Run(Action action) => HostPlatform.UiThread.Invoke(action).Wait(TimeSpan.FromMinutes(2));

        public static T Run<T>(Func<T> function)
        {
            T result = default;
            Run(() => { result = function(); });
            return result;
        }

        /// <summary>
        /// Waits until the condition, read on the UI thread, holds.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!Run(condition))
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("The app did not get there in time.");
                Task.Delay(50).Wait();
            }
        }
    }
}
