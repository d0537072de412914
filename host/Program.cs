using System;
using iService.Helpers;
using Xamarin.Forms;

namespace iService.Host
{
    /// <summary>
    /// Does a phone head's part: sets up the platform, creates and starts the App, registers the
    /// device for pushes, and hands each push it is given (a line "push" on standard input) to the
    /// app, and each other line to the question the app asks, until it is stopped.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            HostPlatform.Init();
            HostPlatform.UiThread.Invoke(() =>
            {
                var app = new App();
                app.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage)) ShowPage(app.MainPage);
                };
                ShowPage(app.MainPage);
                app.SendStart();
                new PushNotificationUpdate().SendRegistrationToServer(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "fcm");
            }).Wait();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "push") HostPlatform.UiThread.Invoke(() => new PushNotificationUpdate().ProcessPush()).Wait();
                else HostPlatform.UiThread.Invoke(() => HostPlatform.Answer(line.Trim())).Wait();
            }

            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        private static void ShowPage(Page page)
        {
            HostPlatform.Present(page);
            page.SendAppearing();
            Console.WriteLine("Page: " + page.GetType().FullName);
        }
    }
}
