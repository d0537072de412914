/*
 * Compiled XAML content view whose bindings read from the work order view model passed to its
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iService.Models.ViewModels;
using System.Runtime.CompilerServices;

namespace iService.Views.WorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderPend : ContentView
    {
        public WorkOrderPend(WorkOrderViewModel workOrderViewModel)
        {
            InitializeComponent();
            // Child elements inherit this binding context, so their XAML bindings read from the
            // given view model.
            BindingContext = workOrderViewModel;
        }
    }
}
