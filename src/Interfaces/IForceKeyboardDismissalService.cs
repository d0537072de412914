/*
 * Declares DismissKeyboard as the single member an implementation must provide.
 */
namespace iService.Interfaces
{
    public interface IForceKeyboardDismissalService
    {
        void DismissKeyboard();
    }
}
