/*
 * Shows a popup whose XAML bindings read from a classification view model built from the given
 * read response, drawn over a dimmed backdrop.
 */
using iService.Connector.Model;
using iService.SelfService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.SelfService.Views.WorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerWorkOrderClassification : PopupPage
    {
        public CustomerWorkOrderClassification(ReadResponse readResponse)
        {
            InitializeComponent();

            BindingContext = new CustomerIncidentClassificationViewModel(readResponse);

            // Black at 90% opacity, so the page beneath stays faintly visible behind the popup.
            BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
