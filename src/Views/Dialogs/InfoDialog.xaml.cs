/*
 * Shows a message-only popup with no buttons; the service pushes it without waiting, and tapping
 * the background closes it.
 */
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoDialog : Base.DialogBase
    {
        public InfoDialog(string message)
        {
            InitializeComponent();
            _message = message;
            CloseWhenBackgroundIsClicked = true;
        }
    }
}
