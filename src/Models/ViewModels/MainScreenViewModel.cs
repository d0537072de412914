/*
 * Backs the main list screen. The items arrive as a List<MainScreenItemModel> in the
 * MessagingCenter message "ItemList", and SetScreen copies them, together with texts from
 * StaticData.Instance.UserSelectLanneviaObjects, into bindable properties. The constructor
 * subscribes before asking StaticData to build the Incident screen, so the subscription is in
 * place first. TaskBarItems builds a row of buttons whose labels bind to this view model's
 * properties. Tapping a list item or the new button moves the shell to an item supplied by the
 * selected object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Controls;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Database;
using iService.Views;
using iService.Enum;
using Xamarin.Forms;
using AppResources = iService.Resources.AppResources;

namespace iService.Models.ViewModels
{
    public class MainScreenViewModel : ViewModelBase
    {
        private List<MainScreenItemModel> _itemsListView;

        private string _myItemsText;

        private string _teamItemsText;

        private string _newItemText;

        private bool _newItemVisible;

        private string _heading;

        private bool _isRefreshing;

        public MainScreenViewModel()
        {
            MessagingCenter.Unsubscribe<IEnumerable<MainScreenItemModel>>(this, "ItemList");
            MessagingCenter.Subscribe<List<MainScreenItemModel>>(this, "ItemList", SetScreen);

            // The Incident screen is loaded only when no object is selected yet; an existing
            // selection is kept.
            if (StaticData.Instance.UserSelectLanneviaObjects == null)
                StaticData.Instance.SetMainScreen("Incident");
        }

        /// <summary>
        /// Called for each "ItemList" message. Texts and heading become null when nothing is
        /// selected. NewItemVisible changes only when a selection exists and otherwise keeps its
        /// last value.
        /// </summary>
        private void SetScreen(List<MainScreenItemModel> mainScreenItemModels)
        {
            ItemsListView = mainScreenItemModels;

            MyItemsText = StaticData.Instance.UserSelectLanneviaObjects?.MyItemsText;

            TeamItemsText = StaticData.Instance.UserSelectLanneviaObjects?.TeamItemsText;

            NewItemText = StaticData.Instance.UserSelectLanneviaObjects?.NewItemText;

            if (StaticData.Instance.UserSelectLanneviaObjects?.NewItemVisible != null)
                NewItemVisible = StaticData.Instance.UserSelectLanneviaObjects.NewItemVisible;

            Heading = StaticData.Instance.UserSelectLanneviaObjects?.MainScreenHeader;
        }

        /// <summary>
        /// Resets the import progress to 0, then synchronises the selected object through
        /// LanneviaUpload. Any exception is shown as an "Update Error" message, and IsRefreshing
        /// ends false whatever the outcome.
        /// </summary>
        public ICommand RefreshCommand =>
            new Command(async () =>
            {
                try
                {
                    IsRefreshing = false;

                    ImportDatabase.ProgressValue = 0;
                    await new LanneviaUpload().Synchronise(StaticData.Instance.UserSelectLanneviaObjects);
                }
                catch (Exception exception)
                {
                    Display.DisplayMessage("Update Error", exception.Message, "OK");
                }
                finally
                {
                    IsRefreshing = false;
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
                OnPropertyChanged(nameof(ItemsListView));
            }
        }

        /// <summary>
        /// Builds new controls on each read. Every icon is tinted with the ElementBackground colour
        /// resource, which the cast expects to hold a Color. The new-item button uses EndAndExpand,
        /// which pushes it to the right end of the row.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
                TaskBarItem itemslist = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new Helpers.SvgImageResourceExtension
                    {
                        Source = "Resources.Images.General.mylist.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(() =>
                    {
                        // Rebuilds the screen for the selected object's type name; the team button
                        // makes the same call with true as the second argument.
                        StaticData.Instance.SetMainScreen(
                            StaticData.Instance.UserSelectLanneviaObjects.GetType().Name);
                    })
                };

                TaskBarItem teamlist = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new Helpers.SvgImageResourceExtension
                    {
                        Source = "Resources.Images.General.teamlist.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(() =>
                    {
                        StaticData.Instance.SetMainScreen(
                            StaticData.Instance.UserSelectLanneviaObjects.GetType().Name, true);
                    })
                };

                TaskBarItem search = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new Helpers.SvgImageResourceExtension
                    {
                        Source = "Resources.Images.General.search.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(() =>
                    {
                    }),
                    Label = "Stored Searches"
                };

                TaskBarItem newItem = new TaskBarItem
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = new Helpers.SvgImageResourceExtension
                    {
                        Source = "Resources.Images.General.new.svg",
                        ImageColor = (Color) Application.Current.Resources["ElementBackground"]
                    }.ProvideValue(),
                    TapCommand = new Command(() =>
                    {
                        // Switches the shell to the selected object's New item.
                        Shell.Current.CurrentItem = StaticData.Instance.UserSelectLanneviaObjects.New;
                    })
                };

                // These bindings resolve against each item's binding context; the paths are this
                // class's property names, so label and visibility changes follow SetScreen.
                itemslist.SetBinding(TaskBarItem.LabelProperty, nameof(MyItemsText));
                teamlist.SetBinding(TaskBarItem.LabelProperty, nameof(TeamItemsText));
                newItem.SetBinding(TaskBarItem.LabelProperty, nameof(NewItemText));
                newItem.SetBinding(VisualElement.IsVisibleProperty, nameof(NewItemVisible));

                StackLayout stackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                // The order of insertion gives the left-to-right order of the buttons.
                stackLayout.Children.Add(itemslist);
                stackLayout.Children.Add(teamlist);
                stackLayout.Children.Add(search);
                stackLayout.Children.Add(newItem);

                return stackLayout;
            }
        }

        public ICommand ItemTapped =>
            new Command<MainScreenItemModel>(OnItemTapped);

        /// <summary>
        /// Items without a BusObRecId are ignored. Otherwise the selected object builds the item
        /// for that record, and the shell switches to it.
        /// </summary>
        private static void OnItemTapped(MainScreenItemModel mainScreenItemModel)
        {
            var busObRecId = mainScreenItemModel.BusObRecId;

            if (string.IsNullOrEmpty(busObRecId)) return;

            Shell.Current.CurrentItem = StaticData.Instance.UserSelectLanneviaObjects.SetUpMainScreen(busObRecId);
        }

        /// <summary>
        /// A new TaskBar is built on each read and given this view model.
        /// </summary>
        public ContentView MainScreenTaskBar => new TaskBar(this);

        public string MyItemsText
        {
            get => _myItemsText;
            set
            {
                _myItemsText = value;
                OnPropertyChanged(nameof(MyItemsText));
            }
        }

        public string TeamItemsText
        {
            get => _teamItemsText;
            set
            {
                _teamItemsText = value;
                OnPropertyChanged(nameof(TeamItemsText));
            }
        }

        /// <summary>
        /// Comes from fixed resource text, unlike the other labels, which SetScreen fills.
        /// </summary>
        public string SearchesText => AppResources.StoredSearches;

        public string NewItemText
        {
            get => _newItemText;
            set
            {
                _newItemText = value;
                OnPropertyChanged(nameof(NewItemText));
            }
        }

        public bool NewItemVisible
        {
            get => _newItemVisible;
            set
            {
                _newItemVisible = value;
                OnPropertyChanged(nameof(NewItemVisible));
            }
        }

        public string Heading
        {
            get => _heading;
            set
            {
                _heading = value;
                OnPropertyChanged(nameof(Heading));
            }
        }
    }
}
