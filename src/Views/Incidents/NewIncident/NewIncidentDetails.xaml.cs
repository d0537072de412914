/*
 * Code-behind for a compiled XAML view that loads its layout and binds it to a caller-supplied
 * view model.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Incidents.NewIncident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewIncidentDetails : ContentView
    {
        public NewIncidentDetails(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against this object once it is assigned after
            // the layout loads.
            BindingContext = viewModelBase;
        }
    }
}
