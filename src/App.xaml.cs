/*
 * Sets up the app when it is constructed: it makes sure a database key is stored, accepts HTTPS
 * certificates only when they have no policy errors, and picks the first page from the sign-up
 * state. It then asks for device permissions on the main thread and applies the saved theme.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Permissions = Xamarin.Essentials.Permissions;

using iService.Helpers;
using iService.Views;
using Login = iService.Views.Login;


namespace iService
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {

        public App()
        {
            // The key is generated once and saved, so later launches reuse the same value.
            if (string.IsNullOrEmpty(Settings.DbKey))
            {
                Settings.DbKey = Guid.NewGuid().ToString();
            }

            InitializeComponent();
            // The callback returns true only when the certificate raised no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            // Users who have not finished sign-up see the intro; everyone else goes straight to
            // login.
            if (!Settings.SignUpCompleted) MainPage = new Intro();
            else MainPage = new Login(true);

            // Each permission request awaits the one before it, so the prompts appear one at a
            // time.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Helpers.Permissions.CheckAndRequestPermissionAsync(new Permissions.StorageWrite());
                await Helpers.Permissions.CheckAndRequestPermissionAsync(new Permissions.StorageRead());
                await Helpers.Permissions.CheckAndRequestPermissionAsync(new Permissions.Camera());
                await Helpers.Permissions.CheckAndRequestPermissionAsync(new Permissions.Flashlight());
                await Helpers.Permissions.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
            });

            // Applies the stored theme choice; "Auto" hands the theme to the device.
            Current.UserAppTheme = Settings.SelectUserAppThem == "Auto"
                ? OSAppTheme.Unspecified
                : (OSAppTheme) System.Enum.Parse(typeof(OSAppTheme), Settings.SelectUserAppThem);
        }

        /// <summary>
        /// These lifecycle hooks are empty.
        /// </summary>
        protected override void OnStart() { }

        protected override void OnSleep() { }

        protected override void OnResume() { }
    }
}
