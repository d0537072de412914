/*
 * Defines a popup page whose XAML binds to the caller's view model and sits over a mostly opaque
 * black backdrop.
 */
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.SelfService.Views.WorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerWorkOrderClosed : PopupPage
    {
        public CustomerWorkOrderClosed(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            BindingContext = viewModelBase;

            // Alpha 0.9 makes the backdrop 90 percent opaque black, so the page underneath barely
            // shows through.
            BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
