using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Popup
{
    /// <summary>
    /// About page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : PopupPage
    {
        /// <summary>
        /// Construct About page
        /// </summary>
        public About()
        {
            // Must run first: it builds the XAML controls whose bindings (Heading, versions,
            // Close) then resolve against this context.
            InitializeComponent();

            // Every binding in About.xaml, including the close icon's tap command, resolves
            // against this view model.
            this.BindingContext = new AboutViewModel();
        }
    }
}
