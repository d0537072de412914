/*
 * Code-behind for a compiled XAML page whose controls bind to a new edit-profile view model.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfile : ContentPage
    {
        public EditProfile()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            BindingContext = new EditProfileViewModel();
        }
    }
}
