/*
 * Builds a compiled XAML content view for a journal customer request and binds it to the caller's
 * view model.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalCustomerRequest : ContentView
    {
        public JournalCustomerRequest(ViewModelBase journalViewModel)
        {
            InitializeComponent();            
            // Any ViewModelBase subclass is accepted, so the view's bindings resolve against
            // whatever instance is passed.
            BindingContext = journalViewModel;
        }
    }
}
