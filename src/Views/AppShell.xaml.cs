using System;
using System.Runtime.CompilerServices;
using iService.Enum;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views.MainScreen;
using Xamarin.Forms;

namespace iService.Views
{
	public partial class AppShell : Shell
	{
        /// <summary>
        /// The first view model becomes the shell's binding context, and the second builds the
        /// MainScreen page, which is shown first as the current item.
        /// </summary>
        public AppShell(ViewModelBase appShellBase, ViewModelBase mainScreenViewModel)
        {
            InitializeComponent();

            // Keeps shell content inside the iOS safe area, so it stays clear of notches and
            // status bars.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            if (Device.RuntimePlatform == Device.iOS)
                FlyoutBackdrop = new SolidColorBrush(Color.FromRgba(32, 33, 32, 81));

            BindingContext = appShellBase;
            CurrentItem = new MainScreen.MainScreen(mainScreenViewModel);

            // Each size change recomputes the flyout width, then closes the flyout.
            SizeChanged += (e, p) =>
            {
                AppShell_SizeChanged(this, EventArgs.Empty);
                Current.FlyoutIsPresented = false;
            };

        }

        /// <summary>
        /// App shell size changed event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">EventArgs.</param>
        private void AppShell_SizeChanged(object sender, EventArgs e)
        {
            // Only phones resize the flyout; other idioms keep their current flyout width.
            if (Device.Idiom != TargetIdiom.Phone)
                return;

            // Matching the main page's width makes the flyout fill the screen.
            FlyoutWidth = Application.Current.MainPage.Width;
        }
    }
}
