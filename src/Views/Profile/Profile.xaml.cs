/*
 * Compiled XAML content view whose bindings resolve against the view model passed in by its
 * creator.
 */
using iService.Models.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profile : ContentView
    {
        public Profile(MyProfileViewModel myProfileViewModel)
        {
            this.InitializeComponent();
            // Set after InitializeComponent, so the XAML-declared bindings pick up this model.
            BindingContext = myProfileViewModel;
        }
    }
}
