/*
 * Popup page that builds a CustomerListViewModel from the passed id, sets it as the XAML binding
 * context, and shows a dark translucent backdrop.
 */
using iService.Controls;
using iService.Enum;
using iService.Helpers;
using iService.Models.ViewModels;
using iService.Resources;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Customer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerList : PopupPage
    {
        public CustomerList(String id)
        {		
            InitializeComponent();
            BindingContext = new CustomerListViewModel(id);
            // Black at 0.9 alpha mostly hides the page underneath the popup.
            BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
