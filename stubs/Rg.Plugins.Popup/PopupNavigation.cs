// Stands in for Rg.Plugins.Popup's PopupNavigation (package Rg.Plugins.Popup): keeps the popup
// stack in memory and raises the pages' appearing and disappearing as a phone shows and hides them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Gives the app's single popup stack.
    /// </summary>
    public static class PopupNavigation
    {
        /// <summary>
        /// The popup stack of the app.
        /// </summary>
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        /// <summary>
        /// The popup stack, kept as a list with the topmost page last.
        /// </summary>
        private sealed class PopupStackNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> _stack = new List<PopupPage>();

            /// <summary>
            /// The pages being hidden, with the task that takes each off the stack.
            /// </summary>
            private readonly Dictionary<PopupPage, Task> _hiding = new Dictionary<PopupPage, Task>();

            public IReadOnlyList<PopupPage> PopupStack
            {
                get
                {
                    lock (_stack)
                    {
                        return _stack.ToArray();
                    }
                }
            }

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                lock (_stack)
                {
                    _stack.Add(page);
                }

                // The application is the page's parent while shown, so its resources and
                // theme reach the page's bindings.
                page.Parent = Application.Current;
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage page;
                lock (_stack)
                {
                    if (_stack.Count == 0)
                    {
                        return Task.FromException(new InvalidOperationException("No popup page is shown."));
                    }

                    page = _stack[_stack.Count - 1];
                }

                return RemovePageAsync(page, animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                while (PopupStack.Count > 0)
                {
                    await PopAsync(animate).ConfigureAwait(false);
                }
            }

            /// <summary>
            /// A phone plays the hiding animation before it takes the page off the stack, so until
            /// then the page stays on top and removing it again waits for the same removal.
            /// </summary>
            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                lock (_stack)
                {
                    if (_hiding.TryGetValue(page, out var hiding))
                    {
                        return hiding;
                    }

                    if (!_stack.Contains(page))
                    {
                        return Task.FromException(new InvalidOperationException("The popup page is not shown."));
                    }

                    if (animate)
                    {
                        return _hiding[page] = HideAfterAnimationAsync(page);
                    }
                }

                Hide(page);
                return Task.CompletedTask;
            }

            private async Task HideAfterAnimationAsync(PopupPage page)
            {
                await Task.Yield();
                Hide(page);
            }

            private void Hide(PopupPage page)
            {
                lock (_stack)
                {
                    _stack.Remove(page);
                    _hiding.Remove(page);
                }

                page.SendDisappearing();
                page.Parent = null;
            }
        }
    }
}
