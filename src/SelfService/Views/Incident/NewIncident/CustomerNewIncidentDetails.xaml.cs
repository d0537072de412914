/*
 * Builds a XAML-compiled content view and binds its controls to the view model that the caller
 * supplies.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iService.Models.ViewModels;
using System.Runtime.CompilerServices;

namespace iService.SelfService.Views.Incident.NewIncident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class CustomerNewIncidentDetails : ContentView
    {
        public CustomerNewIncidentDetails(ViewModelBase viewModelBase)
		{
			InitializeComponent ();
            // Bindings declared in the XAML resolve against this object.
            BindingContext = viewModelBase;
        }
	}
}
