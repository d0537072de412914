/* File Header

    File Name           : CustomerShellViewModel.cs
    Application Name   : iService
    File Type           : C# file
    Created Date        : 23 May 2021

*/

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.ViewCells;
using iService.Models.ViewModels;
using iService.Resources;
using iService.SelfService.Views.Profile;
using iService.Views;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Login = iService.Views.Login;
using Settings = iService.Views.Settings.Settings;

namespace iService.SelfService.Models.ViewModels
{
    /// <summary>
    /// Customer Shell View Model
    /// </summary>
    public class CustomerShellViewModel : ViewModelBase
    {
        /// <summary>
        /// Get Customer Shell View Model
        /// </summary>
        public CustomerShellViewModel()
        {
            // The sender string must equal the message name for the update to run. Raising Avatar
            // makes bindings read it again, which builds a fresh image from the stored avatar
            // bytes.
            MessagingCenter.Subscribe<string>(this, "ProfileImageUpdated", messageSender =>
            {
                if (messageSender == "ProfileImageUpdated")
                {
                    OnPropertyChanged("Avatar");
                }
            });

            // Raising ItemsListView makes the flyout read the list again; each read builds new
            // FlyoutView items with freshly resolved labels, icons and commands.
            MessagingCenter.Subscribe<string>(this, "UpdateAppShell", messageSender =>
            {
                if (messageSender == "UpdateAppShell")
                {
                    OnPropertyChanged("ItemsListView");
                }
            });
        }

        /// <summary>
        /// Close Flyout Command
        /// </summary>
        public ICommand CloseFlyout => new Command(delegate ()
        {
            // This toggles rather than closes, so running it while the flyout is hidden opens it.
            Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
        });

        /// <summary>
        /// Exit Command
        /// </summary>
        public ICommand Exit => new Command(async delegate ()
        {
            // Logout asks for confirmation and detaches both main screens from ItemList. It then
            // drops the shared API and session instances and shows the login page. Any exception
            // is caught and ignored, which leaves the app in whatever state it had reached.
            try
            {
                var result = await new DialogService().ShowConfirmationDialogAsync(AppResources.Logout + "...",
                    AppResources.AreYouSureYouWantToLogOut + "?", AppResources.OK, AppResources.NO);

                // Answering NO leaves the session untouched.
                if (!result)
                {
                    return;
                }
                // Both main screen view models are unsubscribed by their type, so neither receives
                // ItemList messages after logout.
                MessagingCenter.Unsubscribe<List<MainScreenItemModel>>(typeof(MainScreenViewModel), "ItemList");
                MessagingCenter.Unsubscribe<List<MainScreenItemModel>>(typeof(CustomerMainScreenViewModel), "ItemList");

                // Every shared API instance and StaticData are set to null, so none of this
                // session's objects stay reachable through these properties.
                LanneviaServiceApi.Instance = null;
                LanneviaBusinessObjectApi.Instance = null;
                LanneviaCoreApi.Instance = null;
                LanneviaOneStepActionsApi.Instance = null;
                LanneviaSearchesApi.Instance = null;
                LanneviaSecurityApi.Instance = null;
                LanneviaTeamsApi.Instance = null;
                LanneviaUsersApi.Instance = null;
                StaticData.Instance = null;
                // MainPage is replaced through the main thread, as UI changes must be.
                Device.BeginInvokeOnMainThread(delegate ()
                {
                    Application.Current.MainPage = new Login(false);
                });
            }
            catch (Exception)
            {
            }
        });

        /// <summary>
        /// Item Tapped command
        /// </summary>
        public ICommand ItemTapped => new Command<FlyoutView>(ProcessCommand);

        /// <summary>
        /// Customers Avatar
        /// </summary>
        public ImageSource Avatar
        {
            get
            {
                // A null or empty avatar falls back to the bundled placeholder image.
                if (StaticData.Instance.CustomerAvatar != null && StaticData.Instance.CustomerAvatar.Length != 0)
                {
                    // FromStream takes a factory, so each load gets a new MemoryStream over the
                    // stored bytes instead of a stream that has already been read to its end.
                    return ImageSource.FromStream(() => new MemoryStream(StaticData.Instance.CustomerAvatar));
                }

                var image = new ImageResourceExtension() { Source = "Resources.Images.General.no_image.jpg" };
                return image.ProvideValue();
            }
        }

        /// <summary>
        /// Customers First Name
        /// </summary>
        public string FirstName => StaticData.Instance.ActiveCustomer.ReadFieldInformation("FirstName");

        /// <summary>
        /// Flyout list items
        /// </summary>
        public List<FlyoutView> ItemsListView => new List<FlyoutView>
        {
            Approval,
            Incident,
            WorkOrder,
            MyProfile,
            Settings,
            Logout
        };

