/*
 * Shows a popup page whose bound view model is built from the configuration items handed to its
 * constructor.
 */
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace iService.Views.ConfigurationItem
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CMDBPopUpList : PopupPage
    {
        public CMDBPopUpList(List<Models.BusinessObjects.Major.ConfigurationItem> configurations)
        {
            InitializeComponent();

            // The list goes straight to the view model, and this page keeps no reference of its
            // own.
            BindingContext = new CMDBPopUpListViewModel(configurations);
        }
    }
}
