/*
 * Shows a popup whose XAML bindings read from the given task view model, over a nearly opaque
 * black backdrop.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using iService.Models.ViewModels;
using Xamarin.Forms.Xaml;

namespace iService.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParentItemPopup : PopupPage
    {
        public ParentItemPopup(TaskViewModel taskViewModel)
	    {
		    InitializeComponent();
            BindingContext = taskViewModel;
            // An alpha of 0.9 lets a tenth of the page underneath show through.
            BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.9);
        }
    }
}
