/*
 * Builds the journal mail-history view from compiled XAML, and the layout's bindings then resolve
 * against the view model passed in.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalMailHistory : ContentView
    {
        public JournalMailHistory(ViewModelBase journalViewModel)
        {
            InitializeComponent();

            BindingContext = journalViewModel;
        }
    }
}
