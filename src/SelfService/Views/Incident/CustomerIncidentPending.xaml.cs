/*
 * Shows a popup page bound to a supplied view model, over a nearly opaque black backdrop.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace iService.SelfService.Views.Incident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerIncidentPending : PopupPage
    {
        public CustomerIncidentPending(ViewModelBase viewModelBase)
        {
            InitializeComponent();

            BindingContext = viewModelBase;
            // An alpha of 0.9 mostly hides the page underneath while letting a faint trace show
            // through.
            BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
