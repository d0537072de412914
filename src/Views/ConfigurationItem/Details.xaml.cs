/*
 * Displays a configuration item in a compiled XAML view that binds to the view model passed in.
 */
using iService.Models.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.ConfigurationItem
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Details : ContentView
    {
        public Details(ConfigurationItemViewModel configurationItemViewModel)
        {
            InitializeComponent();
            // Child elements inherit this context, so their XAML bindings read from this view
            // model.
            BindingContext = configurationItemViewModel;
        }
    }
}
