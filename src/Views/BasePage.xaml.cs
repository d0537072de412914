using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace iService.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePage : ContentPage
    {
        /// <summary>
        /// Takes the view model that supplies ToolBar, ObjectType, BusObPublicId, SubPage and
        /// TaskBar to the XAML bindings.
        /// </summary>
        public BasePage(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML elements exist before the bindings resolve
            // against the view model.
            this.BindingContext = viewModelBase;
        }
    }
}
