/*
 * Xamarin.Forms view whose XAML-defined controls bind to the incident view model passed to its
 * constructor.
 */
using iService.Models.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentResolve : ContentView
    {
        public IncidentResolve(IncidentViewModel incidentViewModel)
        {                
            InitializeComponent();
            // Child controls without their own binding context inherit this one.
            BindingContext = incidentViewModel;
        }
    }
}
