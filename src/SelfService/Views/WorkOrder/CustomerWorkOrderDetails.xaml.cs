/*
 * Builds the customer work order details view from compiled XAML and binds it to the supplied work
 * order view model.
 */
using Xamarin.Forms.Xaml;
using iService.SelfService.Models.ViewModels;

namespace iService.SelfService.Views.WorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerWorkOrderDetails
    {
        public CustomerWorkOrderDetails(CustomerWorkOrderViewModel customerWorkOrderViewModel)
        {
            InitializeComponent();

            // Set after InitializeComponent, so the bindings declared in the XAML read their
            // values from this view model.
            BindingContext = customerWorkOrderViewModel;
        }
    }
}
