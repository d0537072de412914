/*
 * Shows a popup page bound to the given view model, over a black backdrop that is nearly opaque.
 */
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.SelfService.Views.WorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerWorkOrderPending : PopupPage
    {
        public CustomerWorkOrderPending(ViewModelBase viewModelBase)
        {
            InitializeComponent();

            BindingContext = viewModelBase;

            // An alpha of 0.9 leaves the page beneath faintly visible through the black overlay.
            BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
