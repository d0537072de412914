/*
 * Shows a caller-supplied list in a popup, with each row built from the caller's cell type, and
 * filters it as search text changes. The constructor stores the source list, a return message key
 * and the name of a property to search on. The search handler builds a filtered list on a
 * background task, then puts it into the list view on the main thread. Tapping a row sends the
 * selected item under the message key and closes the popup.
 */
using iService.Helpers;
using iService.Resources;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace iService.Views.Popup
{
    public partial class ListViewPage : ContentView
    {
        private readonly IEnumerable<object> _listView;
        private readonly string _propertyName;
        private readonly string _returnMessage;
        private IEnumerable<object> _newList;

        public ListViewPage(ViewCell viewCell, IEnumerable<object> listView, string returnMessage, string searchProperty = null)
        {
            InitializeComponent();
            BindingContext = this;
            // Each row is a new instance of the passed cell's class; the passed instance itself is
            // not used as a row.
            PickListView.ItemTemplate = new DataTemplate(viewCell.GetType());
            PickListView.ItemsSource = _listView = listView;
            _returnMessage = returnMessage;
            _propertyName = searchProperty;
        }

        private async void PickerListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Subscribers to the caller's message key receive the selected item as the sender.
            MessagingCenter.Send<object>(PickListView.SelectedItem, _returnMessage);
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void Search_OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            _newList = new List<object>();
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    var task = Task.Run(() =>
                    {
                        if (!string.IsNullOrEmpty(e.NewTextValue))
                        {
                            // Matching ignores case: for example, text "ab" keeps an item whose
                            // property reads "CAB". Items without the property, or with a null
                            // value, are dropped.
                            var filtered = _listView
                                .Select(item => new
                                {
                                    item,
                                    result = item.GetType().GetProperty(_propertyName)?.GetValue(item, null)?.ToString()
                                })
                                .Where(p => p.result != null && p.result.ToLower().Contains(e.NewTextValue.ToLower()))
                                .Select(found => found.item)
                                .ToList();
                            _newList = filtered;
                            return;
                        }
                        // Null or empty text restores the full, unfiltered list.
                        _newList = _listView;
                    }, tokenSource.Token);

                    if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                    {
                        tokenSource.Cancel();
                    }
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                // Filtering errors are shown to the user and do not escape the async void handler.
                Display.DisplayMessage(AppResources.FilterError, ex.Message, AppResources.OK);
            }
            finally
            {
                // This runs after an error too, so a failed filter shows the empty list set at the
                // start of the handler.
                Device.BeginInvokeOnMainThread(() =>
                {
                    PickListView.ItemsSource = _newList;
                });
            }
        }
    }
}
