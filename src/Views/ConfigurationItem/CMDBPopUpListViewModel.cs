/*
 * A popup view model that shows a list of configuration items, filters it by a case-insensitive
 * text search over item property values, and reports the tapped item. The list passed to the
 * constructor is kept unchanged in _configurations, while ItemSource holds what is shown. Search
 * rebuilds ItemSource from the full list each time, so filters never stack. Tapping an item
 * broadcasts it through MessagingCenter and closes the popup.
 */
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Resources;
using iService.Helpers;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace iService.Views.ConfigurationItem
{
    public class CMDBPopUpListViewModel : ViewModelBase
    {
        private bool _searching;

        /// <summary>
        /// Unfiltered list; every search starts from it, and an empty search restores it.
        /// </summary>
        private readonly List<Models.BusinessObjects.Major.ConfigurationItem> _configurations;

        private List<Models.BusinessObjects.Major.ConfigurationItem> _itemSource;

        public CMDBPopUpListViewModel(List<Models.BusinessObjects.Major.ConfigurationItem> configurations)
        {
            // Both fields start as the same list, so the popup first shows every item.
            _itemSource = _configurations = configurations;
        }

        public List<Models.BusinessObjects.Major.ConfigurationItem> ItemSource
        {
            set
            {
                _itemSource = value;
                OnPropertyChanged();
            }
            get
            {
                return _itemSource;
            }
        }

        public ICommand ItemTapped => new Command<Models.BusinessObjects.Major.ConfigurationItem>(OnItemTapped);


        /// <summary>
        /// Subscribers to "ConfigurationSelected" receive the item as the sender, and the popup is
        /// popped after the message is sent.
        /// </summary>
        private static async void OnItemTapped(Models.BusinessObjects.Major.ConfigurationItem configuration)
        {
            MessagingCenter.Send(configuration, "ConfigurationSelected");
            await PopupNavigation.Instance.PopAsync();
        }

        #region Properties

        /// <summary>
        /// Set to true while a search runs so the view can show progress.
        /// </summary>
        public bool Searching
        {
            set
            {
                _searching = value;
                OnPropertyChanged();
            }
            get
            {
                return _searching;
            }
        }

        public string SearchText { get; set; }

        #endregion

        #region Actions

        public ICommand Search => new Command(async () =>
        {
            var result = new List<Models.BusinessObjects.Major.ConfigurationItem>();

            try
            {
                Searching = true;
                using (var tokenSource = new CancellationTokenSource())
                {
                    // The filtering runs on a thread-pool thread rather than the UI thread.
                    var task =  Task.Run(() =>
                    {
                        // With empty text, result stays empty and the finally block restores the
                        // full list.
                        if (string.IsNullOrEmpty(SearchText))
                            return;
                        var properties = typeof(Models.BusinessObjects.Major.ConfigurationItem).GetFilteredProperties();
                        
                        foreach (var configuration in _configurations)
                            result.AddRange(properties.Where(property => property.GetValue(configuration, null)?.ToString().ToLower().Contains(SearchText.ToLower()) == true).Select(property =>  configuration));
                    }, tokenSource.Token);
                    if (await Task.WhenAny(task) == task)
                    {
                        return;
                    }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception exception)
            {
                // Any exception is shown in a message dialog, and the list is still updated in the
                // finally block.
                Display.DisplayMessage(AppResources.LoginError, exception.Message, AppResources.OK);
            }
            finally
            {
                Searching = false;
                // Runs after both success and failure, so Searching is cleared and the view always
                // gets a list.
                ItemSource = string.IsNullOrEmpty(SearchText) ? _configurations : result.Distinct().ToList();
            }
        });

        #endregion
    }
}
