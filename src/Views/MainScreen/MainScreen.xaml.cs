/*
 * Xamarin.Forms page with a compiled XAML layout, bound to whichever view model the caller passes
 * in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iService.Models.ViewModels;


namespace iService.Views.MainScreen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainScreen : ContentPage
    {
        public MainScreen(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Bindings declared in the XAML read their values from this view model.
            BindingContext = viewModelBase;
        }
    }
}
