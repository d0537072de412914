/*
 * Backs a settings screen that shows a list of maintenance entries, each pairing a caption, a
 * theme-tinted SVG icon and a command to run when tapped. TablesList builds every entry again on
 * each read, so raising its change notification refreshes captions such as the dark-mode label.
 * ItemClicked receives the tapped entry and runs its command. The refresh actions check network
 * access, ask for confirmation, show an activity popup while a worker runs through Task.Run, then
 * remove the popup and show a completion dialog. The clearing actions drop local tables, and the
 * reset action wipes stored credentials, connector singletons and the database before returning to
 * the login page.
 */
namespace iService.Models.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using iService.Connector;
    using iService.Helpers;
    using iService.Helpers.LanneviaConnector;
    using iService.Helpers.Database;
    using static iService.Helpers.Display;
    using iService.Helpers.Sqlite;
    using iService.Resources;
    using iService.Views.Dialogs.Services;
    using iService.Views.Dialogs.Services.Implementation;
    using Xamarin.Essentials;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    using System.Windows.Input;
    using Application = Xamarin.Forms.Application;
    using DialogService = iService.Views.Dialogs.Services.Implementation.DialogService;

    /// <summary>
    /// View model for the settings list; all of its state lives in UiMode and in the static
    /// Settings, StaticData and database singletons it reads and writes.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// SetUiMode runs here so that UiMode already holds a caption the first time the DarkMode
        /// entry is built; without it that caption would be null.
        /// </summary>
        public SettingsViewModel()
        {
            SetUiMode();
        }

        #endregion

        #region Method

        /// <summary>
        /// Maps the stored theme name to the dark-mode caption, for example "Dark" gives "Dark Mode
        /// On"; an unrecognised value leaves UiMode as it was, which is null on the first call.
        /// </summary>
        private void SetUiMode()
        {
            switch (Settings.SelectUserAppThem)
            {
                case "Light":
                    UiMode = "Dark Mode Off";
                    break;
                case "Dark":
                    UiMode = "Dark Mode On";
                    break;
                case "Auto":
                    UiMode = "Dark Mode Auto";
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Property

        /// <summary>
        /// A plain auto-property that raises no change notification itself; the dark-mode row
        /// changes on screen only because SetDarkMode raises the notification for TablesList after
        /// updating this value.
        /// </summary>
        public string UiMode { get; set; }

        /// <summary>
        /// Expression-bodied, so every read creates a new list and calls each entry getter again,
        /// which builds new icons and new commands; the order of this initializer is the order the
        /// rows are shown in.
        /// </summary>
        public List<DatabaseMaintenanceModel> TablesList =>
            new()
            {
                LookUpTable, Users, Customers, ConfigItems, DarkMode, ClearUploadDatabase, ClearWorkItems, Reset, About
            };

        /// <summary>
        /// Each entry getter follows the same steps: load an embedded SVG, bind its
        /// ImageColorProperty to the ImageColorLight or ImageColorDark resource according to the
        /// active theme, then wrap the caption, image and command in a new model. Both resource
        /// keys must exist and hold Color values for the casts to succeed.
        /// </summary>
        private DatabaseMaintenanceModel LookUpTable
        {
            get
            {
                // The Source is an embedded resource path, so a renamed or moved SVG file must be
                // changed here as well.
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.lookuptable.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                // ProvideValue is called after the theme colour binding has been set on the
                // extension.
                return new()
                {
                    Tables = AppResources.UpdateDatabase,
                    TableImage = image.ProvideValue(),
                    Command = new Command(async () => { await UpdateDatabase(); })
                };
            }
        }

        /// <summary>
        /// Users entry; its command runs UpdateUsersAndTeams, which downloads user and team data
        /// behind a confirmation dialog.
        /// </summary>
        private DatabaseMaintenanceModel Users
        {
            get
            {
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.users.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                return new()
                {
                    Tables = "Update Users",
                    TableImage = image.ProvideValue(),
                    Command = new Command(async () => { await UpdateUsersAndTeams(); })
                };
            }
        }

        /// <summary>
        /// Customers entry; its command runs UpdateCustomers behind a network check and a
        /// confirmation dialog.
        /// </summary>
        private DatabaseMaintenanceModel Customers
        {
            get
            {
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.customers.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                return new()
                {
                    Tables = "Update Customers",
                    TableImage = image.ProvideValue(),
                    Command = new Command(async () => { await UpdateCustomers(); })
                };
            }
        }

        /// <summary>
        /// Configuration items entry; its command runs the static UpdateConfigurationItems.
        /// </summary>
        private DatabaseMaintenanceModel ConfigItems
        {
            get
            {
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.config.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                return new()
                {
                    Tables = "Update Configuration Items",
                    TableImage = image.ProvideValue(),
                    Command = new Command(async () => { await UpdateConfigurationItems(); })
                };
            }
        }

        /// <summary>
        /// Language entry; its command only shows the under-construction message.
        /// </summary>
        private DatabaseMaintenanceModel Language
        {
            get
            {
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.language.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                return new()
                {
                    Tables = "Language",
                    TableImage = image.ProvideValue(),
                    Command = new Command(UnderConstruction)
                };
            }
        }

        /// <summary>
        /// The caption is read from UiMode at the moment TablesList is evaluated, for example "Dark
        /// Mode Auto" when the stored theme is "Auto".
        /// </summary>
        private DatabaseMaintenanceModel DarkMode
        {
            get
            {
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.darkmode.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                // Because the caption comes from UiMode and not from a resource, this row changes
                // text after each SetDarkMode call once TablesList is read again.
                return new()
                {
                    Tables = UiMode,
                    TableImage = image.ProvideValue(),
                    Command = new Command(SetDarkMode)
                };
            }
        }

        /// <summary>
        /// Clear upload entry; its command asks for confirmation and then drops the upload table.
        /// </summary>
        private DatabaseMaintenanceModel ClearUploadDatabase
        {
            get
            {
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.upload.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                return new()
                {
                    Tables = "Clear Upload Table",
                    TableImage = image.ProvideValue(),
                    Command = new Command(async ()=> { await ClearUploadTable(); })
                };
            }
        }

        /// <summary>
        /// Clear work items entry; its command drops the two tables that hold read and related
        /// business responses.
        /// </summary>
        private DatabaseMaintenanceModel ClearWorkItems
        {
            get
            {
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.download.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                return new()
                {
                    Tables = "Clear Work Items Table",
                    TableImage = image.ProvideValue(),
                    Command = new Command(async ()=> { await ClearWorkItemsTable(); })
                };
            }
        }

        /// <summary>
        /// System reset entry; its command runs ResetDatabase, which ends by replacing the main
        /// page with the login page.
        /// </summary>
        private DatabaseMaintenanceModel Reset
        {
            get
            {
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.reset.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                return new()
                {
                    Tables = "System Reset",
                    TableImage = image.ProvideValue(),
                    Command = new Command(async ()=> { await ResetDatabase(); })
                };
            }
        }

        /// <summary>
        /// About entry; its command pushes a new About popup onto the popup stack each time it is
        /// tapped.
        /// </summary>
        private DatabaseMaintenanceModel About
        {
            get
            {
                var image = new SvgImageResourceExtension { Source = "Resources.Images.Settings.about.svg" };
                image.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);
                return new()
                {
                    Tables = "About",
                    TableImage = image.ProvideValue(),
                    Command =  new Command( async ()=> { await PopupNavigation.Instance.PushAsync(new iService.Views.Popup.About()); })
                };
            }
        }

        /// <summary>
        /// A new command is built on each read; it expects the tapped DatabaseMaintenanceModel as
        /// its parameter and runs that entry's own command with a null parameter, so a null
        /// parameter would throw inside the lambda.
        /// </summary>
        public ICommand ItemClicked
        {
            get
            {
                return new Command<DatabaseMaintenanceModel>(x =>
                {
                    x.Command.Execute(null);
                });
            }
        }

        /// <summary>
        /// Static helper shown through the Display helper's DisplayMessage with fixed English text.
        /// </summary>
        private static void UnderConstruction()
        {
            DisplayMessage("Attention", "Still under construction", "OK");
        }

        /// <summary>
        /// Cycles the stored theme Light to Dark to Auto and back to Light. Auto follows the
        /// operating system theme (Unspecified). An unrecognised stored value changes
        /// nothing, but the captions and shell are still refreshed.
        /// </summary>
        private void SetDarkMode()
        {
            // Only "Light", "Dark" and "Auto" are handled; the stored strings match OSAppTheme
            // names except "Auto", which stands for OSAppTheme.Unspecified here.
            switch (Settings.SelectUserAppThem)
            {
                case "Light":
                    Application.Current.UserAppTheme = OSAppTheme.Dark;
                    Settings.SelectUserAppThem = OSAppTheme.Dark.ToString();
                    break;
                case "Dark":
                    Application.Current.UserAppTheme = OSAppTheme.Unspecified;
                    Settings.SelectUserAppThem = "Auto";
                    break;
                case "Auto":
                    Application.Current.UserAppTheme = OSAppTheme.Light;
                    Settings.SelectUserAppThem = OSAppTheme.Light.ToString();
                    break;
            }

            // UiMode has to be updated before the notification below, because the DarkMode getter
            // reads it when the list is rebuilt.
            SetUiMode();

            // Raising the notification makes bound views read TablesList again, which builds all
            // entries again with the new caption.
            OnPropertyChanged(nameof(TablesList));

            // Sends the message "UpdateAppShell" with the string "UpdateAppShell" as sender, so
            // only subscribers registered for a string sender and that message name receive it.
            MessagingCenter.Send("UpdateAppShell", "UpdateAppShell");
        }

        /// <summary>
        /// Task <c>ClearUploadTable</c> removes all data in BusinesObjectUploadModel table
        /// </summary>
        private static async Task ClearUploadTable()
        {
            // A new DialogService is created for each dialog in this class, rather than being
            // shared.
            IDialogService dialog = new DialogService();
            var clear = await dialog.ShowConfirmationDialogAsync(
                AppResources.Attention,
                AppResources.ClearUploadTableText,
                AppResources.YES,
                AppResources.NO);
            
            // Declining the confirmation returns before any table is touched.
            if (clear == false) return;

            // Dropping the table discards every stored upload row; CheckTable is then called for
            // the same model type before the completion dialog is shown.
            SqlDbBase.Instance.DatabaseConnection.DropTable<BusinessObjectUploadModel>();
            SqlDbBase.Instance.CheckTable<BusinessObjectUploadModel>();
            IDialogService dialog2 = new DialogService();
            await dialog2.ShowOkDialogAsync(
                AppResources.Completed,
                AppResources.ResetCompleted,
                AppResources.OK);
        }

        /// <summary>
        /// Same flow as UpdateDatabase: network check, confirmation, activity popup, background
        /// worker, popup removal, completion dialog.
        /// </summary>
        private static async Task UpdateConfigurationItems()
        {
            // CheckConnection has already shown its own message when it returns false, so nothing
            // else is shown here.
            if (!CheckConnection()) return;

            IDialogService dialog = new DialogService();
            var update = await dialog.ShowConfirmationDialogAsync(
                AppResources.Attention,
                AppResources.UpdatingConfigItemsText,
                AppResources.YES,
                AppResources.NO);
            
            if (update == false) return;

            // The popup is created before the try block so that the finally block can test whether
            // it reached the popup stack.
            var page = new iService.Views.Popup.ActivityPopup();
            try
            {
                // The message is set after the push, on the shared ActivityPopupViewModel instance
                // that the popup reads from.
                await PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);
                ActivityPopupViewModel.Instance.Message = $"{AppResources.UpdatingConfigurationItems}...";

                using var tokenSource = new CancellationTokenSource();
                // The worker call is synchronous, so Task.Run moves it off the calling thread; the
                // token passed here can only stop the task from starting if it is cancelled first.
                var task = Task.Run(() =>
                {
                    new UpdateConfigItems().UpdateConfigurationItems();
                }, tokenSource.Token);

                // Task.WhenAny with a single task completes when the worker task completes,
                // whether it ran to the end or faulted.
                if (await Task.WhenAny(task).ConfigureAwait(false) != task) {
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                    return;
                }
            }
            catch (System.Exception e)
            {
                // Exceptions caught here are shown by message, and control then passes to the
                // finally block.
                DisplayMessage("Update Error", e.Message, "OK");
            }
            finally
            {
                // The activity popup is removed only when it is on the stack, so nothing is
                // removed when PushAsync failed before showing it, and a message above stays.
                if (PopupNavigation.Instance.PopupStack.Contains(page)) await PopupNavigation.Instance.RemovePageAsync(page);

                // Waits 200 milliseconds after the popup removal before the completion dialog
                // opens.
                await Task.Delay(200);

                // The completion dialog is in the finally block, so it is reached after the
                // success path, after the catch, and after the return inside the try.
                IDialogService dialog2 = new DialogService();
                await dialog2.ShowOkDialogAsync(
                    AppResources.Completed,
                    AppResources.UpdateConfigItemsCompleted,
                    AppResources.OK);
            }

        }
        
        /// <summary>
        /// Clears locally stored work items after confirmation; no network check is needed because
        /// only local tables are affected.
        /// </summary>
        private static async Task ClearWorkItemsTable()
        {
            IDialogService dialog = new DialogService();
            var clear = await dialog.ShowConfirmationDialogAsync(
                AppResources.Attention,
                AppResources.ClearWorkItemsTable,
                AppResources.YES,
                AppResources.NO);
            
            if (clear == false) return;

            // Both tables are dropped before either CheckTable call, so the read and related
            // responses are cleared together before being set up again.
            SqlDbBase.Instance.DatabaseConnection.DropTable<iService.Connector.Model.ReadResponse>();
            SqlDbBase.Instance.DatabaseConnection.DropTable<iService.Connector.Model.RelatedBusinessResponse>();
            SqlDbBase.Instance.CheckTable<iService.Connector.Model.ReadResponse>();
            SqlDbBase.Instance.CheckTable<iService.Connector.Model.RelatedBusinessResponse>();

            IDialogService dialog2 = new DialogService();
            
            await dialog2.ShowOkDialogAsync(
                AppResources.Completed,
                AppResources.ResetCompleted,
                AppResources.OK);
        }

        /// <summary>
        /// Refreshes the lookup data; inside this method the name UpdateDatabase after new refers
        /// to the worker type, not to this method.
        /// </summary>
        private static async Task UpdateDatabase()
        {
            if (!CheckConnection()) return;

            IDialogService dialog = new DialogService();
            var update = await dialog.ShowConfirmationDialogAsync(
                AppResources.Attention,
                AppResources.UpdateDataBaseText,
                AppResources.YES,
                AppResources.NO);
            
            // Declining the confirmation returns before the popup is shown, so the finally block
            // is never entered.
            if (update == false) return;

            var page = new iService.Views.Popup.ActivityPopup();
            try
            {
                await PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);
                ActivityPopupViewModel.Instance.Message = $"{AppResources.UpdatingDatabase}...";

                using var tokenSource = new CancellationTokenSource();
                var task = Task.Run(() =>
                {
                    // UpdateItems runs on a thread pool thread, so it must not touch UI elements
                    // directly.
                    new UpdateDatabase().UpdateItems();
                }, tokenSource.Token);

                if (await Task.WhenAny(task).ConfigureAwait(false) != task) {
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                    return;
                }
            }
            catch (System.Exception e)
            {
                DisplayMessage("Update Error", e.Message, "OK");
            }
            finally
            {
                // The activity popup is removed only when it is on the stack.
                if (PopupNavigation.Instance.PopupStack.Contains(page)) await PopupNavigation.Instance.RemovePageAsync(page);
                // Waits 200 milliseconds after removing the popup, as the other update methods do.
                await Task.Delay(200);

                await new DialogService().ShowOkDialogAsync(
                    AppResources.Completed,
                    AppResources.UpdateDatabaseCompleted,
                    AppResources.OK);
            }
        }

        /// <summary>
        /// Same flow as UpdateDatabase, with the UpdateCustomers worker type resolved by new even
        /// though this method has the same name.
        /// </summary>
        private async Task UpdateCustomers()
        {
            if (!CheckConnection()) return;

            IDialogService dialog = new DialogService();
            var update = await dialog.ShowConfirmationDialogAsync(
                AppResources.Attention,
                AppResources.UpdateCustomerText,
                AppResources.YES,
                AppResources.NO);
            
            if (update == false) return;
            
            var page = new iService.Views.Popup.ActivityPopup();
            try
            {
                await PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);
                ActivityPopupViewModel.Instance.Message = $"{AppResources.UpdatingCustomers}...";

                using var tokenSource = new CancellationTokenSource();
                var task = Task.Run(() =>
                {
                    // The worker is created fresh for each run, so no state is carried over
                    // between taps.
                    new UpdateCustomers().UpdateItems();
                }, tokenSource.Token);

                if (await Task.WhenAny(task).ConfigureAwait(false) != task) {
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                    return;
                }
            }
            catch (System.Exception e)
            {
                DisplayMessage("Update Error", e.Message, "OK");
            }
            finally
            {
                // The activity popup is removed only when it is on the stack, and the completed
                // dialog follows in every outcome.
                if (PopupNavigation.Instance.PopupStack.Contains(page)) await PopupNavigation.Instance.RemovePageAsync(page);
                await Task.Delay(200);

                IDialogService dialog2 = new DialogService();
                await dialog2.ShowOkDialogAsync(
                    AppResources.Completed,
                    AppResources.UpdatingCustomersCompleted,
                    AppResources.OK);
            }
        }

        /// <summary>
        /// Same flow as UpdateCustomers, running the UpdateUserAndTeams worker and finishing with
        /// the user info completion message.
        /// </summary>
        private async Task UpdateUsersAndTeams()
        {
            if (!CheckConnection()) return;

            IDialogService dialog = new DialogService();
            var update = await dialog.ShowConfirmationDialogAsync(
                AppResources.Attention,
                AppResources.UpdateUsersAndTeamsText,
                AppResources.YES,
                AppResources.NO);
            
            if (update == false) return;
            
            var page = new iService.Views.Popup.ActivityPopup();
            try
            {
                await PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);
                // The activity message uses the same UpdatingCustomers text as the customer
                // update.
                ActivityPopupViewModel.Instance.Message = $"{AppResources.UpdatingCustomers}...";

                using var tokenSource = new CancellationTokenSource();
                var task = Task.Run(() =>
                {
                    new UpdateUserAndTeams().UpdateItems();
                }, tokenSource.Token);


                if (await Task.WhenAny(task).ConfigureAwait(false) != task) {
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                    return;
                }
            }
            catch (System.Exception e)
            {
                DisplayMessage("Update Error", e.Message, "OK");
            }
            finally
            {
                // The activity popup is removed only when it is on the stack, and the completed
                // dialog follows in every outcome.
                if (PopupNavigation.Instance.PopupStack.Contains(page)) await PopupNavigation.Instance.RemovePageAsync(page);
                await Task.Delay(200);

                IDialogService dialog2 = new DialogService();
                await dialog2.ShowOkDialogAsync(
                    AppResources.Completed,
                    AppResources.UpdatingUserInfoCompleted,
                    AppResources.OK);
            }
        }

        /// <summary>
        /// Order matters here: the authenticated user row is deleted using
        /// StaticData.Instance.ActiveUser before ResetConnector sets StaticData.Instance to null;
        /// swapping these two steps would give a NullReferenceException on the RecordId read.
        /// </summary>
        private async Task ResetDatabase()
        {
            IDialogService dialog = new DialogService();
            var reset = await dialog.ShowConfirmationDialogAsync(
                AppResources.Attention,
                AppResources.DatabaseResetText,
                AppResources.YES,
                AppResources.NO);
            if (reset == false) return;
            
            SqlPreSetup sql = new();
            // Needs an active user; if ActiveUser is null this line throws before anything is
            // reset.
            sql.DeleteAuthenticatedUserByUserRecId(StaticData.Instance.ActiveUser.RecordId);
            ResetConnector();

            // Clearing the saved name, company code and password and turning off remember-password
            // and auto-login keeps the login page from reusing the old account.
            Settings.UserUserName = string.Empty;
            Settings.UserCompanyCode = string.Empty;
            Settings.UserPassword = string.Empty;
            Settings.UserRememberPassword = false;
            Settings.AutoLogin = false;
            // The database is deleted only after the user row is removed and the settings are
            // cleared, so a failure earlier in the method leaves the database in place.
            SqlDbBase.Instance.DeleteDatabase();
            // The page swap is queued to the main thread, and the false argument is passed to the
            // Login page constructor.
            Device.BeginInvokeOnMainThread(() => { Application.Current.MainPage = new iService.Views.Login(false); });
        }

        /// <summary>
        /// Method that clears all static instances of connector code in the app.
        /// </summary>
        private static void ResetConnector()
        {
            // StaticData is cleared here, so ResetDatabase reads ActiveUser before it calls this
            // method.
            StaticData.Instance = null;
            LanneviaServiceApi.Instance = null;
            LanneviaBusinessObjectApi.Instance = null;
            LanneviaSearchesApi.Instance = null;
            LanneviaOneStepActionsApi.Instance = null;
            LanneviaSecurityApi.Instance = null;
            LanneviaTeamsApi.Instance = null;
            LanneviaUsersApi.Instance = null;
            LanneviaCoreApi.Instance = null;
        }

        /// <summary>
        /// Method that checks if a connection to the internet is available
        /// </summary>
        /// <returns>true or false</returns>
        public static bool CheckConnection()
        {
            // Uses Xamarin.Essentials connectivity; only NetworkAccess.Internet counts as
            // connected, so Local, ConstrainedInternet, None and Unknown all show the message and
            // return false.
            var networkAccess = Connectivity.NetworkAccess;
            if (networkAccess == NetworkAccess.Internet) return true;
            // The message is shown here, so callers only need to return when the result is false.
            DisplayMessage(AppResources.Attention, AppResources.CannotUpdateNoConnection, AppResources.OK);
            return false;
        }
        
        #endregion
    }
}
