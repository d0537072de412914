/*
 * Content view whose compiled XAML binds to whatever view model its constructor receives.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalQueueJournal : ContentView
    {
        public JournalQueueJournal(ViewModelBase journalViewModel)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the XAML bindings resolve against this view
            // model.
            this.BindingContext = journalViewModel;
        }
    }
}
