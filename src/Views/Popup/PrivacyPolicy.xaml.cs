/*
 * Code-behind for a popup page that loads its XAML content and closes itself with an animated pop
 * when its close handler runs.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicy : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PrivacyPolicy()
        {
            InitializeComponent();
        }
        private async void OnClose(object sender, EventArgs e)
        {
            // Passing true animates the removal of the topmost popup from the popup navigation
            // stack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
