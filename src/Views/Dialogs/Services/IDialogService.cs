/*
 * Contract for awaitable information, OK and confirmation dialogs, and for closing open ones.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace iService.Views.Dialogs.Services
{
    public interface IDialogService
    {
        Task ShowInformationDialogAsync(string message);

        Task ShowOkDialogAsync(string header, string message, string ok);

        /// <summary>
        /// Returns a bool; the button captions default to Yes and No.
        /// </summary>
        Task<bool> ShowConfirmationDialogAsync(string header, string message, string yesButtonText = "Yes", string noButtonText = "No");

        Task CloseOpendDialogsAsync();
    }
}
