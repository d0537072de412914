/*
 * Content view whose compiled XAML binds to the view model passed to its constructor.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalRemoteSupportHistory : ContentView
    {
        public JournalRemoteSupportHistory(ViewModelBase journalViewModel)
        {
            InitializeComponent();
            // Set only after InitializeComponent builds the XAML elements, so their bindings
            // resolve against this model.
            this.BindingContext = journalViewModel;
        }
    }
}
