/*
 * Displays a customer incident as a Xamarin.Forms view, binding its compiled XAML layout to the
 * view model the caller supplies.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iService.SelfService.Models.ViewModels;

namespace iService.SelfService.Views.Incident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerIncidentDetails : ContentView
    {
        public CustomerIncidentDetails(CustomerIncidentViewModel customerIncidentViewModel)
        {
            InitializeComponent();
            // Bindings in the XAML layout read their values from this view model.
            BindingContext = customerIncidentViewModel;
        }
    }
}
