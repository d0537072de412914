/*
 * Drives the app shell's flyout menu and the first-run or post-update database setup. On
 * construction it compares the active user's stored initialization flag, version and build with
 * the running app; on any mismatch it runs a dialog-driven flow that imports the database behind
 * an activity popup. If that flow fails or is declined, it returns to the login page. Menu entries
 * are rebuilt on every property read, each with a theme-colored SVG icon and a command that either
 * switches the main screen through StaticData or sets Shell.Current.CurrentItem. Logout clears the
 * API singletons and StaticData before showing the login page.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Connector;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Database;
using iService.Helpers.Sqlite;
using iService.Models.ViewCells;
using iService.Resources;
using iService.Views;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.Popup;
using iService.Views.Profile;
using iService.Views.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Login = iService.Views.Login;
using Settings = iService.Views.Settings.Settings;

#pragma warning disable 1591

namespace iService.Models.ViewModels
{
    public class ShellViewModel : ViewModelBase
    {
        public ShellViewModel()
        {
            // Any one of three mismatches triggers setup: the database was never initialized, or
            // the stored Version or Build differs from the current one. For example, a stored
            // Version of "1.2" with a current Version of "1.3" qualifies even when
            // DatabaseInitialized is true.
            if (!StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized || StaticData.Instance.ActiveAuthenticatedUser.Version != VersionTracking.CurrentVersion ||
                StaticData.Instance.ActiveAuthenticatedUser.Build != VersionTracking.CurrentBuild)
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    // New install or update
                    var newInstallResult = await CheckNewInstallationAsync().ConfigureAwait(false);
                    // The awaited call uses ConfigureAwait(false), so this code may resume off the
                    // UI thread; replacing MainPage is therefore marshalled back to the main
                    // thread.
                    if (!newInstallResult)
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage = new Login();
                        });
                });

            // Both subscriptions use a string sender and check that it equals the message name, so
            // only sends whose sender is that exact string refresh the bound property.
            MessagingCenter.Subscribe<string>(this, "ProfileImageUpdated", messageSender =>
            {
                // Raising the change makes bindings re-read Avatar, which rebuilds the image from
                // the current ActiveUser.Avatar bytes.
                if (messageSender == "ProfileImageUpdated")
                    OnPropertyChanged(nameof(Avatar));
            });

            MessagingCenter.Subscribe<string>(this, "UpdateAppShell", messageSender =>
            {
                if (messageSender == "UpdateAppShell")
                    OnPropertyChanged(nameof(ItemsListView));
            });
        }

        /// <summary>
        /// Returns true only when the database ends up initialized and matched to the current
        /// version and build. A fresh install asks first, then imports. A successful import stores
        /// the current Version and Build, so the version check below then passes and no second
        /// update prompt appears. A user who is already initialized but has an older version or
        /// build skips to the update prompt, and another import runs.
        /// </summary>
        private static async Task<bool> CheckNewInstallationAsync()
        {
            if (!StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized)
            {
                var result =
                    await
                        new DialogService().ShowConfirmationDialogAsync(AppResources.New_Installation,
                                AppResources.New_InstallationText, AppResources.YES, AppResources.NO)
                            .ConfigureAwait(false);

                // Declining the new-installation dialog leaves every stored flag unchanged, so the
                // constructor's check fires again on the next launch.
                if (!result)
                    return false;

                var dbUpdateResult = await StartDatabaseUpdateAsync();
                if (!dbUpdateResult)
                    return false;
            }

            if (StaticData.Instance.ActiveAuthenticatedUser.Version == VersionTracking.CurrentVersion &&
                StaticData.Instance.ActiveAuthenticatedUser.Build == VersionTracking.CurrentBuild)
                return true;
            var versionResult =
                await
                    new DialogService().ShowConfirmationDialogAsync(AppResources.Application_Update,
                            AppResources.Application_UpdateText,
                            AppResources.YES, AppResources.NO)
                        .ConfigureAwait(false);

            if (!versionResult)
                return false;
            return await StartDatabaseUpdateAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the tapped entry's command with a null parameter, and only if it reports that it
        /// can execute. It then toggles the flyout; since the tap comes from an open flyout, this
        /// closes it.
        /// </summary>
        private static void ProcessCommand(FlyoutView flyoutView)
        {
            if (flyoutView.Command.CanExecute(null))
                flyoutView.Command.Execute(null);
            Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
        }

        /// <summary>
        /// Result stays false unless ImportDatabase.Initialize returns true, and only that value is
        /// returned. Whether the optional initial download ran or succeeded does not change it.
        /// </summary>
        private static async Task<bool> StartDatabaseUpdateAsync()
        {
            var result = false;

            // This popup is pushed before any work starts and is always removed in the finally
            // block, so it is dismissed even when an exception is caught.
            var page = new ActivityPopup();

            // Push progress bar
            await PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);

            // These five table checks run before the try block, so an exception here is not shown
            // by the error dialog below and leaves the popup on screen.
            SqlDbBase.Instance.CheckTable<ReadResponse>();
            SqlDbBase.Instance.CheckTable<RelatedBusinessResponse>();
            SqlDbBase.Instance.CheckTable<BusinessObjectUploadModel>();
            SqlDbBase.Instance.CheckTable<RelatedBusinessObjectUploadModel>();
            SqlDbBase.Instance.CheckTable<AttachmentsModel>();

            try
            {
                using (var cancellationTokenSource = new CancellationTokenSource())
                {
                    // The import runs on a thread-pool thread and writes into the captured result
                    // variable, which is read after the import task is awaited.
                    var task = System.Threading.Tasks.Task.Run(() =>
                    {
                        result = new ImportDatabase().Initialize();
                    }, cancellationTokenSource.Token);

                    // Waits for the import task to finish before moving on to the download
                    // question.
                    if (await System.Threading.Tasks.Task.WhenAny(task).ConfigureAwait(false) != task)
                    {
                        cancellationTokenSource.Cancel();
                        await task.ConfigureAwait(false);
                    }

                    // This question is asked after the import finishes, whatever Initialize
                    // returned.
                    var downloadDataResult =
                        await
                            new DialogService().ShowConfirmationDialogAsync(AppResources.Initial_Download,
                                    AppResources.Initial_DownloadValue,
                                    AppResources.YES, AppResources.NO)
                                .ConfigureAwait(false);


                    if (downloadDataResult)
                    {
                        // Each business object gets the full list count and
                        // ImportDatabase.DbBasicsNumber along with false; the whole loop runs as
                        // one background task.
                        task = System.Threading.Tasks.Task.Run(() =>
                        {
                            // Loop around all the business objects and import the basic data
                            foreach (var businessObject in BusinessObject.List)
                                businessObject.GetObjects(businessObject, BusinessObject.List.Count,
                                    ImportDatabase.DbBasicsNumber, false);
                        }, cancellationTokenSource.Token);

                        if (await System.Threading.Tasks.Task.WhenAny(task).ConfigureAwait(false) != task)
                        {
                            cancellationTokenSource.Cancel();
                            await task.ConfigureAwait(false);
                        }

                        // Awaiting the task directly rethrows any exception from GetObjects, so
                        // the catch block below reports it.
                        await task.ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the import, the download or the dialogs are only displayed, not
                // rethrown. The finally block still runs, and the method returns whatever result
                // holds at that point.
                Helpers.Display.DisplayMessage("Unexpected Error", "A unexpected error has occurred.\n" + ex.Message, "OK");
            }
            finally
            {
                // The initialization flag, version and build are stored and persisted only after a
                // successful import. This is what lets the constructor's check pass on later
                // launches; a failed import leaves them unchanged, so setup is offered again.
                if (result)
                {
                    StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized = true;
                    StaticData.Instance.ActiveAuthenticatedUser.Version = VersionTracking.CurrentVersion;
                    StaticData.Instance.ActiveAuthenticatedUser.Build = VersionTracking.CurrentBuild;
                    new SqlPreSetup().StoreOrUpdateAuthenticatedUser(StaticData.Instance.ActiveAuthenticatedUser);
                }

                // Send the new menu items to the MainPage and UserBOView
                MessagingCenter.Send(StaticData.Instance.UserSelectLanneviaObjects.GetObjectList(true), "ItemList");

                // Pop progress bar
                await PopupNavigation.Instance.RemovePageAsync(page).ConfigureAwait(false);
            }

            // The caller uses false to send the user back to the login page.
            return result;
        }

        /// <summary>
        /// A new Command is created on each read. It toggles the flyout instead of always closing
        /// it.
        /// </summary>
        public ICommand CloseFlyout
        {
            get
            {
                return new Command(() =>
                {
                    Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
                });
            }
        }

        /// <summary>
        /// After the user confirms, the two main-screen ItemList subscriptions are dropped, every
        /// listed API singleton and StaticData are nulled, and only then is the login page
        /// installed. Any exception thrown along the way is swallowed, so a failure part way
        /// through leaves the current page in place.
        /// </summary>
        public ICommand Exit
        {
            get
            {
                return new Command(async () => {
                    try
                    {
                        var result = await new DialogService().ShowConfirmationDialogAsync($"{AppResources.Logout}...", $"{AppResources.AreYouSureYouWantToLogOut}?", AppResources.OK, AppResources.NO);
                        if (!result)
                            return;

                        // Need to unsubscribe
                        MessagingCenter.Unsubscribe<System.Collections.Generic.List<MainScreenItemModel>>(typeof(MainScreenViewModel), "ItemList");
                        // MessagingCenter matches subscribers by reference, so these calls remove
                        // only subscriptions registered with these same Type objects as the
                        // subscriber.
                        MessagingCenter.Unsubscribe<System.Collections.Generic.List<MainScreenItemModel>>(typeof(SelfService.Models.ViewModels.CustomerMainScreenViewModel), "ItemList");

                        //Null out connections with Lannevia serivce
                        LanneviaServiceApi.Instance = null;
                        LanneviaBusinessObjectApi.Instance = null;
                        LanneviaCoreApi.Instance = null;
                        LanneviaOneStepActionsApi.Instance = null;
                        LanneviaSearchesApi.Instance = null;
                        LanneviaSecurityApi.Instance = null;
                        LanneviaTeamsApi.Instance = null;
                        LanneviaUsersApi.Instance = null;
                        //Reset static data
                        StaticData.Instance = null;

                        // Setting MainPage is posted to the main thread because the awaited dialog
                        // may have resumed elsewhere.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage = new Login(false);

                        });
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                });
            }
        }

        /// <summary>
        /// Takes the screen key as the command parameter and passes it to SetMainScreen with the
        /// same false and true arguments the fixed menu entries use, closing the flyout first.
        /// </summary>
        public ICommand ItemSelected
        {
            get
            {
                return new Command<string>((parameter) =>
                {
                    Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
                    StaticData.Instance.SetMainScreen(parameter, false, true);
                });
            }
        }

        /// <summary>
        /// Each read wraps ProcessCommand in a new Command that expects a FlyoutView parameter.
        /// </summary>
        public ICommand ItemTapped { get { return new Command<FlyoutView>(ProcessCommand); } }

        /// <summary>
        /// Uses the user's avatar bytes when the array is non-null and non-empty; otherwise it
        /// falls back to the embedded placeholder image.
        /// </summary>
        public ImageSource Avatar
        {
            get
            {
                var image = StaticData.Instance.ActiveUser.Avatar;

                // The stream factory re-reads ActiveUser.Avatar each time the image source opens a
                // stream, instead of reusing the local variable.
                if (image != null && image.Length > 0)
                    return ImageSource.FromStream(() => new MemoryStream(StaticData.Instance.ActiveUser.Avatar));
                return new ImageResourceExtension { Source = "Resources.Images.General.no_image.jpg" }
                    .ProvideValue();
            }
        }

        public string FirstName => StaticData.Instance.ActiveUser.ReadFieldInformation("FirstName");

        /// <summary>
        /// Builds nine new FlyoutView objects on every read, in the fixed order shown, with Logout
        /// last. The UpdateAppShell message forces this rebuild, which in turn re-reads each
        /// entry's label and icon.
        /// </summary>
        public System.Collections.Generic.List<FlyoutView> ItemsListView
        {
            get {
                var retVal = new System.Collections.Generic.List<FlyoutView>
                {
                    Approval,
                    Incident,
                    Task,
                    WorkOrder,
                    ConfigurationItem,
                    MyProfile,
                    Events,
                    Settings,
                    Logout
                };
                return retVal;
            }
        }

        public string LastName => StaticData.Instance.ActiveUser.ReadFieldInformation("LastName");

        /// <summary>
        /// Each menu entry casts the ImageColorLight and ImageColorDarkAlt1 application resources
        /// to Color, so both keys must exist and hold Color values. The icon uses the first color
        /// in the light theme and the second in the dark theme.
        /// </summary>
        public FlyoutView Approval
        {
            get
            {
                var img = new SvgImageResourceExtension { Source = "Resources.Images.Menu.approvals.svg" };
                img.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                return new FlyoutView { Label = AppResources.Approvals, ImageSource = img.ProvideValue(), Command = new Command(() => {
                    // The string key passed here matches the property name; the same pattern is
                    // used for the Incident, Task, WorkOrder and ConfigurationItem entries.
                    StaticData.Instance.SetMainScreen("Approval", false, true); }) };
            }
        }

        public FlyoutView ConfigurationItem
        {
            get
            {
                var img = new SvgImageResourceExtension { Source = "Resources.Images.Menu.config.svg" };
                img.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                return new FlyoutView { Label = AppResources.ConfigurationItems, ImageSource = img.ProvideValue(), Command = new Command(() => {
                    StaticData.Instance.SetMainScreen("ConfigurationItem", false, true); }) };
            }
        }

        public FlyoutView Events
        {
            get
            {
                var img = new SvgImageResourceExtension { Source = "Resources.Images.Menu.events.svg" };
                img.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                return new FlyoutView { Label = AppResources.Events, ImageSource = img.ProvideValue(), Command = new Command(() => {
                    // Unlike the screen-key entries, this one replaces Shell.Current.CurrentItem
                    // with a newly constructed page on every tap.
                    Shell.Current.CurrentItem = new Views.Event.Event(); }) }; }
        }

        public FlyoutView Incident
        {
            get
            {
                var img = new SvgImageResourceExtension { Source = "Resources.Images.Menu.incidents.svg" };
                img.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                return new FlyoutView { Label = AppResources.Incidents, ImageSource = img.ProvideValue(), Command = new Command(() => {
                    StaticData.Instance.SetMainScreen("Incident", false, true); }) }; }
        }

        public FlyoutView Logout
        {
            get
            {
                var img = new SvgImageResourceExtension { Source = "Resources.Images.General.exit.svg" };
                img.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                // Reuses the Exit command, so tapping this entry shows the same logout
                // confirmation and reset sequence.
                return new FlyoutView { Label = AppResources.Logout, ImageSource = img.ProvideValue(), Command = Exit }; }
        }

        public FlyoutView MyProfile
        {
            get
            {
                var img = new SvgImageResourceExtension { Source = "Resources.Images.Menu.profile.svg" };
                img.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                return new FlyoutView { Label = AppResources.MyProfile, ImageSource = img.ProvideValue(), Command = new Command(() => { Shell.Current.CurrentItem = new MyProfile();
                        }) };
            }
        }

        public FlyoutView Settings
        {
            get
            {
                var img = new SvgImageResourceExtension { Source = "Resources.Images.Menu.settings.svg" };
                img.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                // Each tap constructs a new Settings page with its own new SettingsViewModel.
                return new FlyoutView { Label = AppResources.Settings, ImageSource = img.ProvideValue(), Command = new Command(() => { Shell.Current.CurrentItem = new Settings(new SettingsViewModel()); }) };
            }
        }

        public FlyoutView Task
        {
            get
            {
                var img = new SvgImageResourceExtension { Source = "Resources.Images.Menu.tasks.svg" };
                img.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                return new FlyoutView { Label = AppResources.Tasks, ImageSource = img.ProvideValue(), Command = new Command(() => {
                    StaticData.Instance.SetMainScreen("Task", false, true); }) }; }
        }

        public FlyoutView WorkOrder
        {
            get
            {
                var img = new SvgImageResourceExtension { Source = "Resources.Images.Menu.workorder.svg" };
                img.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDarkAlt1"]);

                return new FlyoutView { Label = AppResources.WorkOrder, ImageSource = img.ProvideValue(), Command = new Command(() => {
                    StaticData.Instance.SetMainScreen("WorkOrder", false, true); }) }; }
        }
    }
}
