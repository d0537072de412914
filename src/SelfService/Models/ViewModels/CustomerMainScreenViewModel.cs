/*
 * Presents the customer's main screen: a list of items, a heading, and a task bar with my-items,
 * team-items and new-item buttons. The list arrives through the "ItemList" messaging subscription.
 * SetScreen then copies the captions, the heading and the visibility of the new-item button from
 * StaticData's current selection object, and resets ShowClosed. Refreshing and the two list
 * buttons all re-request the screen from StaticData. They pass the runtime type name of the
 * selection object and the ShowClosed flag. Tapping an item downloads that record in the
 * background behind an activity popup, then switches the Shell to the page built from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Connector;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Services;
using iService.Resources;
using iService.SelfService.Models.LanneviaBusinessObjects;
using iService.Views.Popup;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerMainScreenViewModel : ViewModelBase
    {
        private List<MainScreenItemModel> _itemsListView;
        private string _myItemsText;
        private string _teamItemsText;
        private string _newItemText;
        private bool _newItemVisible;
        private string _heading;
        private bool _isRefreshing;
        public CustomerMainScreenViewModel()
        {
            // Unsubscribing first keeps this instance registered at most once for "ItemList", so
            // SetScreen cannot run twice for one message.
            MessagingCenter.Unsubscribe<List<MainScreenItemModel>>(this, "ItemList");
            MessagingCenter.Subscribe<List<MainScreenItemModel>>(this, "ItemList", SetScreen);

            // When a selection object already exists, the constructor requests nothing and leaves
            // the list to arrive through the subscription. Otherwise it asks StaticData to build
            // the screen for "Incident" with ShowClosed false.
            if (StaticData.Instance.CustomerSelectLanneviaObjects != null)
                return;

            StaticData.Instance.SetMainScreen("Incident", false, true);
        }

        /// <summary>
        /// The list is replaced whole, not merged. The caption texts and heading come out null when
        /// StaticData holds no selection object.
        /// </summary>
        private void SetScreen(List<MainScreenItemModel> mainScreenItemModels)
        {
            ItemsListView = mainScreenItemModels;

            MyItemsText = StaticData.Instance.CustomerSelectLanneviaObjects?.MyItemsText;
            TeamItemsText = StaticData.Instance.CustomerSelectLanneviaObjects?.TeamItemsText;
            NewItemText = StaticData.Instance.CustomerSelectLanneviaObjects?.NewItemText;
            // When this lookup yields null, NewItemVisible keeps its previous value rather than
            // becoming false.
            if (StaticData.Instance.CustomerSelectLanneviaObjects?.NewItemVisible != null)
                NewItemVisible = (bool)StaticData.Instance.CustomerSelectLanneviaObjects?.NewItemVisible;
            

            Heading = StaticData.Instance.CustomerSelectLanneviaObjects?.MainScreenHeader;

            // Resets the flag so the next refresh starts from the my-items view.
            StaticData.Instance.ShowClosed = false;
        }

        /// <summary>
        /// The expression body builds a new Command on every read of the property. The type name of
        /// the selection object chooses which screen is rebuilt. If that object is null, the
        /// resulting exception is caught and shown as an "Update Error".
        /// </summary>
        public ICommand RefreshCommand =>
        new Command(() =>
        {
            try
            {
                    StaticData.Instance.SetMainScreen(StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name, StaticData.Instance.ShowClosed, true);
                }
            catch (Exception e)
            {
                Display.DisplayMessage("Update Error", e.Message, "OK");
            }
        });

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public List<MainScreenItemModel> ItemsListView
        {
            get => _itemsListView;
            set
            {
                _itemsListView = value;
                OnPropertyChanged("ItemsListView");
            }
        }

        public ICommand ItemTapped => new Command<MainScreenItemModel>(OnItemTapped);

        /// <summary>
        /// Does nothing for a null tap. Otherwise it shows an activity popup and fetches the full
        /// record by BusObId and BusObRecId on a worker thread. The selection object, which must be
        /// a CustomerLanneviaObjects, then builds a page from the record. The page is shown only if
        /// the fetch returned something.
        /// </summary>
        private static async void OnItemTapped(MainScreenItemModel mainScreenItemModel)
        {
            if (mainScreenItemModel == null)
                return;

            // This is assigned inside the worker lambda and read in finally. It stays null when
            // the fetch returns null or throws, and then no navigation happens.
            ContentPage page = null;
            try
            {

                // ConfigureAwait(false) lets the rest of the method continue off the UI thread.
                // This is why the navigation in finally is marshalled back with
                // BeginInvokeOnMainThread.
                await PopupNavigation.Instance.PushAsync(new ActivityPopup()).ConfigureAwait(false);

                using (CancellationTokenSource tokenSource = new CancellationTokenSource())
                {

                    var work = Task.Run((() =>
                    {
                        ActivityPopupViewModel.Instance.Message = $"{AppResources.Downloading} {" "} {mainScreenItemModel.BusObPublicId}";
                        ActivityPopupViewModel.Instance.Progress = $"{AppResources.Downloading} {AppResources.Details}";

                        var x = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(mainScreenItemModel.BusObId, mainScreenItemModel.BusObRecId, true);
                        if (x == null)
                            return;

                        page = (ContentPage)((CustomerLanneviaObjects)StaticData.Instance.CustomerSelectLanneviaObjects).SetUpMainScreen(x);
                    }), tokenSource.Token);

                    // WhenAny over the single work task completes once work does and yields work
                    // itself, so the method returns here, and finally still runs.
                    if (await Task.WhenAny(work).ConfigureAwait(false) == work) return;

                    tokenSource.Cancel();
                    work.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Error", ex.Message, AppResources.OK);
            }
            finally
            {
                if (page != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Shell.Current.CurrentItem = page;
                    });
                }

                // Pops only when a popup is present, so an empty popup stack is not popped.
                if (PopupNavigation.Instance.PopupStack.Any())
                    await PopupNavigation.Instance.PopAsync();
            }
        }

        public string MyItemsText
        {
            get => _myItemsText;
            set
            {
                _myItemsText = value;
                OnPropertyChanged("MyItemsText");
            }
        }

        public string TeamItemsText
        {
            get => _teamItemsText;
            set
            {
                _teamItemsText = value;
                OnPropertyChanged("TeamItemsText");
            }
        }

        public string SearchesText => AppResources.StoredSearches;

        public string NewItemText
        {
            get => _newItemText;
            set
            {
                _newItemText = value;
                OnPropertyChanged("NewItemText");
            }
        }

        public bool NewItemVisible
        {
            get => _newItemVisible;
            set
            {
                _newItemVisible = value;
                OnPropertyChanged("NewItemVisible");
            }
        }

        public string Heading
        {
            get => _heading;
            set
            {
                _heading = value;
                OnPropertyChanged("Heading");
            }
        }

        /// <summary>
        /// Each read builds a new layout with three new buttons. Their labels and the visibility of
        /// the new-item button are bound by property name, so they follow the text and visibility
        /// properties above through the BindingContext the items inherit.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                var myItems = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.General.mylist.svg",
                        ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(() =>
                    {
                        // My items means ShowClosed false, and team items sets it true. Both then
                        // rebuild the screen for the same object type.
                        StaticData.Instance.ShowClosed = false;
                        StaticData.Instance.SetMainScreen(StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name, StaticData.Instance.ShowClosed, true);
                    }),
                };
                myItems.SetBinding(TaskBarItem.LabelProperty, "MyItemsText");

                var teamItems = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.General.teamlist.svg",
                        ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(() =>
                    {
                        StaticData.Instance.ShowClosed = true;
                        StaticData.Instance.SetMainScreen(StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name, StaticData.Instance.ShowClosed, true);
                    })
                };
                teamItems.SetBinding(TaskBarItem.LabelProperty, "TeamItemsText");

                var newItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.General.new.svg",
                        ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(() =>
                    {
                        // The cast throws if the selection object is not a
                        // CustomerLanneviaObjects.
                        Shell.Current.CurrentItem = ((CustomerLanneviaObjects)StaticData.Instance.CustomerSelectLanneviaObjects).New;
                    })
                };
                newItem.SetBinding(TaskBarItem.LabelProperty, "NewItemText");
                newItem.SetBinding(VisualElement.IsVisibleProperty, "NewItemVisible");

                return new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,

                    Children =
                    {
                        myItems,
                        teamItems,
                        newItem
                    }
                };
            }
        }
    }
}
