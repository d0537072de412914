/*
 * Binds the page to an IntroPageViewModel. On phones only, it asks through MessagingCenter to
 * prevent landscape when the page appears and to allow it again when the page disappears, so the
 * lock lasts only while this page is shown.
 */
using iService.Controls;
using iService.Models;
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Intro : ContentPage
    {
        public Intro()
        {
            InitializeComponent();

            BindingContext = new IntroPageViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // prevent landscape mode for phones
            if (Device.Idiom == TargetIdiom.Phone)
            {
                MessagingCenter.Send(new OrientationMessage(), "PreventLandscape");
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.Idiom == TargetIdiom.Phone)
            {
                MessagingCenter.Send(new OrientationMessage(), "AllowLandscape");
            }
        }
    }
}
