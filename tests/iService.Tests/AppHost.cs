using System;
using System.IO;
using System.Linq;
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
        /// <summary>
        /// The company code that points the app at the server stand-in (ISERVICE_TEST_SERVER, else
        /// 127.0.0.1:5000).
        /// </summary>
        public static string Server => Environment.GetEnvironmentVariable("ISERVICE_TEST_SERVER") ?? "127.0.0.1:5000";

        public static string CompanyCode => "DEVELOPMENT" + Server;

        public static string DeviceFolder => Environment.GetEnvironmentVariable("ISERVICE_DEVICE_FOLDER");

        /// <summary>
        /// A new device: an empty device folder, then the App created and started.
        /// </summary>
        public static App Start(Action<string> prepareDevice = null)
        {
            var folder = Path.Combine(Path.GetTempPath(), "iService-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("ISERVICE_DEVICE_FOLDER", folder);
            Environment.SetEnvironmentVariable("ISERVICE_SIGNUP_ENDPOINT", "http://" + Server + "/LanneviaAPI");
            Environment.SetEnvironmentVariable("ISERVICE_ZOHO_URL", "http://" + Server + "/crm/v2");
            prepareDevice?.Invoke(folder);
            // The app keeps one database connection for the process; a new device opens its own.
            Helpers.Sqlite.SqlDbBase.Instance = null;
            HostPlatform.Init();
            // The work that an earlier test left running (its busy popup still up) ends first.
            try
            {
                WaitFor(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any(p => p is Views.Popup.ActivityPopup), 60);
            }
            catch (TimeoutException)
            {
                // A spinner that the app itself never closes is taken away with the other popups.
            }
            // The view models of an earlier app would answer this app's messages.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            App app = null;
            Run(() =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false).Wait();
                app = new App();
                app.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage)) HostPlatform.Present(app.MainPage);
                };
                HostPlatform.Present(app.MainPage);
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
        /// Takes the step and waits for the view model to raise this change, which must come on
        /// the UI thread.
        /// </summary>
        public static void RaisesOnUiThread(System.ComponentModel.INotifyPropertyChanged viewModel, string propertyName, Action step)
        {
            bool? onUiThread = null;
            System.ComponentModel.PropertyChangedEventHandler raised = (sender, e) =>
            {
                if (e.PropertyName == propertyName) onUiThread = HostPlatform.UiThread.IsCurrent;
            };
            Run(() => viewModel.PropertyChanged += raised);
            step();
            WaitFor(() => onUiThread != null);
            Run(() => viewModel.PropertyChanged -= raised);
            Assert.True(onUiThread, propertyName + " was raised off the UI thread");
        }

        /// <summary>
        /// Waits until the condition, read on the UI thread, holds.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!Run(condition))
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("The app did not get there in time: " + Run(Screen));
                Task.Delay(50).Wait();
            }
        }

        /// <summary>
        /// Logs a technician in from the login page, and waits for the shell.
        /// </summary>
        public static App LoginTechnician(string user = "amorgan", string password = "Demo#2025")
        {
            var app = Start(folder => File.WriteAllText(Path.Combine(folder, "preferences.json"), "{\"SignUpCompleted\":true}"));
            Run(() =>
            {
                var login = (Models.ViewModels.LoginViewModel)app.MainPage.BindingContext;
                login.CompanyCode = CompanyCode;
                login.Username = user;
                login.Password = password;
                login.Login.Execute(null);
            });
            WaitFor(() => app.MainPage is Views.AppShell, 120);
            return app;
        }

        /// <summary>
        /// Taps the button with this text on the topmost popup that has one, else on the page.
        /// </summary>
        public static void Tap(string text)
        {
            WaitFor(() =>
            {
                var stack = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;
                for (var i = stack.Count - 1; i >= 0; i--)
                    if (Click(stack[i], text)) return true;
                return Click(Application.Current.MainPage, text);
            });
        }

        private static bool Click(Element element, string text)
        {
            if (element is Button button && button.Text == text)
            {
                ((IButtonController)button).SendClicked();
                return true;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                if (Click(child, text)) return true;
            return false;
        }

        /// <summary>
        /// What the user sees: the main page and the texts of the popups on top of it.
        /// </summary>
        public static string Screen()
        {
            var text = Application.Current.MainPage?.GetType().Name;
            foreach (var popup in Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack)
                text += " | " + popup.GetType().Name + ": " + string.Join(" / ", Texts(popup));
            return text;
        }

        /// <summary>
        /// The texts of the labels and buttons under an element.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> Texts(Element element)
        {
            if (element is Label label && !string.IsNullOrEmpty(label.Text)) yield return label.Text;
            if (element is Button button && !string.IsNullOrEmpty(button.Text)) yield return button.Text;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var text in Texts(child))
                    yield return text;
        }

        /// <summary>
        /// Logs a customer in from the login page in self-service mode, and waits for the shell.
        /// </summary>
        public static App LoginCustomer(string email, string password)
        {
            var app = Start(folder => File.WriteAllText(Path.Combine(folder, "preferences.json"), "{\"SignUpCompleted\":true,\"WorkForceSelected\":1}"));
            Run(() =>
            {
                var login = (Models.ViewModels.LoginViewModel)app.MainPage.BindingContext;
                login.CompanyCode = CompanyCode;
                login.Username = email;
                login.Password = password;
                login.Login.Execute(null);
            });
            // The main screen's first list load shows a spinner that a user waits for.
            WaitFor(() => app.MainPage is Views.AppShell && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0, 120);
            return app;
        }
    }
}
