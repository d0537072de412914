/*
 * Shows a XAML-compiled popup page bound to the caller's view model over a dark backdrop.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace iService.SelfService.Views.Incident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerIncidentClosed : PopupPage
    {
        public CustomerIncidentClosed(iService.Models.ViewModels.ViewModelBase viewModelBase)
        {
            InitializeComponent();
            BindingContext = viewModelBase;
            // Black at 0.9 alpha leaves the page underneath faintly visible.
            BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.9);
        }

    }
}
