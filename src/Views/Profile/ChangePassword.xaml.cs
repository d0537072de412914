/*
 * Shows a compiled XAML page whose bindings use the view model the caller supplies.
 */
using iService.Models;
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword : ContentPage
    {
        public ChangePassword(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Child controls inherit this, so their XAML bindings read from it.
            BindingContext = viewModelBase;
        }
    }
}
