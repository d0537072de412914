/*
 * Loads the folder tree of one-step actions linked to a business object and lists the top-level
 * folders as rows. The user can open a folder, filter the open folder's rows by text, and tap an
 * action to run it against the record. _oneSteps holds the loaded root. _folderItems holds the
 * rows of the open folder, and ItemSource holds the rows actually shown, which may be a filtered
 * subset. A busy popup stays up during loading and during each run and is popped in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models.ViewCells;
using iService.Resources;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
    public class OneStepListViewModel : ViewModelBase
    {
        /// <summary>
        /// Record id sent in every run request.
        /// </summary>
        private readonly string _busObRecId;
        /// <summary>
        /// Object id used both to fetch the folders by association and in every run request.
        /// </summary>
        private readonly string _busObId;
        /// <summary>
        /// Backing field for ItemSource, holding either all of _folderItems or the subset that
        /// matched the last search.
        /// </summary>
        private List<OnestepViewCellModel> _itemSource;
        // The rows of the folder shown, which every search filters and an empty search restores.
        private List<OnestepViewCellModel> _folderItems = new List<OnestepViewCellModel>();
        /// <summary>
        /// Root folder returned by the API. It stays null until loading succeeds, and
        /// SetManagerFolder then does nothing.
        /// </summary>
        private ManagerFolder _oneSteps;

        /// <summary>
        /// The constructor returns at once. Loading is queued on the main thread, so ItemSource is
        /// null until it completes.
        /// </summary>
        public OneStepListViewModel(string busObRecId, string busObId)
        {
            _busObRecId = busObRecId;
            _busObId = busObId;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await PopupNavigation.Instance.PushAsync(new ActivityPopup());
                ActivityPopupViewModel.Instance.Message = AppResources.LoadingOneSteps + "...";
                try
                {
                    await Task.Delay(200);
                    // The API call is synchronous, so it runs on a background task and the list is
                    // built back on the main thread; the popup is popped after it whether or not
                    // folders were found.
                    _oneSteps = await Task.Run(() => LanneviaOneStepActionsApi.Instance.OneStepActionsGetOneStepActionsByAssociationV1(_busObId, false).Root);
                    SetManagerFolder();
                }
                catch (Exception e)
                {
                    // On failure only the message is shown, and ItemSource keeps its earlier value
                    // (null on first load).
                    Display.DisplayMessage("OneStep error", e.Message, "OK");
                }
                finally
                {
                    await PopupNavigation.Instance.PopAsync();
                }
            });
        }

        /// <summary>
        /// Builds rows from the root's child folders only, so items placed directly under the root
        /// are not listed. For example, a root with 3 child folders gives 3 folder rows.
        /// </summary>
        private void SetManagerFolder()
        {
            if (_oneSteps?.ChildFolders == null)
            {
                return;
            }

            var managerFolder = new List<OnestepViewCellModel>();
            foreach (ManagerFolder folder in _oneSteps.ChildFolders)
            {
                var oneStepViewCellModel = new OnestepViewCellModel
                {
                    Type = typeof(ManagerFolder),
                    Label = folder.Name,
                    ManagerFolder = folder,
                    ImageSource = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.OneStep.folder.svg",
                        ImageColor = (Color) Application.Current.Resources["Primary"]
                    }.ProvideValue()
                };
                managerFolder.Add(oneStepViewCellModel);
            }

            // Setting both fields drops any active filter, and later searches filter this new
            // list.
            ItemSource = _folderItems = managerFolder;
        }

        /// <summary>
        /// Each assignment replaces the whole list and raises the change event so the bound view
        /// reloads.
        /// </summary>
        public List<OnestepViewCellModel> ItemSource
        {
            get => _itemSource;
            set
            {
                _itemSource = value;
                OnPropertyChanged(nameof(ItemSource));
            }
        }

        /// <summary>
        /// The list's refresh state; the search filters the folder at once, so nothing sets it.
        /// </summary>
        public bool Searching { get; set; }

        /// <summary>
        /// Raises no change event. The Search command reads its current value each time it runs.
        /// </summary>
        public string SearchText { get; set; }

        /// <summary>
        /// Shows the rows of the folder whose label holds the search text, or the whole folder for
        /// an empty text.
        /// </summary>
        public ICommand Search => new Command(() => ItemSource = string.IsNullOrEmpty(SearchText)
            ? _folderItems
            : _folderItems.Where(oneStep => oneStep.Label?.ToLower().Contains(SearchText.ToLower()) == true).ToList());

        /// <summary>
        /// The tapped row is passed to Process. A new Command is built on each read of the
        /// property.
        /// </summary>
        public ICommand ItemTapped => new Command<OnestepViewCellModel>(Process);

        /// <summary>
        /// Chooses by the row's Type: a folder row opens that folder, an action row runs it, and
        /// any other row (the "..." back row, typed as string) returns to the top-level folders.
        /// </summary>
        private async void Process(OnestepViewCellModel onestepViewCellModel)
        {
            if (onestepViewCellModel.Type == typeof(ManagerFolder))
            {
                var managerFolder = new List<OnestepViewCellModel>();

                // The back row carries no folder or item, and its string type sends it to the last
                // branch of Process.
                var oneStepViewCellModel = new OnestepViewCellModel
                {
                    Label = "...",
                    Type = typeof(string),
                    ManagerFolder = null,
                    ManagerItem = null,
                    ImageSource = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.General.arrow.svg",
                        ImageColor = (Color) Application.Current.Resources["Primary"]
                    }.ProvideValue()
                };

                managerFolder.Add(oneStepViewCellModel);

                // Rows are ordered as back row, then subfolders, then actions. For example, a
                // folder with 2 subfolders and 3 actions yields 6 rows.
                foreach (ManagerFolder item in onestepViewCellModel.ManagerFolder.ChildFolders)
                {
                    oneStepViewCellModel = new OnestepViewCellModel
                    {
                        Type = typeof(ManagerFolder),
                        Label = item.Name,
                        ManagerFolder = item,
                        ImageSource = new SvgImageResourceExtension
                        {
                            Source = "Resources.Images.OneStep.folder.svg",
                            ImageColor = (Color) Application.Current.Resources["Primary"]
                        }.ProvideValue()
                    };
                    managerFolder.Add(oneStepViewCellModel);
                }

                foreach (ManagerItem item in onestepViewCellModel.ManagerFolder.ChildItems)
                {
                    oneStepViewCellModel = new OnestepViewCellModel
                    {
                        Type = typeof(ManagerItem),
                        Label = item.Name,
                        ManagerItem = item,
                        ImageSource = new SvgImageResourceExtension
                        {
                            Source = "Resources.Images.OneStep.onesteps.svg",
                            ImageColor = (Color) Application.Current.Resources["Primary"]
                        }.ProvideValue()
                    };
                    managerFolder.Add(oneStepViewCellModel);
                }

                // From here, searches filter only the rows of this folder.
                ItemSource = _folderItems = managerFolder;
            }
            else if (onestepViewCellModel.Type == typeof(ManagerItem))
            {
                await RunOneStep(onestepViewCellModel.ManagerItem);
            }
            else
            {
                // Goes back to the top level, not to the parent folder.
                SetManagerFolder();
            }
        }

        /// <summary>
        /// Runs one action against the record held by this view model and reports the outcome in
        /// message boxes.
        /// </summary>
        private async Task RunOneStep(ManagerItem managerItem)
        {
            // Returns before the popup is pushed, so the finally block has no popup to pop in this
            // case.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Display.DisplayMessage(AppResources.Connection_Error, AppResources.CannotRunOneSteps, AppResources.OK);
                return;
            }

            // Declared outside the try block so the finally block can inspect it. It stays null if
            // no response was received.
            OneStepActionResponse oneStepActionResponse = null;
            try
            {
                await PopupNavigation.Instance.PushAsync(new ActivityPopup()).ConfigureAwait(false);
                ActivityPopupViewModel.Instance.Message = AppResources.ExecutingOneSteps + "...";
                await Task.Delay(200).ConfigureAwait(false);
                using (var tokenSource = new CancellationTokenSource())
                {
                    Task task = Task.Run(() =>
                    {
                        // The request sends no prompt values and identifies the action by the
                        // item's StandInKey.
                        var oneStepActionRequest = new OneStepActionRequest
                        {
                            BusObRecId = _busObRecId,
                            BusObId = _busObId,
                            PromptValues = new List<SimplePromptValue>(),
                            OneStepActionStandInKey = managerItem.StandInKey
                        };
                        oneStepActionResponse = LanneviaOneStepActionsApi.Instance.OneStepActionsRunOneStepActionV1(oneStepActionRequest, true);
                    }, tokenSource.Token);
                    if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                    {
                        tokenSource.Cancel();
                        task.Wait(tokenSource.Token);
                    }
                }
            }
            catch (Exception e)
            {
                Display.DisplayMessage("OneStep error",e.Message,"OK");
            }
            finally
            {
                // The error and completion checks are independent. A null HasError or Completed
                // counts as false, so a response with both flags true shows the error message and
                // then the completion message.
                if (oneStepActionResponse != null)
                {
                    if (oneStepActionResponse.HasError ?? false)
                    {
                        Display.DisplayMessage("OneStep Error", oneStepActionResponse?.ErrorMessage, "OK");
                    }
                }

                if (oneStepActionResponse != null)
                {
                    if (oneStepActionResponse.Completed ?? false)
                    {
                        Display.DisplayMessage(AppResources.OneStepsCompleted, AppResources.SuccesfullyCompletedTheExecutionOfTheSelectedOneStep, AppResources.OK);
                    }
                }

                // Pops the popup after any messages, whether the run succeeded, failed or threw.
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
