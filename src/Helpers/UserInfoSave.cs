/*
 * Saves the active user's details and uploads user or customer profile pictures to the Lannevia
 * APIs, then mirrors the results into StaticData. The user upload also writes to the local SQLite
 * store. SaveUserInfo runs synchronously and returns whether the server save succeeded. The two
 * upload methods show an activity popup and run the network work on a background task. They store
 * the image in a named gallery folder, save the owning business object, and announce
 * ProfileImageUpdated through MessagingCenter.
 */
using iService.Connector.Model;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using iService.Models.LanneviaBusinessObjects;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace iService.Helpers
{
    public class UserInfoSave
    {
        public bool SaveUserInfo(UserV2 userV2, string password = null)
        {
            var summaries = SqlDbBase.Instance.DatabaseConnection.Table<Summary>();

            // The business object id for user saves comes from the local Summary row named
            // "UserInfo"; SingleOrDefault throws if more than one row has that name.
            var summary = summaries.SingleOrDefault(x => x.Name == nameof(Models.BusinessObjects.Major.UserInfo));

            // Without that row the request cannot be built, so the save is reported as failed.
            if (summary == null) return false;

            var userSaveRequest = LanneviaUsersApi.CreateUserSaveV2Request(userV2, summary.BusObId, password);

           var userSaveResponse = LanneviaUsersApi.Instance.UsersSaveUserV2(userSaveRequest, true);

            // A response whose HasError is null counts as success.
            if (userSaveResponse == null || userSaveResponse.HasError.HasValue && userSaveResponse.HasError.Value)
            {
                return false;
            }

            try
            {
                // This runs only when a new password was supplied: the hash is kept on the user
                // object, and the plain text goes to Settings, which stores it in SecureStorage.
                if (!string.IsNullOrEmpty(password))
                {
                    userV2.Password = UserLogin.PasswordHash(password);
                    Settings.UserPassword = password;
                }

                // ActiveUser is replaced only after the server has accepted the save.
                StaticData.Instance.ActiveUser = userV2;

                return true;
            }
            catch (SQLite.SQLiteException e)
            {
                Display.DisplayMessage("Unknown error", e.Message, "OK");
                return false;
            }
        }

        public async Task SaveUserInfoAsync(string fileName, byte[] bytes)
        {
            try
            {
                // The popup is pushed before any work and popped in the finally block, whatever
                // the outcome.
                await PopupNavigation.Instance.PushAsync(new ActivityPopup()).ConfigureAwait(false);

                ActivityPopupViewModel.Instance.Message = AppResources.UploadingProfileImage + "...";

                using (var tokenSource = new CancellationTokenSource())
                {
                    // The blocking API calls below run on the thread pool rather than on the
                    // calling thread.
                    var uploadTask = Task.Run(() =>
                    {
                        var saveGalleryImageRequest = CreateSaveGalleryImageRequest(fileName, bytes, "UserProfiles");

                        var saveGalleryImageResponse =
                            LanneviaCoreApi.Instance.CoreSaveGalleryImageV1(saveGalleryImageRequest, true);

                        // A missing or failed image save ends the upload here with no message.
                        if (saveGalleryImageResponse == null || saveGalleryImageResponse.HasError == true)
                            return;

                        // The work happens on a shallow copy of ActiveUser's writable properties,
                        // so ActiveUser itself stays unchanged until the server save succeeds.
                        var copy = ObjectClone.CreateNewClone(StaticData.Instance.ActiveUser);

                        var saveResponseUserV2 =
                            LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(
                                LanneviaUsersApi.CreateUserSaveRequest(saveGalleryImageResponse,
                                    copy), true);

                        // Only a non-null response with HasError set to true stops here; a null
                        // response carries on as success.
                        if (saveResponseUserV2 != null && (saveResponseUserV2.HasError.HasValue && saveResponseUserV2.HasError.Value))
                        {
                            Display.DisplayMessage("Upload error...", saveResponseUserV2.ErrorMessage, "OK");
                            return;
                        }

                        // The avatar bytes are set on the copy only after the server save. The
                        // copy is then written to SQLite and swapped in as ActiveUser.
                        copy.Avatar = bytes;

                        SqlDbBase.Instance.InsertOrUpdate(copy);

                        StaticData.Instance.ActiveUser = copy;

                        // Notifies any listeners subscribed to ProfileImageUpdated.
                        MessagingCenter.Send(@"ProfileImageUpdated", "ProfileImageUpdated");

                        Display.DisplayMessage(AppResources.Upload_successful,
                            AppResources.Profile_picture_successfully,
                            AppResources.OK);
                    }, tokenSource.Token);

                    if (await Task.WhenAny(uploadTask).ConfigureAwait(false) != uploadTask)
                    {
                        tokenSource.Cancel();
                        uploadTask.Wait(tokenSource.Token);
                    }
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Upload Error", ex.Message, "OK");
            }
            finally
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }


        public async Task SaveCustomerInfoAsync(string fileName, byte[] bytes)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new ActivityPopup()).ConfigureAwait(false);

                ActivityPopupViewModel.Instance.Message = AppResources.UploadingProfileImage + "...";

                using (var tokenSource = new CancellationTokenSource())
                {
                    var uploadTask = Task.Run(() =>
                    {
                        // Follows the same flow as the user upload, except that the image goes to
                        // the CustomerProfiles folder and the customer record is saved.
                        var saveGalleryImageRequest = CreateSaveGalleryImageRequest(fileName, bytes, "CustomerProfiles");

                        var saveGalleryImageResponse =
                            LanneviaCoreApi.Instance.CoreSaveGalleryImageV1(saveGalleryImageRequest, true);

                        if (saveGalleryImageResponse == null || saveGalleryImageResponse.HasError == true)
                            return;

                        ObjectClone.CreateNewClone(StaticData.Instance.ActiveCustomer);

                        // CreateCustomerSaveRequest updates ActiveCustomer's Avatar field before
                        // sending, so that object carries the new image name even if the save
                        // reports an error.
                        var saveResponseCustomer =
                            LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(
                                CreateCustomerSaveRequest(saveGalleryImageResponse), true);

                        if (saveResponseCustomer != null && (saveResponseCustomer.HasError.HasValue && saveResponseCustomer.HasError.Value))
                        {
                            Display.DisplayMessage("Upload error...", saveResponseCustomer.ErrorMessage, "OK");
                            return;
                        }
                        // For customers only the in-memory avatar bytes are updated; nothing is
                        // written to SQLite.
                        StaticData.Instance.CustomerAvatar = bytes;

                        MessagingCenter.Send(@"ProfileImageUpdated", "ProfileImageUpdated");

                        Display.DisplayMessage(AppResources.Upload_successful,
                            AppResources.Profile_picture_successfully,
                            AppResources.OK);
                    }, tokenSource.Token);

                    if (await Task.WhenAny(uploadTask).ConfigureAwait(false) != uploadTask)
                    {
                        tokenSource.Cancel();

                        uploadTask.Wait(tokenSource.Token);
                    }
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Upload Error", ex.Message, "OK");
            }
            finally
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        private static SaveRequest CreateCustomerSaveRequest(SaveGalleryImageResponse saveGalleryImageResponse)
        {
            // The Avatar field is set to the image name returned by the server, not to the image
            // bytes.
            StaticData.Instance.ActiveCustomer.SetFieldInformation(saveGalleryImageResponse.Name, "Avatar", false);

            // All of the customer's fields are sent with Persist true, not just the avatar.
            return new SaveRequest
            {
                BusObRecId = StaticData.Instance.ActiveCustomer.BusObRecId,
                BusObId = StaticData.Instance.ActiveCustomer.BusObId,
                Fields = StaticData.Instance.ActiveCustomer.Fields,
                Persist = true
            };
        }

        private static SaveGalleryImageRequest CreateSaveGalleryImageRequest(string fileName, byte[] bytes, string folderName)
        {
            var folderId = string.Empty;

            // The target folder is looked up among the child folders of the Global gallery scope's
            // root; SingleOrDefault throws on duplicate names.
            var res = LanneviaCoreApi.Instance.CoreGetGalleryImagesScopeV1("Global", false, false);

            var folder = res?.Root?.ChildFolders.SingleOrDefault(x => x.Name == folderName);

            // A missing folder, or a null response or root, leaves Folder as an empty string.
            if (folder != null)
            {
                folderId = folder.Id;
            }

            // Base64 grows the payload by a third, so 3000 image bytes become 4000 characters.
            var saveGalleryImageRequest = new SaveGalleryImageRequest
            {
                ImageType = SaveGalleryImageRequest.ImageTypeEnum.ProfilePicture,
                Name = fileName,
                Folder = folderId,
                Base64EncodedImageData = Convert.ToBase64String(bytes),
                Description = "Uploaded Via Mobile Application"
            };

            return saveGalleryImageRequest;
        }
    }
}
