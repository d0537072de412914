/*
 * Holds a list of locally kept attachments and opens any of them on request. The constructor
 * copies the incoming list into an observable collection, and new items arrive through
 * StoreAndUploadAttachmentModel, which also broadcasts each one through MessagingCenter under
 * "AttachmentAdded". OpenSelectedItem writes a tapped item's in-memory bytes to app-local storage
 * and hands the file to the platform launcher.
 */
using iService.Connector.Model;
using iService.Helpers;
using iService.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static iService.Helpers.LanneviaConnector.LanneviaBusinessObjectApi;
using static iService.Helpers.LanneviaConnector.LanneviaServiceApi;
using Page = Rg.Plugins.Popup.Pages.PopupPage;
using Permissions = Xamarin.Essentials.Permissions;

namespace iService.Models.ViewModels
{ 
    public class AttachmentNewItemsViewModel : ViewModelBase
    {
        private ObservableCollection<AttachmentsModel> _itemSource;

        public AttachmentNewItemsViewModel(ReadResponse readResponse, List<AttachmentsModel> itemSource)
        {
            ReadResponse = readResponse;
            // A new ObservableCollection is built from the copied items, so later Adds never
            // change the caller's List instance.
            ItemSource = new ObservableCollection<AttachmentsModel>(ObjectClone.CreateDeepCopy(itemSource));
        }

        private static async void GetSelectedItem(AttachmentsModel attachmentsModel)
        {
            // Permissions are only checked here, never requested, and both storage write and
            // storage read must already be granted or nothing is written.
            if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted ||
                            await Permissions.CheckStatusAsync<Permissions.StorageRead>() != PermissionStatus.Granted)
            {
                Display.DisplayMessage(AppResources.StorageError, AppResources.NoStorageAccess, AppResources.OK);
                return;
            }

            try
            {
                string fileName = string.Empty;

                using (var tokenSource = new CancellationTokenSource())
                {
                    Task task = Task.Run(() =>
                    {
                        byte[] data = attachmentsModel.Body;
                        // Path.GetFileName keeps only the last segment of the stored name, so the
                        // file lands directly in LocalApplicationData; a null name is treated as
                        // empty.
                        fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.GetFileName(attachmentsModel.FileName ?? string.Empty));

                        File.WriteAllBytes(fileName, data);
                    }, tokenSource.Token);

                    // With a single task, WhenAny completes only when the write does and then
                    // returns that task. ConfigureAwait(false) may resume off the UI thread, which
                    // is why opening the file is posted back to the main thread.
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                    {
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Launcher.OpenAsync(
                                new OpenFileRequest()
                                {
                                    File = new ReadOnlyFile(fileName)
                                });
                            });
                        }
                    }

                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                // On any failure the message is shown, and then the top page of the popup
                // navigation stack is closed.
                Display.DisplayMessage("Attachment error", ex.Message ?? "", "OK");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
        }

        /// <summary>
        /// Each read returns a new Command whose parameter is the tapped AttachmentsModel.
        /// </summary>
        public ICommand OpenSelectedItem => new Command<AttachmentsModel>(GetSelectedItem);

        public ObservableCollection<AttachmentsModel> ItemSource
        {
            get => _itemSource;
            set
            {
                _itemSource = value;
                OnPropertyChanged(nameof(ItemSource));
            }
        }

        internal override void StoreAndUploadAttachmentModel(AttachmentsModel attachmentsModel)
        {
            // Adding to the ObservableCollection raises CollectionChanged. Reassigning the same
            // instance below also raises PropertyChanged for ItemSource, and subscribers to
            // "AttachmentAdded" receive the added model as the message sender.
            _itemSource.Add(attachmentsModel);
            Task.Delay(200);
            MessagingCenter.Send(attachmentsModel, "AttachmentAdded");
            ItemSource = _itemSource;
        }
    }
}
