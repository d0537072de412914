/*
 * Builds the journal history view from its compiled XAML and binds it to the view model the caller
 * passes in.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalHistory : ContentView
    {
        public JournalHistory(ViewModelBase journalViewModel)
        {
            InitializeComponent();

            BindingContext = journalViewModel;
        }
    }
}
