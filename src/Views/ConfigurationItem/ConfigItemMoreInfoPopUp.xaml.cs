/*
 * Shows a popup page whose XAML bindings read from a view model built from the configuration item
 * record id given to the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

using iService.Models.ViewModels;

namespace iService.Views.ConfigurationItem
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigItemMoreInfoPopUp : PopupPage
    {
        public ConfigItemMoreInfoPopUp(string configurationItemRecId)
        {
            InitializeComponent();
            BindingContext = new ConfigurationPopUpViewModel(configurationItemRecId);
            // Black at alpha 0.9 leaves the page beneath faintly visible behind the popup.
            BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
