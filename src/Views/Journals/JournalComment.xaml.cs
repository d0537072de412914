/*
 * Builds a compiled XAML content view and binds it to the view model that the caller passes in.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalComment : ContentView
    {
        public JournalComment(ViewModelBase journalViewModel)
        {
            InitializeComponent();
            // XAML bindings that have no source of their own resolve against this view model.
            BindingContext = journalViewModel;
        }
    }
}
