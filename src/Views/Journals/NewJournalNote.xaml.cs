/*
 * Popup page that loads its compiled XAML and binds it to the view model the caller passes in.
 */
using iService.Controls;
using iService.Enum;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewJournalNote : PopupPage
    {
        public NewJournalNote(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // The XAML bindings resolve against this view model; a null argument leaves them
            // without a source.
            BindingContext = viewModelBase;
        }
    }
}
