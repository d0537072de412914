/*
 * Builds a compiled XAML page and binds it to a new view model, which the page's bindings read
 * from.
 */
using iService.SelfService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.SelfService.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerMyProfile : ContentPage
    {
        public CustomerMyProfile()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            BindingContext = new CustomerMyProfileViewModel();
        }
    }
}
