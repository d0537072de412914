/*
 * Shows a compiled XAML settings page whose bindings read from the view model the caller passes
 * in.
 */
using iService.Models.ViewModels;
using Xamarin.Forms.Xaml;

namespace iService.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : Xamarin.Forms.ContentPage
    {
        public Settings(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the bindings built from the XAML resolve
            // against this view model.
            BindingContext = viewModelBase;
        }
    }
}
