/*
 * Code-behind for a content view with build-time compiled XAML.
 */
namespace iService.Views.Profile
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Stats : ContentView
    {
        public Stats()
        {
            // Builds the child elements declared in the XAML.
            InitializeComponent();
        }
    }
}
