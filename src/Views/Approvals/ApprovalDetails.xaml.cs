/*
 * Displays approval details in a compiled XAML view bound to the caller's view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iService.Models.ViewModels;

namespace iService.Views.Approvals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApprovalDetails : ContentView
    {
        public ApprovalDetails(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Child elements inherit this context, so the XAML bindings read from it.
            BindingContext = viewModelBase;
        }
    }
}
