/*
 * Shows a popup page built from its compiled XAML, with its controls bound to whatever view model
 * the caller passes in.
 */
using Xamarin.Forms.Xaml;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Journals : PopupPage
    {
        public Journals(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            BindingContext = viewModelBase;
        }
    }
}
