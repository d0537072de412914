/*
 * Shows the XAML-defined work order details view and binds it to whichever view model the caller
 * passes in.
 */
using iService.Models.ViewModels;
using iService.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace iService.SelfService.Views.WorkOrder.NewWorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerNewWorkOrderDetails : ContentView
    {
        public CustomerNewWorkOrderDetails(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML controls already exist and inherit this
            // view model for their bindings.
            BindingContext = viewModelBase;
        }
    }
}
