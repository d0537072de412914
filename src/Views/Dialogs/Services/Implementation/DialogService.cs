/*
 * Shows the dialog popups on the shared popup navigation stack. Only the confirmation call waits
 * for an answer, and it then takes the dialog off the stack itself. Info and OK dialogs are pushed
 * and the call returns at once; they close through a background tap or their own button.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;

namespace iService.Views.Dialogs.Services.Implementation
{
    public class DialogService : IDialogService
    {
        private readonly IPopupNavigation _popupNavigation;

        public DialogService()
        {
            _popupNavigation = PopupNavigation.Instance;
        }

        public async Task<bool> ShowConfirmationDialogAsync(string header, string message, string yesButtonText = "Yes", string noButtonText = "No")
        {
            var dialog = new ConfirmationDialog(header, message) { YesButtonText = yesButtonText, NoButtonText = noButtonText };

            await _popupNavigation.PushAsync(dialog);

            var result = await dialog.GetResult();
            // A dialog closed with the cross has already removed itself.
            if (_popupNavigation.PopupStack.Contains(dialog))
                await _popupNavigation.RemovePageAsync(dialog);
            return (bool)result;
        }

        public async Task ShowInformationDialogAsync(string message)
        {
            var dialog = new InfoDialog(message);
            // Returns as soon as the popup is pushed, not when it closes.
            await _popupNavigation.PushAsync(dialog);             
        }

        public async Task CloseOpendDialogsAsync()
        {
            // The check means an empty stack skips PopAllAsync entirely.
            if (_popupNavigation.PopupStack.Any())
                await _popupNavigation.PopAllAsync();
        }

        public async Task ShowOkDialogAsync(string header, string message, string ok)
        {
            var dialog = new OkDialog(header, message, ok);
            await _popupNavigation.PushAsync(dialog);
        }
    }
}
