/*
 * Shows a customer as a compiled XAML view bound to a view model built from a record id and read
 * response.
 */
using iService.Connector.Model;
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Customer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Customer : ContentView
    {
        public Customer(string customerRecId, ReadResponse readResponse)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML elements already exist when their
            // bindings resolve.
            BindingContext = new CustomerViewModel(customerRecId, readResponse);
        }
    }
}
