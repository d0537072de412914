/*
 * Keeps app-wide session state in a lazily created singleton: the signed-in user, service info,
 * token, update flags, the customer's record and avatar, and the active business-object list
 * provider. SetMainScreen first makes sure the shell shows a MainScreen. It then resolves a class
 * by name from its parameter, in the user or the self-service namespace depending on Type, creates
 * that class through reflection and runs its list fetch on a background task. The resulting
 * MainScreenItemModel list is broadcast through MessagingCenter under "ItemList", so a screen
 * receives it only by subscribing to that message. The customer path also shows and hides an
 * ActivityPopup around the fetch.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using iService.Connector.Model;
using iService.Enum;
using iService.Models.LanneviaBusinessObjects;
using iService.Models.ViewModels;
using iService.Resources;
using iService.SelfService.Models.LanneviaBusinessObjects;
using iService.Views.MainScreen;
using iService.Views.Popup;
using Xamarin.Forms;

namespace iService.Models
{
    public sealed class StaticData
    {
        public static StaticData Instance
        {
            get
            {
                // The lock makes check-and-create a single step, so concurrent first reads all get
                // the same object.
                lock (Padlock)
                {
                    return _instance ?? (_instance = new StaticData());
                }
            }
            // The setter skips the lock. Assigning null makes the next read build a fresh
            // StaticData, which drops all session state held here.
            set
            {
                _instance = value;
            }
        }

        public AuthenticatedUsersModel ActiveAuthenticatedUser { get; set; }

        public ServiceInfoResponse ActiveServiceInfo { get; set; }
        public TokenResponse ActiveToken { get; set; }
        public UserV2 ActiveUser { get; set; }
        public bool IsLoggedIn { get; set; }
        /// <summary>
        /// These update flags are only stored here; nothing in this class reads or sets them.
        /// </summary>
        public bool ManualUpdateInProgress { get; set; }
        public bool AutomaticUpdateInProgress { get; set; }
        public bool AutomaticUpdateWaiting { get; set; }

        // Customer
        public ReadResponse ActiveCustomer { get; set; }
        public byte[] CustomerAvatar { get; set; }
        /// <summary>
        /// Picks the branch in SetMainScreen: UserType.User uses the user business objects, and any
        /// other value uses the self-service ones.
        /// </summary>
        public UserType Type { get; set; }
        /// <summary>
        /// Replaced by SetMainScreen with the object created from its parameter, so it holds the
        /// most recently created one.
        /// </summary>
        public UserLanneviaObjects UserSelectLanneviaObjects { get; set; }

        /// <summary>
        /// The self-service counterpart of UserSelectLanneviaObjects, set by the customer branch of
        /// SetMainScreen.
        /// </summary>
        public CustomerLanneviaObjects CustomerSelectLanneviaObjects { get; set; }

        public bool ShowClosed { get; set; }

        /// <summary>
        /// The parameter is a bare class name, itemType is passed through to the fetch, and
        /// showSpinner matters only on the customer path. Being async void, the method cannot be
        /// awaited. If the name does not resolve, it returns without sending ItemList.
        /// </summary>
        public async void SetMainScreen(string parameter, bool itemType = false, bool showSpinner = true)
        {
            if (Instance.Type == UserType.User)
            {
                if (Shell.Current != null)
                {
                    // The shell's current item is replaced only when it is not already a
                    // MainScreen, so repeated calls keep the existing page and its view model.
                    if (Shell.Current.CurrentItem.GetType() != typeof(MainScreen))
                    {
                        Shell.Current.CurrentItem = new MainScreen(new MainScreenViewModel());
                    }
                }

                // Builds an assembly-qualified name such as
                // "iService.Models.LanneviaBusinessObjects.Incident, iService" from the parameter.
                var instanceType = System.Type.GetType($"{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name}.Models.LanneviaBusinessObjects.{parameter}, {System.Reflection.Assembly.GetExecutingAssembly().GetName().Name}");

                // An unresolved name ends the method with no fetch and no ItemList message, and
                // UserSelectLanneviaObjects keeps its earlier value.
                if (instanceType == null)
                {
                    return;
                }

                // The type needs a public parameterless constructor and must derive from
                // UserLanneviaObjects, or this line throws outside the try.
                Instance.UserSelectLanneviaObjects = (UserLanneviaObjects)Activator.CreateInstance(instanceType);

                // Starts as an empty list so that a non-null list is sent if the fetch never
                // assigns one.
                var mainScreenItemModels = new List<MainScreenItemModel>();

                try
                {
                    using (var tokenSource = new System.Threading.CancellationTokenSource())
                    {
                        // Runs the fetch on a pool thread. The lambda writes to the captured
                        // local, which is read after the await below.
                        var updateDb = System.Threading.Tasks.Task.Run(() =>
                        {
                            mainScreenItemModels = Instance.UserSelectLanneviaObjects.GetObjectList(itemType);

                        }, tokenSource.Token);

                        // WhenAny over this single task completes when the fetch ends, so the list
                        // is assigned before it is sent. After ConfigureAwait(false), the rest of
                        // the method may run on a pool thread, including the error display and the
                        // ItemList send.
                        if (await System.Threading.Tasks.Task.WhenAny(updateDb).ConfigureAwait(false) != updateDb)
                        {
                            tokenSource.Cancel();
                            updateDb.Wait(tokenSource.Token);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A caught exception is shown by its message, and the method still goes on to
                    // send the list.
                    Helpers.Display.DisplayMessage("Error", e.Message, AppResources.OK);
                }

                // MessagingCenter matches on sender type, so only subscribers registered for
                // "ItemList" with a List<MainScreenItemModel> sender receive this.
                MessagingCenter.Send(mainScreenItemModels, "ItemList");
            }
            else
            {
                if (Shell.Current != null)
                {
                    if (Shell.Current.CurrentItem.GetType() != typeof(MainScreen))
                    {
                        // The customer branch gives the MainScreen a CustomerMainScreenViewModel
                        // instead of MainScreenViewModel.
                        Shell.Current.CurrentItem = new MainScreen(new SelfService.Models.ViewModels.CustomerMainScreenViewModel());
                    }
                }

                // Looks the name up under SelfService.Models.LanneviaBusinessObjects in the
                // executing assembly. For example, a parameter of Incident resolves to
                // "<assembly>.SelfService.Models.LanneviaBusinessObjects.Incident, <assembly>".
                var instanceTypeTwo = System.Type.GetType($"{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name}.SelfService.Models.LanneviaBusinessObjects.{parameter}, {System.Reflection.Assembly.GetExecutingAssembly().GetName().Name}");

                if (instanceTypeTwo == null)
                {
                    return;
                }

                // The same cast rule applies as in the user branch, here against
                // CustomerLanneviaObjects, and this line also sits outside the try.
                Instance.CustomerSelectLanneviaObjects = (CustomerLanneviaObjects)Activator.CreateInstance(instanceTypeTwo);

                var mainScreenItemModels = new List<MainScreenItemModel>();

                try
                {
                    // The message below is set on the shared ActivityPopupViewModel whether or not
                    // a popup is pushed, so a popup already on screen shows it too.
                    if (showSpinner)
                    {
                        await PopupNavigation.Instance.PushAsync(new ActivityPopup()).ConfigureAwait(false);
                    }

                    // Adds an "s" to the parameter to make a plural label; for example, Incident
                    // shows the Downloading text followed by "Incidents".
                    ActivityPopupViewModel.Instance.Message = $"{AppResources.Downloading} {parameter}s";

                    using (var tokenSource = new System.Threading.CancellationTokenSource())
                    {
                        var setObjects = System.Threading.Tasks.Task.Run(() =>
                        {
                            // This branch calls GetObjects, where the user branch calls
                            // GetObjectList.
                            mainScreenItemModels = Instance.CustomerSelectLanneviaObjects.GetObjects(itemType);

                        }, tokenSource.Token);

                        if (await System.Threading.Tasks.Task.WhenAny(setObjects).ConfigureAwait(false) != setObjects)
                        {
                            tokenSource.Cancel();
                            setObjects.Wait(tokenSource.Token);
                        }
                    }
                }
                catch (Exception e)
                {
                    Helpers.Display.DisplayMessage("Error", e.Message, AppResources.OK);
                }
                finally
                {
                    // Because the send sits in finally, the list goes out even when pushing the
                    // popup or the fetch throws.
                    MessagingCenter.Send(mainScreenItemModels, "ItemList");
                    // Pops whatever popup is on top whenever the stack is not empty, whether or
                    // not this call pushed one.
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Lock object shared by every read of Instance.
        /// </summary>
        private static readonly object Padlock = new object();
        private static StaticData _instance;

        /// <summary>
        /// Private, so code outside this class gets an instance only through Instance.
        /// </summary>
        private StaticData()
        {
        }
    }
}
