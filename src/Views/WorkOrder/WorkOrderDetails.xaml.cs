/*
 * Shows one work order by binding this compiled XAML view to the view model it is given.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.WorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderDetails : ContentView
    {
        public WorkOrderDetails(WorkOrderViewModel workOrderViewModel)
        {
            InitializeComponent();
            // Child controls inherit this context, so their bindings read from that view model.
            BindingContext = workOrderViewModel;
        }
    }
}
