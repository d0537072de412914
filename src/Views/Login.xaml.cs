/*
 * Code-behind for the login page that binds a LoginViewModel and, on Android only, tints the
 * status bar with the app's ScreenBackground color through a platform service.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;

namespace iService.Views
{
    public partial class Login : ContentPage
    {
		public Login(bool autoLogin)
        {
            InitializeComponent();
            // The page only passes autoLogin through to the view model.
            BindingContext = new LoginViewModel(autoLogin);
            if (Device.RuntimePlatform == "Android")
            {
                // The cast requires the ScreenBackground resource to exist and hold a Color.
                DependencyService.Get<Interfaces.IStatusBarPlatformSpecific>().SetStatusBarColor((Color)Application.Current.Resources["ScreenBackground"]);
            }
        }
        /// <summary>
        /// Does the same setup as the other constructor with autoLogin set to false.
        /// </summary>
        public Login()
        {
            InitializeComponent();
            BindingContext = new LoginViewModel(false);
            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<Interfaces.IStatusBarPlatformSpecific>().SetStatusBarColor((Color)Application.Current.Resources["ScreenBackground"]);
            }
        }
    }
}
