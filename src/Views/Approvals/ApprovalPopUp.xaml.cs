/*
 * Shows a popup page whose XAML binds to the view model the caller passes in, over a dark
 * backdrop.
 */
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Approvals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApprovalPopUp : PopupPage
    {
        public ApprovalPopUp(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            BindingContext = viewModelBase;
            // Black with alpha 0.9 leaves the page underneath faintly visible.
            BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.9);
        }
    }
}
