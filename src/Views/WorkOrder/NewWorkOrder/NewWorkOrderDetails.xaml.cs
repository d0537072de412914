/*
 * Builds this Xamarin.Forms view from compiled XAML and binds it to the view model the caller
 * supplies.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.WorkOrder.NewWorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewWorkOrderDetails : ContentView
    {
        public NewWorkOrderDetails(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Child controls inherit this view model as their binding context.
            BindingContext = viewModelBase;
        }
    }
}
