/*
 * Shows a XAML-compiled view bound to whatever view model the caller supplies.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.SelfService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalCustomerRequest : ContentView
    {
        public JournalCustomerRequest(ViewModelBase newCustomerJournalRequestViewModel)
        {
            InitializeComponent();
            // Child elements created from the XAML inherit this binding context.
            BindingContext = newCustomerJournalRequestViewModel;
        }
    }
}
