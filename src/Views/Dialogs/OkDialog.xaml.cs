/*
 * Shows a single-button popup that removes itself from the popup stack when its button is tapped,
 * so the service only has to push it.
 */
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OkDialog : Base.DialogBase
    {
        public OkDialog(string header, string message, string ok)
        {
            InitializeComponent();
            _message = message;
            _header = header;
            BtnOk.Text = ok;
            BtnOk.Clicked += (e, p) =>
            {
                // Only the tap that sets the result removes the page; a later tap finds the result
                // already set and returns early.
                if (!Process.TrySetResult(true))
                    return;
                _popupNavigation.RemovePageAsync(this);
            };
        }
    }
}
