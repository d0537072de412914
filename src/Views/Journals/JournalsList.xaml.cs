/*
 * Shows a popup page bound to whichever view model the caller passes in, drawn over a nearly
 * opaque black backdrop.
 */
using iService.Connector;
using iService.Enum;
using iService.Models.ViewModels;
using iService.Resources;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;
namespace iService.Views.Journals
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalsList : PopupPage
    {       
        public JournalsList(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            BindingContext = viewModelBase;
            // Alpha 0.9 leaves the page underneath faintly visible through the dark overlay.
            BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.9);
        }       
    }
}
