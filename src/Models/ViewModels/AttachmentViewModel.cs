/*
 * Loads and opens the server-side attachments of the business object record held in ReadResponse.
 * Reading ItemSource while it is null starts GetAttachmentList on the main thread. That method
 * fetches the list on a worker under an activity popup and then assigns ItemSource, raising
 * PropertyChanged so bindings pick up the result. OpenSelectedItem runs GetSelectedItem for a
 * tapped Attachment, which downloads its bytes through the business-object API, saves them under
 * app-local data and opens them with the platform launcher. Both paths require internet access and
 * report errors through Display.DisplayMessage.
 */
using FFImageLoading.Forms;
using iService.Connector.Model;
using iService.Helpers;
using iService.Resources;
using iService.Views.Popup;
using System;
using System.Collections.Generic;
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
    public class AttachmentViewModel : ViewModelBase
    {
        private List<Attachment> _itemSource;

        public AttachmentViewModel(ReadResponse readResponse)
        {
            ReadResponse = readResponse;
        }

        public List<Attachment> ItemSource
        {
            get
            {
                // The first read returns null and schedules the load, and the setter's
                // notification later makes bindings read again. If the device is offline the load
                // returns without assigning, so the field stays null and the next read tries
                // again.
                if (_itemSource == null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await GetAttachmentList();
                    });
                }

                return _itemSource;
            }

            set
            {
                _itemSource = value;
                OnPropertyChanged(nameof(ItemSource));
            }
        }

        /// <summary>
        /// Downloads one attachment after the user confirms, saves it to app-local storage and
        /// opens it; requires internet access and a granted storage write permission.
        /// </summary>
        private static async void GetSelectedItem(Attachment attachment)
        {
            // Network access is checked before the confirmation dialog, so an offline user is
            // never asked whether to download.
            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Display.DisplayMessage(AppResources.NoConnection, AppResources.CanOnlyViewConnectionWhenConnected, AppResources.OK);
                return;
            }

            // Declining the confirmation ends the command before any permission check or download.
            if (!await new Views.Dialogs.Services.Implementation.DialogService().ShowConfirmationDialogAsync(AppResources.Attention,
                AppResources.Doyouwanttodownloadandviewthisfile + "?", AppResources.YES, AppResources.OK))
            {
                return;
            }

            if (attachment == null)
            {
                return;
            }

            // Only write permission is checked here, and only its status; it is not requested.
            if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
            {
                Display.DisplayMessage(AppResources.Permissions, AppResources.Writeaccessngranted + ".", AppResources.OK);
                return;
            }

            ActivityPopup activityPopup = new ActivityPopup();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(activityPopup, true);
            // The popup shows its text from the shared ActivityPopupViewModel.Instance, so the
            // message is set on that singleton after the popup is pushed.
            ActivityPopupViewModel.Instance.Message = AppResources.GettingAttachment + "...";

            try
            {
                string fileName = string.Empty;

                using (var tokenSource = new CancellationTokenSource())
                {
                    Task task = Task.Run(() =>
                    {
                        // The download needs the attachment id plus the owning record's BusObId
                        // and BusObRecId. The saved file takes the last path segment of
                        // DisplayText as its name.
                        byte[] data = iService.Helpers.LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectAttachmentByAttachmentIdV1(attachment.AttachmentId, attachment.BusObId, attachment.BusObRecId, true);
                        fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), System.IO.Path.GetFileName(attachment.DisplayText ?? string.Empty));

                        System.IO.File.WriteAllBytes(fileName, data);
                    }, tokenSource.Token);

                    // WhenAny over one task completes when the download does and returns that
                    // task. ConfigureAwait(false) can resume off the UI thread, so opening the
                    // file is marshalled back to the main thread.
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
                Display.DisplayMessage("Attachment error", ex.Message ?? "", "OK");
            }
            finally
            {
                // The exact popup instance pushed above is removed, whether the download succeeded
                // or failed.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(activityPopup, true);
            }
        }

        /// <summary>
        /// Each read returns a new Command bound to the static GetSelectedItem.
        /// </summary>
        public ICommand OpenSelectedItem => new Command<Attachment>(GetSelectedItem);

        private async Task GetAttachmentList()
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Display.DisplayMessage(AppResources.NoConnection, AppResources.CanOnlyViewConnectionWhenConnected, AppResources.OK);
                return;
            }

            // Starts empty so a failure or cancellation still assigns an empty list rather than
            // null.
            List<Attachment> attachments = new List<Attachment>();
            ActivityPopup activityPopup = new ActivityPopup();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(activityPopup, true);

            try
            {
                ActivityPopupViewModel.Instance.Message = AppResources.GettingAttachments + "...";
                using (var tokenSource = new CancellationTokenSource())
                {
                    Task task = Task.Run(() =>
                    {
                        // The request is scoped to the record in ReadResponse and asks for image,
                        // email and file attachments along with six field types.
                        AttachmentsRequest attachmentsRequest = new AttachmentsRequest
                        {
                            BusObId = ReadResponse.BusObId,
                            BusObRecId = ReadResponse.BusObRecId,
                            AttachmentTypes = new List<AttachmentTypeEnum>
                                        {
                                            AttachmentTypeEnum.Image,
                                            AttachmentTypeEnum.Email,
                                            AttachmentTypeEnum.File
                                        },
                            Types = new List<TypeEnum>
                                        {
                                            TypeEnum.DROP_DOWN_LIST_SELECTION,
                                            TypeEnum.MULTILINE_TEXT_STRING,
                                            TypeEnum.NUMBER,
                                            TypeEnum.PERCENTAGE,
                                            TypeEnum.SINGLELINE_TEXT_STRING,
                                            TypeEnum.ZERO_PADDED_NUMBER
                                        }
                        };

                        // A null response yields an empty list so ItemSource does not trigger
                        // another load on the next read.
                        attachments = iService.Helpers.LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectAttachmentsV1(attachmentsRequest, true)?.Attachments ?? new List<Attachment>();
                        // The logout runs on the worker only after the list call has returned
                        // without throwing.
                        iService.Helpers.LanneviaConnector.LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
                    }, tokenSource.Token);

                    // This await has no ConfigureAwait(false), so for a load started from the main
                    // thread the rest of the method, including the ItemSource assignment, resumes
                    // on that thread.
                    if (await Task.WhenAny(task) == task)
                    {
                        //task finished; rethrow any failure
                        await task;
                    }
                    else
                    {
                        tokenSource.Cancel();
                        task.Wait(tokenSource.Token);
                    }
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Attachment error", ex.Message ?? "", "OK");
            }
            finally
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(activityPopup, true);
                // The assignment runs after the popup is removed, even on error, so the getter
                // then sees a non-null value and does not schedule another load.
                ItemSource = attachments;
            }
        }
    }
}
