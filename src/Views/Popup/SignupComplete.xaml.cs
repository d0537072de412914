/*
 * Shows a popup page from compiled XAML and binds its layout to the view model the caller
 * supplies.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using iService.Models.ViewModels;

using Rg.Plugins.Popup.Pages;

using iService.Helpers;

namespace iService.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignupComplete : PopupPage
    {
        public SignupComplete(ViewModelBase viewModelBase)
        {
            InitializeComponent();

            // The XAML bindings of this popup read their values from the caller's view model.
            BindingContext = viewModelBase;
        }
    }
}
