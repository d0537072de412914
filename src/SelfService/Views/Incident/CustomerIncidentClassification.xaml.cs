/*
 * Shows a popup page bound to a view model built from the given read response, over a nearly
 * opaque black backdrop.
 */
using iService.SelfService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.SelfService.Views.Incident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerIncidentClassification : PopupPage
    {
        public CustomerIncidentClassification(Connector.Model.ReadResponse readResponse)
        {
            InitializeComponent();
            BindingContext = new CustomerIncidentClassificationViewModel(readResponse);

            // Black at 0.9 alpha lets the page underneath show through only faintly.
            BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