        /// <summary>
        /// Customers Last Name
        /// </summary>
        public string LastName => StaticData.Instance.ActiveCustomer.ReadFieldInformation("LastName");

        /// <summary>
        /// Runs the tapped flyout item and toggles the flyout
        /// </summary>
        /// <param name="flyOutView"></param>
        private static void ProcessCommand(FlyoutView flyOutView)
        {
            // The command runs only if it allows execution. The flyout is toggled either way, so
            // tapping an item while the flyout is open closes it.
            if (flyOutView.Command.CanExecute(null))
            {
                flyOutView.Command.Execute(null);
            }

            Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
        }

        /// <summary>
        /// Approval Flyout item
        /// </summary>
        public FlyoutView Approval
        {
            get
            {
                // Each read of this property builds a new icon, command and FlyoutView;
                // ItemsListView relies on that to pick up changes when it is raised.
                var image = new SvgImageResourceExtension()
                {
                    Source = "Resources.Images.Menu.approvals.svg"
                };

                // The icon is tinted ImageColorLight in the light theme and ImageColorDarkAlt1 in
                // the dark one. Incident and Logout use the same pair, while MyProfile, Settings
                // and WorkOrder use ImageColorDark for the dark theme.
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                var item = new FlyoutView
                {
                    Label = AppResources.Approvals,
                    ImageSource = image.ProvideValue(),
                    Command = new Command(delegate ()
                    {
                        // Switches the main screen to the approvals list through the shared
                        // StaticData instance.
                        StaticData.Instance.SetMainScreen("Approval", false, true);
                    })
                };

                return item;
            }
        }

        /// <summary>
        /// Incident Flyout item
        /// </summary>
        public FlyoutView Incident
        {
            get
            {
                var image = new SvgImageResourceExtension()
                {
                    Source = "Resources.Images.Menu.incidents.svg"
                };

                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                var item = new FlyoutView
                {
                    Label = AppResources.Incidents,
                    ImageSource = image.ProvideValue(),
                    Command = new Command(delegate ()
                    {
                        // Switches the main screen to the incidents list, as the Approval item
                        // does for approvals.
                        StaticData.Instance.SetMainScreen("Incident", false, true);
                    })
                };

                return item;
            }
        }

        /// <summary>
        /// Logout Flyout item
        /// </summary>
        public FlyoutView Logout
        {
            get
            {
                var image = new SvgImageResourceExtension()
                {
                    Source = "Resources.Images.General.exit.svg"
                };

                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                // Logout reuses the Exit command. ProcessCommand therefore starts the confirmation
                // dialog and toggles the flyout without waiting for the answer, because the async
                // delegate returns at its first await.
                var item = new FlyoutView
                {
                    Label = AppResources.Logout,
                    ImageSource = image.ProvideValue(),
                    Command = Exit
                };

                return item;
            }
        }

        /// <summary>
        /// My Profile Flyout item
        /// </summary>
        public FlyoutView MyProfile
        {
            get
            {
                var image = new SvgImageResourceExtension()
                {
                    Source = "Resources.Images.Menu.profile.svg"
                };

                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);

                var item = new FlyoutView
                {
                    Label = AppResources.MyProfile,
                    ImageSource = image.ProvideValue(),
                    Command = new Command(delegate ()
                    {
                        // A new profile page instance replaces the shell's current item on every
                        // tap.
                        Shell.Current.CurrentItem = new CustomerMyProfile();
                    })
                };

                return item;
            }
        }

        /// <summary>
        /// Settings Flyout item
        /// </summary>
        public FlyoutView Settings
        {
            get
            {
                var image = new SvgImageResourceExtension()
                {
                    Source = "Resources.Images.Menu.settings.svg"
                };

                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);

                var item = new FlyoutView
                {
                    Label = AppResources.Settings,
                    ImageSource = image.ProvideValue(),
                    Command = new Command(delegate ()
                    {
                        // Settings gets the customer variant of its view model, and a new page is
                        // built on every tap.
                        Shell.Current.CurrentItem = new Settings(new CustomerSettingsViewModel());
                    })
                };

                return item;
            }
        }

        /// <summary>
        /// Work Order Flyout item
        /// </summary>
        public FlyoutView WorkOrder
        {
            get
            {
                var image = new SvgImageResourceExtension()
                {
                    Source = "Resources.Images.Menu.workorder.svg"
                };

                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);

                var item = new FlyoutView
                {
                    Label = AppResources.WorkOrder,
                    ImageSource = image.ProvideValue(),
                    Command = new Command(delegate ()
                    {
                        // Switches the main screen to the work order list.
                        StaticData.Instance.SetMainScreen("WorkOrder", false, true);
                    })
                };

                return item;
            }
        }
    }
}
