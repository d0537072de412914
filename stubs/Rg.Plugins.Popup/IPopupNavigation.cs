// Stands in for Rg.Plugins.Popup's IPopupNavigation (package Rg.Plugins.Popup): the popup stack
// the app pushes its popup pages on.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// The stack of popup pages shown above the app, topmost last.
    /// </summary>
    public interface IPopupNavigation
    {
        /// <summary>
        /// The pages shown, bottom first.
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>
        /// Shows the page on top of the stack.
        /// </summary>
        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>
        /// Hides the topmost page.
        /// </summary>
        Task PopAsync(bool animate = true);

        /// <summary>
        /// Hides every page, topmost first.
        /// </summary>
        Task PopAllAsync(bool animate = true);

        /// <summary>
        /// Hides the given page wherever it is in the stack.
        /// </summary>
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}
