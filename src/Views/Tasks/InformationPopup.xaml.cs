/*
 * Shows a popup page over a nearly opaque black backdrop, with its XAML bindings reading from the
 * task view model given to the constructor.
 */
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationPopup : PopupPage
    {
        public InformationPopup(TaskViewModel taskViewModel)
        {
            InitializeComponent();
            BindingContext = taskViewModel;
            // Colour components run from 0 to 1, so this is black at 90% opacity, dimming the page
            // underneath.
            BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
