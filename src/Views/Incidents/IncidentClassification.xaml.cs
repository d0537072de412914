/*
 * Displays an incident's classification by wrapping the given read response in a view model and
 * making that model the data source for this view's compiled XAML bindings.
 */
using iService.Connector.Model;
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Incidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentClassification : ContentView
    {
        public IncidentClassification (ReadResponse readResponse)
        {
            InitializeComponent();
            BindingContext = new IncidentClassificationViewModel(readResponse);
        }
    }
}
