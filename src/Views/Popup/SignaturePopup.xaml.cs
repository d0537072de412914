/*
 * Shows a popup page whose XAML bindings resolve against a view model built from the four
 * constructor strings.
 */
using iService.Controls;
using iService.Enum;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePopup : PopupPage
	{
        public SignaturePopup (string busObId, string busObRecId, string busObPublicId, string returnMessage)
		{
			InitializeComponent ();
            // The view model is assigned after InitializeComponent, once the XAML elements exist;
            // the four strings pass straight through in the same order.
            BindingContext = new SignaturePopupViewModel(busObId, busObRecId, busObPublicId, returnMessage);
        }
	}

}
