/*
 * Xamarin.Forms content view for the customer profile, whose XAML bindings read from the view
 * model passed to its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using iService.Enum;
using iService.Models.ViewModels;

namespace iService.SelfService.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerProfile : ContentView
    {
        public CustomerProfile(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Child elements built by InitializeComponent inherit this binding context.
            BindingContext = viewModelBase;
        }
    }
}
