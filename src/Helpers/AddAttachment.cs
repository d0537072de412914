/*
 * Builds an attachment model from a camera photo or a picked image file and publishes it through
 * MessagingCenter under the "Attachment" message. Each public method queues its work on the main
 * thread and returns at once. Inside, it checks permissions, gets a file, re-encodes it with
 * FFImageLoading as a JPEG at quality 80 (optionally downsampled), copies the result into a byte
 * array and stamps it with the business object ids given to the constructor. Permission failures
 * and a cancelled capture or pick still publish the model, just without a Body set, so subscribers
 * must handle an attachment that carries no image.
 */
using FFImageLoading;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iService.Helpers
{
    /// <summary>
    /// AddAttachment class
    /// Contains all the logic for taking a photo or attaching a file image to the business object.
    /// </summary>
    public class AddAttachment
    {
        /// <summary>
        /// Business object id and record id copied onto every attachment this instance builds; both
        /// are fixed at construction.
        /// </summary>
        private readonly string _busObId;
        private readonly string _busObRecId;

        /// <summary>
        /// Values are stored as given, with no null or empty check, and end up unchanged in BusObId
        /// and BusObRecId of the published model.
        /// </summary>
        public AddAttachment(string busObId, string busObRecId)
        {
            _busObId = busObId;
            _busObRecId = busObRecId;
        }

        /// <summary>
        /// Take photo event.
        /// </summary>
         public void TakePhoto_OnClicked(int? height = null, int? width = null)
        {
            try
            {
                // Queued on the UI thread because the work shows dialogs and opens the camera; the
                // method returns before any photo exists, so callers get the result only by
                // subscribing to "Attachment".
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Created before the checks so that every early return below can still publish
                    // something to waiting subscribers.
                    var attachment = new Models.AttachmentsModel();

                    // Only reads the current camera permission status and does not prompt for it;
                    // a device without capture support takes the same exit.
                    if (await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>() != PermissionStatus.Granted || !MediaPicker.IsCaptureSupported)
                    {
                        Display.DisplayMessage(Resources.AppResources.No_Camera, Resources.AppResources.No_Camera_Value, Resources.AppResources.OK);
                        // Publishes the empty model so a subscriber waiting for the result is not
                        // left hanging.
                        MessagingCenter.Send(attachment, "Attachment");
                        return;
                    }

                    // Storage read permission is required as well before capture, with the same
                    // message-and-exit handling as the camera check.
                    if(await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.StorageRead>() != PermissionStatus.Granted)
                    {
                        Display.DisplayMessage(Resources.AppResources.StorageError, Resources.AppResources.NoStorageAccess, Resources.AppResources.OK);
                        MessagingCenter.Send(attachment, "Attachment");
                        return;
                    }

                    // Returns null when the user cancels, which skips the block below and
                    // publishes the empty model.
                    var photo = await MediaPicker.CapturePhotoAsync();
                    if (photo != null)
                    {
                        // The wrapper's Stream property is what FFImageLoading reads from below.
                        var attachmentStream = new ImageStream() { FileResult = photo };
                        
                        Stream convertedImage;
                        // Downsampling happens only when both sizes are given; one alone is
                        // ignored and the full size is kept. DownSample takes width first while
                        // this method takes height first, so a call with (600, 800) downsamples to
                        // width 800, height 600.
                        if (width != null && height != null)
                            convertedImage = await ImageService.Instance.LoadStream(attachmentStream.Stream)
                                .DownSample((int)width, (int)height)
                                .AsJPGStreamAsync(80);
                        else
                            convertedImage = await ImageService.Instance.LoadStream(attachmentStream.Stream)
                                    .AsJPGStreamAsync(80);

                        // Copies the whole encoded JPEG into memory; Body and TotalSize below both
                        // come from this array.
                        var bytes = new byte[convertedImage.Length];
                        await convertedImage.ReadAsync(bytes, 0, (int)convertedImage.Length);

                        attachment.BusObRecId = _busObRecId;
                        attachment.BusObId = _busObId;
                        attachment.FileName = photo.FileName;
                        attachment.DisplayText = photo.FileName;
                        attachment.Body = bytes;
                        // Offset 0 with TotalSize equal to the byte count describes the whole
                        // image as one piece.
                        attachment.Offset = 0;
                        attachment.TotalSize = bytes.Length;
                    }
                    // Reached both after a successful capture and when the user cancelled.
                    MessagingCenter.Send(attachment, "Attachment");
                });
            }
            catch (System.Exception ex)
            {
                Display.DisplayMessage("Unknown Error", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Choose image to attach (via file explorer).
        /// </summary>
        public void ChooseAttachment_OnClicked(int? height = null, int? width = null)
        {
            try
            {
                // Same flow as TakePhoto_OnClicked, except that only storage permission is checked
                // and the image comes from the file picker.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var attachment = new Models.AttachmentsModel();

                    if (await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.StorageRead>() != PermissionStatus.Granted)
                    {
                        Display.DisplayMessage(Resources.AppResources.StorageError, Resources.AppResources.NoStorageAccess, Resources.AppResources.OK);
                        MessagingCenter.Send(attachment, "Attachment");
                        return;
                    }

                    // PickOptions.Images limits the picker to image files; a cancelled pick
                    // returns null and publishes the empty model.
                    var file = await FilePicker.PickAsync(PickOptions.Images);
                    if (file != null)
                    {

                        var attachmentStream = new ImageStream() { FileResult = file };

                        Stream convertedImage;
                        // Same rule as for photos: both sizes are needed to downsample, and the
                        // height/width order is swapped when passed to DownSample.
                        if(width != null && height != null)
                            convertedImage = await ImageService.Instance.LoadStream(attachmentStream.Stream)
                                .DownSample((int)width, (int)height)
                                .AsJPGStreamAsync(80);
                        else
                            convertedImage = await ImageService.Instance.LoadStream(attachmentStream.Stream)
                                    .AsJPGStreamAsync(80);

                        var bytes = new byte[convertedImage.Length];
                        await convertedImage.ReadAsync(bytes, 0, (int)convertedImage.Length);

                        attachment.BusObRecId = _busObRecId;
                        attachment.BusObId = _busObId;
                        // The picked file's name is used as both the stored file name and the
                        // display text, although the body is now JPEG data.
                        attachment.FileName = file.FileName;
                        attachment.DisplayText = file.FileName;
                        attachment.Body = bytes;
                        attachment.Offset = 0;
                        attachment.TotalSize = bytes.Length;
                    }
                    // Published whether or not a file was chosen.
                    MessagingCenter.Send(attachment, "Attachment");
                });
            }
            catch (System.Exception ex)
            {
                Display.DisplayMessage("Unknown Error", ex.Message, "OK");
            }
        }
    }
}
