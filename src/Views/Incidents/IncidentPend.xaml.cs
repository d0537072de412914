/*
 * Shows a compiled XAML content view whose data bindings read from the incident view model
 * supplied at construction.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentPend : ContentView
    {
        public IncidentPend(IncidentViewModel incidentViewModel)
        {
            InitializeComponent();

            // The XAML elements inherit this context, so their bindings resolve against the given
            // view model.
            BindingContext = incidentViewModel;
        }

    }
}
