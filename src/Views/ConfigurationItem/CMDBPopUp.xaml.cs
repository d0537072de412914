/*
 * Shows a popup page whose XAML bindings read from the view model the caller supplies, over a
 * black background at 0.9 alpha.
 */
using iService.Enum;
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.ConfigurationItem
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CMDBPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        public CMDBPopUp(ViewModelBase viewModelBase)
        {
            InitializeComponent();

            // Set after InitializeComponent, so the bindings declared in the XAML resolve against
            // this view model.
            BindingContext = viewModelBase;
            BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
