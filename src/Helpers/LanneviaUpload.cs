/*
 * Stores user changes to business objects, related items and attachments in the local SQLite
 * database first. When the device has internet access, it then sends everything pending to the
 * Lannevia service in a fixed order: new items, new related items, stored updates, stored related
 * updates, then attachments. New items go out with their local ids cleared. After each one
 * succeeds, its row is deleted and the stored rows that point at the old local id are rewritten
 * with the record and public ids the server returned, so the passes that follow send server ids. A
 * row is deleted only after its own upload succeeds, so a failed upload stays queued for the next
 * run. The two Synchronise overloads run the same passes on a background task and then refresh
 * object sets, using flags on StaticData so that a manual run and an automatic run do not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iService.Helpers
{
    /// <summary>
    /// Instances hold no fields of their own: every pass is static and works only through the
    /// database and StaticData singletons, so calls made through different instances read and
    /// delete the same queued rows.
    /// </summary>
    public class LanneviaUpload
    {
        /// <summary>
        /// Each construction replaces the shared ActiveToken on StaticData with a fresh empty
        /// TokenResponse, so any token held there before is dropped for every caller, not just for
        /// this instance.
        /// </summary>
        public LanneviaUpload()
        {
            // Just in case!
            Models.StaticData.Instance.ActiveToken = new Connector.Model.TokenResponse();
        }

        /// <summary>
        /// Upload an attchment
        /// </summary>
        /// <param name="attachmentsModel"></param>
        /// <returns></returns>
        public async Task UploadAttachment(Models.AttachmentsModel attachmentsModel)
        {
            // The attachment row is written before the network check, so it stays queued whether
            // or not the device is online; UploadStoredAttachments later sends every stored
            // attachment, this one included, and deletes each one that went through.
            var activityPopup = new Views.Popup.ActivityPopup();
            try
            {
                // The popup is pushed before any work so that the Message and Progress text set by
                // the passes has somewhere to appear; the finally block removes it on every path,
                // errors included.
                await PopupNavigation.Instance.PushAsync(activityPopup);
                Models.ViewModels.ActivityPopupViewModel.Instance.Message = "Storing Attachment";
                // Pauses 200 ms after setting the message, before the blocking database and
                // network calls start on this same flow.
                await Task.Delay(200);
                Sqlite.SqlDbBase.Instance.InsertOrUpdate(attachmentsModel);

                // Only NetworkAccess.Internet counts as online here; None, Local,
                // ConstrainedInternet and Unknown all take the stored-for-later branch and no
                // upload is tried.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    Display.DisplayMessage(
                                            Resources.AppResources.Attachment + " " + Resources.AppResources.Stored.ToLower() + "...",
                                            Resources.AppResources.YourAttachmentHasBeenStoredAndWillBeUploaded
                                            + ".",
                                            Resources.AppResources.OK);
                }
                else
                {
                    // The discards only drop the returned response objects; these calls are
                    // synchronous and finish here, in order, before the message. New items go
                    // first so their server ids are written into stored attachment rows before
                    // UploadStoredAttachments reads those rows.
                    _ = ProcessNewUploads();
                    _ = ProcessNewRelatedUploads();

                    UploadStoredUpdates();
                    UploadStoredRelatedUpdates();

                    UploadStoredAttachments();

                    Display.DisplayMessage(
                                                Resources.AppResources.AttachmentUploaded,
                                                Resources.AppResources.YourAttachmentUploadedToLannevia
                                                + ".",
                                                Resources.AppResources.OK);
                }
            }
            catch (Exception ex)
            {
                // Any exception from storing, from a pass or from a service call ends up here.
                // Rows already written to the database stay there, so the unfinished work is
                // picked up by a later run.
                Display.DisplayMessage("Attachment upload Error", ex.Message, "OK");
            }
            finally
            {
                // reset timer...
                Helpers.LanneviaConnector.LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);

                // Close popup
                await PopupNavigation.Instance.RemovePageAsync(activityPopup);
            }
        }

        /// <summary>
        /// Upload a user add/edit request
        /// </summary>
        /// <param name="businessObjectUploadModel"></param>
        /// <param name="relatedBusinessObjectUploadModel"></param>
        /// <param name="attachmentsModels"></param>
        /// <param name="lanneviaBusinessObject"></param>
        /// <returns></returns>
        public async Task UploadBusinessObject(Models.BusinessObjectUploadModel businessObjectUploadModel, Models.RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel = null, List<Models.AttachmentsModel> attachmentsModels = null, Models.BusinessObjects.LanneviaBusinessObject lanneviaBusinessObject = null)
        {
            // Writes the main edit, its optional related change and any attachments locally, then
            // runs every pass when online. The completion message appears only for a new item
            // whose own upload came back from the server.
            var activityPopup = new Views.Popup.ActivityPopup();
            try
            {
                // With ConfigureAwait(false), the code after this await is not bound to resume on
                // the captured synchronization context, so the rest of the method may continue on
                // a thread-pool thread.
                await PopupNavigation.Instance.PushAsync(activityPopup).ConfigureAwait(false);
                Models.ViewModels.ActivityPopupViewModel.Instance.Message = "Storing item";
                await Task.Delay(200);

                // Store upload in database. Updateing any GeoLocation fields.
                StoreSaveRequest(businessObjectUploadModel, lanneviaBusinessObject);

                // Store any related object changes
                if (relatedBusinessObjectUploadModel != null)
                {
                    // The related change is stored exactly as given, without the geolocation
                    // update and dirty-field trimming that StoreRelatedSaveRequest applies to
                    // related uploads.
                    Sqlite.SqlDbBase.Instance.InsertOrUpdate(relatedBusinessObjectUploadModel);
                }

                // Store any attachments
                if (attachmentsModels != null)
                {
                    // Each attachment is written with InsertOrUpdate; an empty list stores
                    // nothing, and a null list skips this block entirely.
                    foreach (var model in attachmentsModels)
                    {
                        Sqlite.SqlDbBase.Instance.InsertOrUpdate(model);
                    }
                }

                // The Summary row supplies only the display name used in the messages.
                // SingleOrDefault gives null when no Summary row has this BusObId, which the ?.
                // below tolerates. It throws when more than one row does, and the catch then
                // reports that exception as an upload error.
                var summaryItem = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Connector.Model.Summary>().SingleOrDefault(x => x.BusObId == businessObjectUploadModel.BusObId);

                // Example: UploadType "New" with a Summary name "Task" gives "New Task"; any other
                // upload type gives "Task Update". With no Summary row the name is empty, giving
                // "New " or " Update".
                var itemType = businessObjectUploadModel.UploadType == "New" ? "New " + summaryItem?.Name :
                                    summaryItem?.Name + " Update";

                // When offline, the message is shown and the method returns. The finally block
                // still runs, so the popup is removed and ServiceLogoutUserV1(false) is called on
                // this path too.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    Display.DisplayMessage(
                                            itemType + " " + Resources.AppResources.Stored.ToLower() + "...",
                                            Resources.AppResources.Your + " " + summaryItem?.Name + " " + Resources.AppResources.HasBeenStoredAndWillBeUploaded
                                            + ".",
                                            Resources.AppResources.OK);
                    return;
                }

                // The item's local BusObRecId is passed so that ProcessNewUploads hands back the
                // server response for this exact row. An upload whose type is not "New" is not
                // picked up by that pass, so no response for it comes back here.
                var uploadResult = ProcessNewUploads(businessObjectUploadModel.BusObRecId);
                _ = ProcessNewRelatedUploads();

                UploadStoredUpdates();
                UploadStoredRelatedUpdates();

                UploadStoredAttachments();

                // uploadResult is non-null only when this item's new upload succeeded. A
                // successful update shows no message, and a failed new upload shows none either
                // while its row stays queued.
                if (uploadResult != null)
                {
                    if (businessObjectUploadModel.UploadType == "New")
                    {
                        Display.DisplayMessage(
                                                itemType + " " + Resources.AppResources.Stored.ToLower() + "...",
                                                Resources.AppResources.Your + " " + summaryItem?.Name + " " + Resources.AppResources.HasBeenSuccessfullyUploaded
                                                + ".",
                                                Resources.AppResources.OK);
                    }
                }

            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Manual upload Error", ex.Message, "OK");
            }
            finally
            {
                // reset timer...
                Helpers.LanneviaConnector.LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);

                // Close popup
                await PopupNavigation.Instance.RemovePageAsync(activityPopup);
            }
        }

        /// <summary>
        /// Upload a related item changes
        /// </summary>
        /// <param name="relatedBusinessObjectUploadModel"></param>
        /// <returns></returns>
        public async Task UploadRelatedBusinessObject(Models.RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
        {
            var activityPopup = new Views.Popup.ActivityPopup();
            try
            {
                await PopupNavigation.Instance.PushAsync(activityPopup);
                Models.ViewModels.ActivityPopupViewModel.Instance.Message = "Storing item";
                await Task.Delay(200);

                // Store upload in database. Updateing any GeoLocation fields.
                StoreRelatedSaveRequest(relatedBusinessObjectUploadModel);

                // The same Summary lookup as in UploadBusinessObject, keyed on the related item's
                // BusObId. It gives null when no row has that id and throws when more than one
                // does.
                var summaryItem = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Connector.Model.Summary>().SingleOrDefault(x => x.BusObId == relatedBusinessObjectUploadModel.BusObId);

                // Example: a new related item whose Summary name is "Note" gives "New Note"; any
                // other type gives "Note Update".
                var itemType = relatedBusinessObjectUploadModel.UploadType == "New" ? "New " + summaryItem?.Name :
                                    summaryItem?.Name + " Update";

                // Only a new related item stops here when offline. A related update goes on to the
                // upload passes even without internet access.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet && relatedBusinessObjectUploadModel.UploadType == "New")
                {
                    Display.DisplayMessage(
                                            itemType + " " + Resources.AppResources.Stored.ToLower() + "...",
                                            Resources.AppResources.Your + " " + summaryItem?.Name + " " + Resources.AppResources.HasBeenStoredAndWillBeUploaded
                                            + ".",
                                            Resources.AppResources.OK);
                    // The popup is removed here, before returning, and the finally block checks
                    // PopupStack so that it does not try to remove the same popup a second time.
                    await PopupNavigation.Instance.RemovePageAsync(activityPopup);
                    return;
                }

                _ = ProcessNewUploads();
                // Passing the local BusObRecId makes ProcessNewRelatedUploads return the response
                // for this row only if it was stored as "New" and its upload succeeded; otherwise
                // uploadResult stays null.
                var uploadResult = ProcessNewRelatedUploads(relatedBusinessObjectUploadModel.BusObRecId);

                UploadStoredUpdates();
                UploadStoredRelatedUpdates();

                UploadStoredAttachments();
                // The success message is shown only for a new related item whose own upload
                // returned a response; updates finish silently.
                if (uploadResult != null)
                {
                    if (relatedBusinessObjectUploadModel.UploadType == "New")
                    {
                        Display.DisplayMessage(
                                                itemType + " " + Resources.AppResources.Stored.ToLower() + "...",
                                                Resources.AppResources.Your + " " + summaryItem?.Name + " " + Resources.AppResources.HasBeenSuccessfullyUploaded
                                                + ".",
                                                Resources.AppResources.OK);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows already stored before the exception stay in the database and are retried by
                // a later upload or synchronise run.
                Display.DisplayMessage("Manual related upload Error", ex.Message, "OK");
            }
            finally
            {
                // reset timer...
                Helpers.LanneviaConnector.LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
                // The Contains check skips RemovePageAsync when the popup has already been removed
                // on the offline path or was never pushed because PushAsync threw.
                if (PopupNavigation.Instance.PopupStack.Contains(activityPopup))
                {
                    await PopupNavigation.Instance.RemovePageAsync(activityPopup);
                }
            }
        }

        /// <summary>
        /// Synchronise for all items
        /// </summary>
        /// <param name="selectLanneviaObjects">All the required items</param>
        /// <returns></returns>
        public async Task Synchronise(List<Models.LanneviaBusinessObjects.UserLanneviaObjects> selectLanneviaObjects)
        {
            // Only one automatic run may wait at a time: a call arriving while another is already
            // polling returns at once without uploading anything. This return sits before the try,
            // so the finally block does not clear the flags of the run that is waiting.
            if (Models.StaticData.Instance.AutomaticUpdateWaiting)
            {
                return;
            }
            try
            {
                // Polls once a second while a manual or an automatic run holds its flag. Waiting
                // is set only inside the loop, so it is true only while this call really has to
                // wait. Example: if a manual run ends 2.5 s after this call, the checks at 0, 1
                // and 2 s find it busy and the check at 3 s lets this run go ahead.
                while (Models.StaticData.Instance.ManualUpdateInProgress || Models.StaticData.Instance.AutomaticUpdateInProgress)
                {
                    Models.StaticData.Instance.AutomaticUpdateWaiting = true;
                    await Task.Delay(1000);
                }
                // Clears the waiting mark and takes the automatic flag; from here on, the finally
                // block releases that flag on every path.
                Models.StaticData.Instance.AutomaticUpdateWaiting = false;
                Models.StaticData.Instance.AutomaticUpdateInProgress = true;

                using (var tokenSource = new CancellationTokenSource())
                {
                    // The passes run on a thread-pool thread in a fixed order. New items and new
                    // related items go first, so the server ids they get are written into stored
                    // updates, related rows and attachments before those passes send them. The
                    // object sets are refreshed from the server only after all uploads have been
                    // tried.
                    var task = Task.Run(() =>
                                        {
                                            // 1) Upload any Stored uploads...
                                            ProcessNewUploads();
                                            ProcessNewRelatedUploads();

                                            // 2) Upload any Updates...
                                            UploadStoredUpdates();
                                            UploadStoredRelatedUpdates();

                                            // 3) Upload any Attachments...
                                            UploadStoredAttachments();

                                            // 4) Synchronise the sets...
                                            foreach (var lanneviaObjects in selectLanneviaObjects)
                                            {
                                                // Each selected set is fetched in turn, with the
                                                // total number of selected sets, 100 and false as
                                                // the other arguments. An empty list fetches nothing
                                                // but still runs the upload passes.
                                                Models.StaticData.Instance.UserSelectLanneviaObjects.GetObjects(
                                                                                                                lanneviaObjects,
                                                                                                                selectLanneviaObjects.Count,
                                                                                                                100,
                                                                                                                false);
                                            }
                                        }, tokenSource.Token);

                    // Awaiting WhenAny over this single task resumes once the task has finished in
                    // any state and does not rethrow the task's exception, so the comparison holds
                    // and the method returns through the finally block.
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                    {
                        // Task completed - hopefully successfully
                        return;
                    }
                    // tell the task we want to cancel
                    tokenSource.Cancel();

                    // wait for the task, observing the cancellation
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                // When Message is null, an empty string is passed as the text.
                Display.DisplayMessage("Automatic Update error", ex.Message ?? "", "OK");
            }
            finally
            {
                // reset timer...
                Models.StaticData.Instance.AutomaticUpdateInProgress = false;
                // ServiceLogoutUserV1(false) is called after every run that got past the waiting
                // check, whether it succeeded or failed.
                Helpers.LanneviaConnector.LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
                // The current object list is sent with the message "ItemList", with the list
                // itself as the sender, so that subscribers refresh after every run, including a
                // failed one.
                MessagingCenter.Send<List<Models.MainScreenItemModel>>(Models.StaticData.Instance.UserSelectLanneviaObjects.GetObjectList(), "ItemList");
            }
        }

        /// <summary>
        /// Synchronise for only one item
        /// </summary>
        /// <param name="lanneviaObjects">The required item</param>
        /// <returns></returns>
        public async Task Synchronise(Models.LanneviaBusinessObjects.UserLanneviaObjects lanneviaObjects)
        {
            // Refreshes one object set on demand. Unlike the automatic overload, it refuses to
            // start while any run is in progress instead of waiting, and it quietly does nothing
            // when offline.
            var activityPopup = new Views.Popup.ActivityPopup();
            try
            {
                // A run already in progress produces a message and an immediate return; this call
                // does not queue behind it.
                if (Models.StaticData.Instance.ManualUpdateInProgress || Models.StaticData.Instance.AutomaticUpdateInProgress)
                {
                    Display.DisplayMessage(Resources.AppResources.UpdateInProgress, Resources.AppResources.UpdateInProgressValue, Resources.AppResources.OK);
                    return;
                }

                // When offline, the call returns without a message. The popup has not been pushed
                // yet, so there is nothing to remove.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return;
                }

                // Forbid automatic updates until this manual updaite is completed
                Models.StaticData.Instance.ManualUpdateInProgress = true;

                // The popup is pushed only after both checks, so neither early return ever leaves
                // it on screen.
                await PopupNavigation.Instance.PushAsync(activityPopup);

                using (var tokenSource = new CancellationTokenSource())
                {
                    // Runs the same upload passes as the automatic overload, then fetches only
                    // this set, passing 1 as the set count and 100, with the remaining argument
                    // left at its default.
                    var task = Task.Run(() =>
                                        {
                                            // 1) Upload any Stored uploads...
                                            ProcessNewUploads();
                                            ProcessNewRelatedUploads();

                                            // 2) Upload any Updates...
                                            UploadStoredUpdates();
                                            UploadStoredRelatedUpdates();

                                            // 3) Upload any Attachments...
                                            UploadStoredAttachments();

                                            // 4) Synchronise the sets...
                                            Models.StaticData.Instance.UserSelectLanneviaObjects.GetObjects(lanneviaObjects, 1, 100);
                                        }, tokenSource.Token);

                    // As in the automatic overload, this await resumes once the task finishes in
                    // any state and does not rethrow the task's exception.
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                    {
                        // Task completed - hopefully successfully
                        return;
                    }
                    // tell the task we want to cancel
                    tokenSource.Cancel();

                    // wait for the task, observing the cancellation
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from checking the flags, pushing the popup or starting the task are
                // reported here with the manual-update title.
                Display.DisplayMessage("Manual Update error", ex.Message ?? "", "OK");
            }
            finally
            {
                // reset timer...
                Models.StaticData.Instance.ManualUpdateInProgress = false;
                // Called on every path through this try, including the early returns for a busy
                // run or no internet access.
                Helpers.LanneviaConnector.LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
                // Subscribers to "ItemList" receive the refreshed list even when nothing was
                // fetched.
                MessagingCenter.Send<List<Models.MainScreenItemModel>>(Models.StaticData.Instance.UserSelectLanneviaObjects.GetObjectList(), "ItemList");
                // The popup is on the stack only if the push above ran, so the Contains check
                // covers the early returns.
                if (PopupNavigation.Instance.PopupStack.Contains(activityPopup))
                {
                    await PopupNavigation.Instance.RemovePageAsync(activityPopup);
                }
            }
        }

        /// <summary>
        /// Store a business object save request
        /// </summary>
        /// <param name="businessObjectUploadModel"></param>
        /// <param name="lanneviaBusinessObject"></param>
        private static void StoreSaveRequest(Models.BusinessObjectUploadModel businessObjectUploadModel, Models.BusinessObjects.LanneviaBusinessObject lanneviaBusinessObject = null)
        {
            // A null upload stores nothing at all, not even the read copy.
            if (businessObjectUploadModel == null)
            {
                return;
            }
            // The cached read copy is either the full business object, when the caller supplies
            // one, or a ReadResponse built from the upload's own ids and fields. It is written
            // before the fields change below, so it holds them as the caller passed them in.
            if (lanneviaBusinessObject != null)
            {
                Sqlite.SqlDbBase.Instance.InsertOrUpdate(lanneviaBusinessObject);
            }
            else
            {
                var readResponse = CreateReadResponse(businessObjectUploadModel);
                if (readResponse != null)
                {
                    Sqlite.SqlDbBase.Instance.InsertOrUpdate(readResponse);
                }
            }
            // .Result waits on the geolocation update synchronously. Only the Fields of its result
            // are kept, and they replace the model's own list.
            businessObjectUploadModel.Fields = GeoLocations.Update(businessObjectUploadModel).Result.Fields;
            // Trimming to dirty fields means the stored upload row carries only changed fields,
            // while the read copy was written before this trimming.
            businessObjectUploadModel.Fields = ClearUnusedFields(businessObjectUploadModel.Fields);

            // The upload row is written last; the passes later pick it up by its UploadType.
            Sqlite.SqlDbBase.Instance.InsertOrUpdate(businessObjectUploadModel);
        }

        /// <summary>
        /// Store a related business object sasve request
        /// </summary>
        /// <param name="relatedBusinessObjectUploadModel"></param>
        private static void StoreRelatedSaveRequest(Models.RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
        {
            // A null related upload stores nothing.
            if (relatedBusinessObjectUploadModel == null)
            {
                return;
            }
            // The related read copy is keyed by Id, the parent record id followed by the item's
            // record id; for example, parent "P1" and item "R7" give "P1R7".
            var relatedReadResponse = CreateRelatedReadResponse(relatedBusinessObjectUploadModel);
            if (relatedReadResponse != null)
            {
                Sqlite.SqlDbBase.Instance.InsertOrUpdate(relatedReadResponse);
            }
            // The geolocation update is awaited synchronously through .Result, and only its Fields
            // replace the model's list before the list is trimmed to dirty fields.
            relatedBusinessObjectUploadModel.Fields = GeoLocations.Update(relatedBusinessObjectUploadModel).Result.Fields;
            relatedBusinessObjectUploadModel.Fields = ClearUnusedFields(relatedBusinessObjectUploadModel.Fields);

            // Written after the read copy, with only dirty fields, ready for the upload passes.
            Sqlite.SqlDbBase.Instance.InsertOrUpdate(relatedBusinessObjectUploadModel);
        }

        /// <summary>
        /// Upload any new items
        /// </summary>
        /// <param name="busObRecId"></param>
        /// <returns></returns>
        private static Connector.Model.SaveResponse ProcessNewUploads(string busObRecId = null)
        {
            // The message goes to the shared popup view model, so it shows in whichever activity
            // popup is open.
            Models.ViewModels.ActivityPopupViewModel.Instance.Message = Resources.AppResources.Uploading + " " + Resources.AppResources.NewItems + "... ";
            Task.Delay(100);
            Connector.Model.SaveResponse returnResult = null;
            // Only rows whose UploadType is exactly "New" are sent here; every other row waits for
            // UploadStoredUpdates.
            var newModels = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Models.BusinessObjectUploadModel>().Where(x => x.UploadType == "New");
            int counter = 0;
            foreach (var model in newModels)
            {
                // counter is pre-incremented, so the first row shows as 1 in the progress line.
                Models.ViewModels.ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.Uploading} {++counter} of {newModels.Count()} {Resources.AppResources.Items}...";
                // Each row is sent as a copy with its ids cleared; a null result means the service
                // call failed or reported an error.
                var uploadResult = UploadStoredNewUploads(model);
                // The stored row is removed only when the upload succeeded, and before the
                // ids are remapped, so the remap step never finds this row under its old id. A
                // failed new upload stays stored for a later pass.
                if (uploadResult != null)
                {
                    Sqlite.SqlDbBase.Instance.DatabaseConnection.Delete(model);
                    // Update any stored relations with the new BusObRecId and new BusObPublicId; delete models and replace with new ones
                    UpdateStoredBusinessObjects(model.BusObRecId, uploadResult.BusObRecId, uploadResult.BusObPublicId);
                    // The caller's row is recognized by its local id, read from the model before
                    // any remap. Example: the caller passes "L1", the row "L1" uploads and the
                    // server returns "S9", and that response is returned. If "L1" failed, null is
                    // returned; if several rows match, the last success wins.
                    if (!string.IsNullOrEmpty(busObRecId) && model.BusObRecId == busObRecId)
                    {
                        returnResult = uploadResult;
                    }
                }
            }
            // Progress is cleared so that the next pass does not start under a stale count.
            Models.ViewModels.ActivityPopupViewModel.Instance.Progress = string.Empty;
            // Returns null when no id was asked for, when no new row had that id, or when that
            // row's upload failed.
            return returnResult;
        }

        /// <summary>
        /// Upload any new related itrems
        /// </summary>
        /// <param name="busObRecId"></param>
        /// <returns></returns>
        private static Connector.Model.RelatedSaveResponse ProcessNewRelatedUploads(string busObRecId = null)
        {
            // Works the same way as ProcessNewUploads, over related-item rows, remapping ids
            // through UpdateStoredRelatedBusinessObjects.
            int counter = 0;
            Models.ViewModels.ActivityPopupViewModel.Instance.Message = Resources.AppResources.Uploading + " " + Resources.AppResources.NewRelatedItems + "... ";
            Task.Delay(100);
            Connector.Model.RelatedSaveResponse returnResult = null;
            // Only related rows typed exactly "New" are sent; related updates wait for
            // UploadStoredRelatedUpdates.
            var newModels = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Models.RelatedBusinessObjectUploadModel>().Where(x => x.UploadType == "New");

            foreach (var model in newModels)
            {
                Models.ViewModels.ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.Uploading} {++counter} of {newModels.Count()} {Resources.AppResources.Items}...";
                // Sent as a copy with its own ids cleared while its parent ids are kept; a null
                // result means the call failed or reported an error.
                var uploadResult = UploadStoredNewRelatedUploads(model);
                if (uploadResult != null)
                {
                    Sqlite.SqlDbBase.Instance.DatabaseConnection.Delete(model);
                    // Update any stored relations with the new BusObRecId and new BusObPublicId; delete models and replace with new ones
                    UpdateStoredRelatedBusinessObjects(model.BusObRecId, uploadResult.BusObRecId, uploadResult.BusObPublicId);
                    // Example: the caller passes "L4", the related row "L4" uploads and gets
                    // "S12", and that response is returned. If no id was passed or that row
                    // failed, the method returns null.
                    if (!string.IsNullOrEmpty(busObRecId) && model.BusObRecId == busObRecId)
                    {
                        returnResult = uploadResult;
                    }
                }
            }
            Models.ViewModels.ActivityPopupViewModel.Instance.Progress = string.Empty;
            // The returned response is null unless the requested related row was found and
            // uploaded during this pass.
            return returnResult;
        }

        /// <summary>
        /// Uplaod a stored new business object
        /// </summary>
        /// <param name="storedItem"></param>
        /// <returns></returns>
        private static Connector.Model.SaveResponse UploadStoredNewUploads(Models.BusinessObjectUploadModel storedItem)
        {
            // Temp clone storedItem (object reference issues with originating item deletion from database etc)
            var businessObjectUploadModel = ObjectClone.CreateDeepCopy(storedItem);

            // Remove the stored internal id's...
            businessObjectUploadModel.BusObRecId = string.Empty;
            // Clearing both ids on the copy sends the request with empty record and public ids,
            // while the stored row keeps its local id so that ProcessNewUploads can remap
            // references to it.
            businessObjectUploadModel.BusObPublicId = string.Empty;

            // Carry out upload
            var uploadResult = BusinessObjectSaveBusinessObjectV1(CreateSaveRequest(businessObjectUploadModel));
            // A null response, or HasError set to true, counts as failure and gives null. HasError
            // null or false counts as success, and the response is returned.
            if (uploadResult == null || (uploadResult.HasError.HasValue && uploadResult.HasError.Value))
            {
                return null;
            }
            return uploadResult;
        }

        /// <summary>
        /// Upload a sotred new related business object
        /// </summary>
        /// <param name="relatedBusinessObjectUploadModel"></param>
        /// <returns></returns>
        private static Connector.Model.RelatedSaveResponse UploadStoredNewRelatedUploads(Models.RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
        {
            // Temp clone storedItem (object reference issues with originating item deletion from database etc)
            var newupload = ObjectClone.CreateDeepCopy(relatedBusinessObjectUploadModel);
            // Both ids are cleared on the copy only; the stored row keeps its local id for the
            // remap that follows a successful upload.
            newupload.BusObPublicId = string.Empty;
            newupload.BusObRecId = string.Empty;

            // Carry out upload
            var uploadResult = BusinessObjectSaveRelatedBusinessObjectV1(CreateRelatedSaveRequest(newupload));
            // The same success rule as for business objects: a null response or HasError true
            // gives null, and anything else is returned.
            if (uploadResult == null || (uploadResult.HasError.HasValue && uploadResult.HasError.Value))
            {
                return null;
            }

            return uploadResult;
        }

        /// <summary>
        /// Upload any stored changes
        /// </summary>
        private static void UploadStoredUpdates()
        {
            // Sets the popup message once for the whole pass before any row is read.
            Models.ViewModels.ActivityPopupViewModel.Instance.Message = Resources.AppResources.Uploading + " " + Resources.AppResources.UpdatedItems + "... ";
            // This runs after ProcessNewUploads, so the rows read here have already been given
            // server ids. Any row still in the table at this point, other than a new item that
            // has not been uploaded yet, is sent as an update.
            var updates = Sqlite.SqlDbBase.Instance.GetTable<Models.BusinessObjectUploadModel>().Where(x => x.UploadType != "New").ToList();
            int counter = 0;
            foreach (var update in updates)
            {
                // updates is a list fixed by ToList, so the total shown stays the same while rows
                // are deleted.
                Models.ViewModels.ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.Uploading} {++counter} of {updates.Count} {Resources.AppResources.Items}...";
                // The request copies the row's ids, fields and cache settings. A CacheScope text
                // that does not name an enum member makes Enum.Parse throw, which ends this pass
                // and leaves the remaining rows stored.
                var saveRequest = CreateSaveRequest(update);
                if (saveRequest != null)
                {
                    var saveResult = BusinessObjectSaveBusinessObjectV1(saveRequest);
                    // The stored update is removed only after the save call succeeds. An exception
                    // or an error response leaves it stored for the next pass.
                    if (saveResult != null && !(saveResult.HasError.HasValue && saveResult.HasError.Value))
                    {
                        // Deletes the row by its key; the next pass no longer sees this update.
                        Sqlite.SqlDbBase.Instance.DatabaseConnection.Delete(update);
                    }
                }
            }
            Models.ViewModels.ActivityPopupViewModel.Instance.Progress = string.Empty;
        }

        /// <summary>
        /// Upload any stored related changes
        /// </summary>
        private static void UploadStoredRelatedUpdates()
        {
            // Sets the popup message for the related-update pass.
            Models.ViewModels.ActivityPopupViewModel.Instance.Message = Resources.AppResources.Uploading + " " + Resources.AppResources.UpdatedRelatedItems + "... ";
            // Takes every related row whose type is anything other than "New", fixed into a list
            // before any upload starts.
            var relupdates = Sqlite.SqlDbBase.Instance.GetTable<Models.RelatedBusinessObjectUploadModel>().Where(x => x.UploadType != "New").ToList();
            int counter = 0;
            foreach (var relupdate in relupdates)
            {
                Models.ViewModels.ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.Uploading} {++counter} of {relupdates.Count} {Resources.AppResources.Items}...";
                // The row is removed only after a successful upload, so a related change that
                // fails stays stored for the next pass.
                var relsaveRequest = CreateRelatedSaveRequest(relupdate);
                // CreateRelatedSaveRequest returns null only for a null row, and such a row is
                // neither sent nor deleted.
                if (relsaveRequest != null)
                {
                    var relsaveResult = BusinessObjectSaveRelatedBusinessObjectV1(relsaveRequest);
                    // Success means a non-null response without HasError set to true; only then is
                    // the row deleted.
                    if (relsaveResult != null && !(relsaveResult.HasError.HasValue && relsaveResult.HasError.Value))
                    {
                        Sqlite.SqlDbBase.Instance.DatabaseConnection.Delete(relupdate);
                    }
                }
            }
            Models.ViewModels.ActivityPopupViewModel.Instance.Progress = string.Empty;
        }

        /// <summary>
        /// Upload any stored attachments
        /// </summary>
        private static void UploadStoredAttachments()
        {
            // Sets the popup message for the attachment pass.
            Models.ViewModels.ActivityPopupViewModel.Instance.Message = Resources.AppResources.Uploading + " " + Resources.AppResources.Attachments + "... ";
            // Reads every stored attachment row, with no filter by item or type, into a fixed
            // list.
            var attachments = Sqlite.SqlDbBase.Instance.GetTable<Models.AttachmentsModel>().ToList();
            int counter = 0;
            foreach (var attachment in attachments)
            {
                Models.ViewModels.ActivityPopupViewModel.Instance.Progress = $"{Resources.AppResources.Uploading} {++counter} of {attachments.Count} {Resources.AppResources.Items}...";
                // The attachment row is deleted only after it is sent, so an upload that throws
                // or fails is retried on a later pass.
                if (BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(attachment) != null)
                    Sqlite.SqlDbBase.Instance.DatabaseConnection.Delete(attachment);
            }
            Models.ViewModels.ActivityPopupViewModel.Instance.Progress = string.Empty;
        }

        /// <summary>
        /// Update busobrec and busobpublicids for upload and stored business objects
        /// </summary>
        /// <param name="storedItemBusObRecId"></param>
        /// <param name="uploadResultBusObRecId"></param>
        /// <param name="uploadResultBusObPublicId"></param>
        private static void UpdateStoredBusinessObjects(string storedItemBusObRecId, string uploadResultBusObRecId, string uploadResultBusObPublicId)
        {
            // Nothing is remapped when the old local id is empty or the server returned no record
            // id.
            if (string.IsNullOrEmpty(storedItemBusObRecId) || string.IsNullOrEmpty(uploadResultBusObRecId))
            {
                return;
            }

            // 1) Update the directly stored user upload
            var businessObjectUploadModel = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Models.BusinessObjectUploadModel>()
                .SingleOrDefault(x => x.BusObRecId == storedItemBusObRecId);
            // SingleOrDefault gives null when no upload row has the old id, and throws when more
            // than one does.
            if (businessObjectUploadModel != null)
            {
                UpdateAndStoreBusinessObjectUploadModel(businessObjectUploadModel, uploadResultBusObRecId, uploadResultBusObPublicId);
            }

            // 2) Update any stored changes related to the above
            var readResponse = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Connector.Model.ReadResponse>()
                .SingleOrDefault(x => x.BusObRecId == storedItemBusObRecId);

            // The read copy is deleted and written again under the new record and public ids.
            if (readResponse != null)
            {
                UpdateAndStoreReadResponse(readResponse, uploadResultBusObRecId, uploadResultBusObPublicId);
            }

            // 3) Update any directly stored related item changes
            var relBusinessObjectUploadModels = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Models.RelatedBusinessObjectUploadModel>().Where(x => x.ParentBusObRecId == storedItemBusObRecId);
            // Related uploads whose parent is this item get the new parent ids, so later related
            // passes send them against the server record.
            foreach (var relBusinessObjectUploadModel in relBusinessObjectUploadModels)
            {
                UpdateParentAndStoreRelatedBusinessObjectUploadModel(relBusinessObjectUploadModel, uploadResultBusObRecId, uploadResultBusObPublicId);
            }

            // 4) Update any stored changes related to the above
            var relReadResponses = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Connector.Model.RelatedBusinessResponse>()
                .Where(x => x.ParentBusObRecId == storedItemBusObRecId);
            // Related read copies under this parent are rekeyed; for example, Id "L1R7" becomes
            // "S9R7" for the new parent id "S9".
            foreach (var relReadResponse in relReadResponses)
            {
                UpdateParentAndStoreRelatedBusinessResponse(relReadResponse, uploadResultBusObRecId, uploadResultBusObPublicId);
            }

            // 5) Now update any stored attachments...
            var attachmentsModels = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Models.AttachmentsModel>().Where(x => x.BusObRecId == storedItemBusObRecId);
            foreach (var attachmentsModel in attachmentsModels)
            {
                // Attachments get only the new record id, because they carry no public id.
                UpdateAndStoreAttachmentsModel(attachmentsModel, uploadResultBusObRecId);
            }
        }

        /// <summary>
        /// Update busobrec and busobpublicids for upload and stored related business objects
        /// </summary>
        /// <param name="storedItemBusObRecId"></param>
        /// <param name="uploadResultBusObRecId"></param>
        /// <param name="uploadResultBusObPublicId"></param>
        private static void UpdateStoredRelatedBusinessObjects(string storedItemBusObRecId, string uploadResultBusObRecId, string uploadResultBusObPublicId)
        {
            // The same guard as for business objects: an empty old id or an empty server id remaps
            // nothing.
            if (string.IsNullOrEmpty(storedItemBusObRecId) || string.IsNullOrEmpty(uploadResultBusObRecId))
            {
                return;
            }

            // 1) Update the directly stored related item upload
            var relBusinessObjectUploadModels = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Models.RelatedBusinessObjectUploadModel>()
                .Where(x => x.BusObRecId == storedItemBusObRecId);
            // Where is used rather than SingleOrDefault, so any number of related rows with the
            // old id are updated, including none.
            foreach (var relBusinessObjectUploadModel in relBusinessObjectUploadModels)
            {
                UpdateAndStoreRelatedBusinessObjectUploadModel(relBusinessObjectUploadModel, uploadResultBusObRecId, uploadResultBusObPublicId);
            }

            // 2) Update any stored changes related to the above
            var relReadResponses = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Connector.Model.RelatedBusinessResponse>()
                .Where(x => x.BusObRecId == storedItemBusObRecId);
            foreach (var relReadResponse in relReadResponses)
            {
                // Each read copy gets the new ids and a rebuilt Id; for example, with parent "P1",
                // old "L3" and new "S5", the Id "P1L3" becomes "P1S5".
                UpdateAndStoreRelatedBusinessResponse(relReadResponse, uploadResultBusObRecId, uploadResultBusObPublicId);
            }
            // 3) Now update any stored attachments...
            var attachmentsModels = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<Models.AttachmentsModel>().Where(x => x.BusObRecId == storedItemBusObRecId);
            foreach (var attachmentsModel in attachmentsModels)
            {
                // Attachments that belong to the related item get its new record id before the
                // attachment pass sends them.
                UpdateAndStoreAttachmentsModel(attachmentsModel, uploadResultBusObRecId);
            }
        }

        /// <summary>
        /// Create a save request object
        /// </summary>
        /// <param name="businessObjectUploadModel"></param>
        /// <returns></returns>
        public static Connector.Model.SaveRequest CreateSaveRequest(Models.BusinessObjectUploadModel businessObjectUploadModel)
        {
            // Every member is read through ?., so a null model gives a request with all members
            // null. CacheScope becomes null when the text is empty or null; otherwise Enum.Parse
            // matches it case-sensitively to a member name and throws ArgumentException when no
            // member has that name.
            var model = new Connector.Model.SaveRequest
            {
                BusObRecId = businessObjectUploadModel?.BusObRecId,
                BusObId = businessObjectUploadModel?.BusObId,
                BusObPublicId = businessObjectUploadModel?.BusObPublicId,
                CacheKey = businessObjectUploadModel?.CacheKey,
                CacheScope = string.IsNullOrEmpty(businessObjectUploadModel?.CacheScope) ? null : (Connector.Model.SaveRequest.CacheScopeEnum?)System.Enum.Parse(typeof(Connector.Model.SaveRequest.CacheScopeEnum), businessObjectUploadModel.CacheScope)
                ,
                Fields = businessObjectUploadModel?.Fields,
                Persist = businessObjectUploadModel?.Persist
            };
            return model;
        }

        /// <summary>
        /// Create a related save request object
        /// </summary>
        /// <param name="relatedBusinessObjectUploadModel"></param>
        /// <returns></returns>
        public static Connector.Model.RelatedSaveRequest CreateRelatedSaveRequest(Models.RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
        {
            // A null related upload gives a null request, which the related pass skips.
            if (relatedBusinessObjectUploadModel == null)
            {
                return null;
            }
            // BusObPublicId is always sent as null, whatever the stored row holds, while the
            // parent ids and RelationshipId are copied across.
            var model = new Connector.Model.RelatedSaveRequest
            {
                BusObRecId = relatedBusinessObjectUploadModel.BusObRecId,
                BusObId = relatedBusinessObjectUploadModel.BusObId,
                BusObPublicId = null,
                CacheKey = relatedBusinessObjectUploadModel.CacheKey,
                CacheScope = string.IsNullOrEmpty(relatedBusinessObjectUploadModel?.CacheScope) ? null : (Connector.Model.RelatedSaveRequest.CacheScopeEnum?)System.Enum.Parse(typeof(Connector.Model.SaveRequest.CacheScopeEnum), relatedBusinessObjectUploadModel.CacheScope),
                Fields = relatedBusinessObjectUploadModel.Fields,
                ParentBusObId = relatedBusinessObjectUploadModel.ParentBusObId,
                ParentBusObPublicId = relatedBusinessObjectUploadModel.ParentBusObPublicId,
                ParentBusObRecId = relatedBusinessObjectUploadModel.ParentBusObRecId,
                Persist = relatedBusinessObjectUploadModel.Persist,
                RelationshipId = relatedBusinessObjectUploadModel.RelationshipId
            };
            return model;
        }

        /// <summary>
        /// Create a read response object
        /// </summary>
        /// <param name="businessObjectUploadModel"></param>
        /// <returns></returns>
        public static Connector.Model.ReadResponse CreateReadResponse(Models.BusinessObjectUploadModel businessObjectUploadModel)
        {
            // A null upload gives no read copy.
            if (businessObjectUploadModel == null)
            {
                return null;
            }
            // Fields is assigned by reference, so the read copy shares the upload's list object at
            // this moment rather than holding a copy of its entries.
            return new Connector.Model.ReadResponse
            {
                BusObRecId = businessObjectUploadModel.BusObRecId,
                BusObId = businessObjectUploadModel.BusObId,
                BusObPublicId = businessObjectUploadModel.BusObPublicId,
                Fields = businessObjectUploadModel.Fields
            };
        }

        /// <summary>
        /// Create an upload object
        /// </summary>
        /// <param name="readResponse"></param>
        /// <param name="uploadType"></param>
        /// <returns></returns>
        public static Models.BusinessObjectUploadModel CreateBusinessObjectUploadModel(Connector.Model.ReadResponse readResponse, Enum.UploadType uploadType)
        {
            // There is no null guard, so a null readResponse throws NullReferenceException.
            // Persist is true and the cache settings are empty strings, which CreateSaveRequest
            // turns into a null CacheScope. UploadType stores the enum member's name, and the
            // passes compare it with "New".
            return new Models.BusinessObjectUploadModel
            {
                BusObRecId = readResponse.BusObRecId,
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                Fields = readResponse.Fields,
                CacheKey = string.Empty,
                CacheScope = string.Empty,
                Persist = true,
                UploadType = uploadType.ToString()
            };
        }

        /// <summary>
        /// Create a new related read response object
        /// </summary>
        /// <param name="relatedBusinessObjectUploadModel"></param>
        /// <returns></returns>
        public static Connector.Model.RelatedBusinessResponse CreateRelatedReadResponse(Models.RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
        {
            // A null related upload gives no read copy.
            if (relatedBusinessObjectUploadModel == null)
            {
                return null;
            }
            // Id joins the parent and item record ids as text; for example, "P1" and "R7" give
            // "P1R7", the same key the remap methods rebuild.
            return new Connector.Model.RelatedBusinessResponse
            {
                Id = relatedBusinessObjectUploadModel.ParentBusObRecId + relatedBusinessObjectUploadModel.BusObRecId,
                BusObRecId = relatedBusinessObjectUploadModel.BusObRecId,
                BusObId = relatedBusinessObjectUploadModel.BusObId,
                BusObPublicId = relatedBusinessObjectUploadModel.BusObPublicId,
                Fields = relatedBusinessObjectUploadModel.Fields,
                ParentBusObRecId = relatedBusinessObjectUploadModel.ParentBusObRecId,
                ParentBusObPublicId = relatedBusinessObjectUploadModel.ParentBusObPublicId,
                ParentBusObId = relatedBusinessObjectUploadModel.ParentBusObId
            };
        }

        /// <summary>
        /// Remove unnecessart fields
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private static List<Connector.Model.FieldTemplateItem> ClearUnusedFields(IEnumerable<Connector.Model.FieldTemplateItem> fields)
        {
            // Keeps only fields whose Dirty is true; false (or null, where the type allows it) is
            // dropped. Example: three fields, one of them dirty, give a one-item list. A null
            // sequence makes Where throw ArgumentNullException.
            return fields.Where(field => field.Dirty == true).ToList();
        }

        /// <summary>
        /// Upload a save request
        /// </summary>
        /// <param name="saveRequest"></param>
        /// <returns></returns>
        private static Connector.Model.SaveResponse BusinessObjectSaveBusinessObjectV1(Connector.Model.SaveRequest saveRequest)
        {
            // Returns the connector's response unchanged; the callers treat null or HasError true
            // as failure.
            return LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(saveRequest);
        }

        /// <summary>
        /// upload a related save request
        /// </summary>
        /// <param name="relatedSaveRequest"></param>
        /// <returns></returns>
        private static Connector.Model.RelatedSaveResponse BusinessObjectSaveRelatedBusinessObjectV1(Connector.Model.RelatedSaveRequest relatedSaveRequest)
        {
            // Returns the connector's related response unchanged; the callers apply the same null
            // and HasError check.
            return LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectSaveRelatedBusinessObjectV1(relatedSaveRequest);
        }

        /// <summary>
        /// Upload an attachment object
        /// </summary>
        /// <param name="attachmentsModel"></param>
        /// <returns></returns>
        private static string BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(Models.AttachmentsModel attachmentsModel)
        {
            // Passes the body, file name, ids, Offset and TotalSize by name; the attachment pass
            // treats any non-null string as success.
            return LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(
                body: attachmentsModel.Body,
                fileName: attachmentsModel.FileName,
                busObId: attachmentsModel.BusObId,
                busObRecId: attachmentsModel.BusObRecId,
                offset: attachmentsModel.Offset,
                totalSize: attachmentsModel.TotalSize
                );
        }

        /// <summary>
        /// Update a read response and store it
        /// </summary>
        /// <param name="readResponse"></param>
        /// <param name="busObRecId"></param>
        /// <param name="busObPublicId"></param>
        private static void UpdateAndStoreReadResponse(Connector.Model.ReadResponse readResponse, string busObRecId, string busObPublicId)
        {
            // Delete runs while the object still holds its old id, so the row stored under that id
            // is removed before the renamed copy is written.
            Sqlite.SqlDbBase.Instance.DatabaseConnection.Delete(readResponse);
            readResponse.BusObRecId = busObRecId;
            readResponse.BusObPublicId = busObPublicId;
            Sqlite.SqlDbBase.Instance.InsertOrUpdate(readResponse);
        }

        /// <summary>
        /// Update a related response and store it
        /// </summary>
        /// <param name="relatedBusinessResponse"></param>
        /// <param name="busObRecId"></param>
        /// <param name="busObPublicId"></param>
        private static void UpdateAndStoreRelatedBusinessResponse(Connector.Model.RelatedBusinessResponse relatedBusinessResponse, string busObRecId, string busObPublicId)
        {
            // The row is removed before its id changes, and its Id key is rebuilt from the new
            // record id before it is stored again.
            Sqlite.SqlDbBase.Instance.DatabaseConnection.Delete(relatedBusinessResponse);
            // Example: with parent "P1" and new record id "S5", the Id becomes "P1S5".
            relatedBusinessResponse.Id = relatedBusinessResponse.ParentBusObRecId + busObRecId;
            relatedBusinessResponse.BusObRecId = busObRecId;
            relatedBusinessResponse.BusObPublicId = busObPublicId;
            Sqlite.SqlDbBase.Instance.InsertOrUpdate(relatedBusinessResponse);
        }

        /// <summary>
        /// Update a parentbusobrec and parentid for a related response and store it
        /// </summary>
        /// <param name="relatedBusinessResponse"></param>
        /// <param name="busObRecId"></param>
        /// <param name="busObPublicId"></param>
        private static void UpdateParentAndStoreRelatedBusinessResponse(Connector.Model.RelatedBusinessResponse relatedBusinessResponse, string busObRecId, string busObPublicId)
        {
            // The row is removed before its parent id changes, and its Id key is rebuilt from the
            // new parent id before it is stored again.
            Sqlite.SqlDbBase.Instance.DatabaseConnection.Delete(relatedBusinessResponse);
            // Example: with new parent id "S9" and child record id "R7", the Id becomes "S9R7".
            relatedBusinessResponse.Id = busObRecId + relatedBusinessResponse.BusObRecId;
            relatedBusinessResponse.ParentBusObRecId = busObRecId;
            relatedBusinessResponse.ParentBusObPublicId = busObPublicId;
            Sqlite.SqlDbBase.Instance.InsertOrUpdate(relatedBusinessResponse);
        }

        /// <summary>
        /// Update a busobrec and busobpublicid for an upload, and store it
        /// </summary>
        /// <param name="businessObjectUploadModel"></param>
        /// <param name="busObRecId"></param>
        /// <param name="busObPublicId"></param>
        private static void UpdateAndStoreBusinessObjectUploadModel(Models.BusinessObjectUploadModel businessObjectUploadModel, string busObRecId, string busObPublicId)
        {
            // Sets both ids on the passed object itself and writes it with InsertOrUpdate.
            businessObjectUploadModel.BusObRecId = busObRecId;
            businessObjectUploadModel.BusObPublicId = busObPublicId;
            Sqlite.SqlDbBase.Instance.InsertOrUpdate(businessObjectUploadModel);
        }

        /// <summary>
        /// Update a parentbusobrec and parentid for a related upload and store it
        /// </summary>
        /// <param name="relatedBusinessObjectUploadModel"></param>
        /// <param name="parentBusObRecId"></param>
        /// <param name="parentBusObPublicId"></param>
        private static void UpdateParentAndStoreRelatedBusinessObjectUploadModel(Models.RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel, string parentBusObRecId, string parentBusObPublicId)
        {
            // Only the parent ids change; the related item's own ids stay as they were.
            relatedBusinessObjectUploadModel.ParentBusObRecId = parentBusObRecId;
            relatedBusinessObjectUploadModel.ParentBusObPublicId = parentBusObPublicId;
            Sqlite.SqlDbBase.Instance.InsertOrUpdate(relatedBusinessObjectUploadModel);
        }

        /// <summary>
        /// Update a busobrec and busobpublicid for an upload, and store it
        /// </summary>
        /// <param name="relatedBusinessObjectUploadModel"></param>
        /// <param name="busObRecId"></param>
        /// <param name="busObPublicId"></param>
        private static void UpdateAndStoreRelatedBusinessObjectUploadModel(Models.RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel, string busObRecId, string busObPublicId)
        {
            // Sets the related item's own record and public ids on the passed object and writes
            // it.
            relatedBusinessObjectUploadModel.BusObRecId = busObRecId;
            relatedBusinessObjectUploadModel.BusObPublicId = busObPublicId;
            Sqlite.SqlDbBase.Instance.InsertOrUpdate(relatedBusinessObjectUploadModel);
        }

        /// <summary>
        /// Update a busobrec for an attachment and store it
        /// </summary>
        /// <param name="attachmentsModel"></param>
        /// <param name="busObRecId"></param>
        private static void UpdateAndStoreAttachmentsModel(Models.AttachmentsModel attachmentsModel, string busObRecId)
        {
            // Attachments carry only the record id, so that is the only field changed before the
            // write.
            attachmentsModel.BusObRecId = busObRecId;
            Sqlite.SqlDbBase.Instance.InsertOrUpdate(attachmentsModel);
        }
    }
}
