/*
 * Builds the journal note view from its compiled XAML, then makes the given view model the source
 * for the layout's bindings.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalNote : ContentView
    {
        public JournalNote(ViewModelBase journalViewModel)
        {
            InitializeComponent();

            BindingContext = journalViewModel;
        }
    }
}
