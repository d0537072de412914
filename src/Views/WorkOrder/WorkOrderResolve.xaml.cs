/*
 * Content view whose compiled XAML layout takes its bindings from the work order view model passed
 * to its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.WorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderResolve : ContentView
    {
        public WorkOrderResolve(Models.ViewModels.WorkOrderViewModel workOrderViewModel)
        {
            InitializeComponent();
            // Child elements built by InitializeComponent inherit this binding context.
            BindingContext = workOrderViewModel;
        }
    }
}
