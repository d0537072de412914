/*
 * Shows one incident by binding this compiled XAML view to the view model passed in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iService.Models.ViewModels;

namespace iService.Views.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentDetails : ContentView
    {
        public IncidentDetails(IncidentViewModel incidentViewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bindings the XAML creates resolve against this
            // view model.
            this.BindingContext = incidentViewModel;
        }
    }
}
