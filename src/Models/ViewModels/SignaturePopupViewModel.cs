/*
 * Collects a signature with the signer's name and designation, stamps the screen with the device's
 * location and time, and captures a screenshot of it. The screenshot is sent as an attachment
 * through MessagingCenter under the return message the caller supplied. The constructor stores the
 * business object identifiers and starts a location permission check without awaiting it. On iOS
 * it also disables the Shell flyout, and only Cancel turns the flyout back on. StrokeCompleted and
 * Cleared toggle IsBlank, which Save checks before doing anything. Save hides its buttons, shows
 * the location labels, waits, screenshots, sends, and then closes the popup through Cancel.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Helpers;
using iService.Interfaces;
using iService.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
    /// <summary>
    /// ViewModel to control Signature Popup
    /// </summary>
    public class SignaturePopupViewModel : ViewModelBase
    {
        /// <summary>
        /// These three identifiers are only copied into the attachment built by CreateAttachment.
        /// </summary>
        private readonly string _busObId;
        private readonly string _busObPublicId;
        private readonly string _busObRecId;
        /// <summary>
        /// Message name used for the MessagingCenter send in Save; the caller must subscribe under
        /// this same name to receive the attachment.
        /// </summary>
        private readonly string _returnMessage;
        private string _altitude;
        private bool _altitudeIsVisible;
        private bool _cancelVisible;
        private string _dateTimeStamp;
        private bool _dateTimeStampIsVisible;
        private string _geoLocation;
        private bool _geoLocationIsVisible;
        private bool _saveVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignaturePopupViewModel" /> class.
        /// </summary>
        /// <param name="busObId">The bus object identifier.</param>
        /// <param name="busObRecId">The bus object record identifier.</param>
        /// <param name="busObPublicId">The bus object public identifier.</param>
        /// <param name="returnMessage">Return message for the caller.</param>
        public SignaturePopupViewModel(string busObId, string busObRecId, string busObPublicId, string returnMessage)
        {
            ClearText = "Clear";
            SaveVisible = true;
            CancelVisible = true;
            // Starting blank means Save is refused until at least one stroke completes.
            IsBlank = true;
            _busObId = busObId;
            _busObRecId = busObRecId;
            _busObPublicId = busObPublicId;
            _returnMessage = returnMessage;
            // SetPermissions is async void, so the constructor returns before the permission check
            // finishes, and its message can appear after the popup is shown.
            SetPermissions();
            //IOS Lock swipe functionality to open Flyout when canvas is being used.
            if (Device.RuntimePlatform == "iOS")
            {
                // The flyout stays disabled until Cancel runs. If CheckDetails fails in Save,
                // Cancel is not reached and the flyout stays locked until the user cancels.
                Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
            }
        }

        public string Altitude
        {
            get => _altitude;
            set
            {
                _altitude = value;
                OnPropertyChanged(nameof(Altitude));
            }
        }

        public bool AltitudeIsVisible
        {
            get => _altitudeIsVisible;
            set
            {
                _altitudeIsVisible = value;
                OnPropertyChanged(nameof(AltitudeIsVisible));
            }
        }

        /// <summary>
        /// A new Command is built on every read. Save calls Cancel.Execute directly to reuse the
        /// same close logic.
        /// </summary>
        public ICommand Cancel => new Command(async () =>
        {
            //Unlock Flyout swipe functionality for IOS only
            if (Device.RuntimePlatform == "iOS")
            {
                Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
            }

            await PopupNavigation.Instance.PopAsync();
        });

        public bool CancelVisible
        {
            get => _cancelVisible;
            set
            {
                _cancelVisible = value;
                OnPropertyChanged(nameof(CancelVisible));
            }
        }

        /// <summary>
        /// Clears the signature.
        /// </summary>
        public ICommand Cleared => new Command(() => IsBlank = true);

        public string ClearText { get; set; }

        public string DateTimeStamp
        {
            get => _dateTimeStamp;
            set
            {
                _dateTimeStamp = value;
                OnPropertyChanged(nameof(DateTimeStamp));
            }
        }

        public bool DateTimeStampIsVisible
        {
            get => _dateTimeStampIsVisible;
            set
            {
                _dateTimeStampIsVisible = value;
                OnPropertyChanged(nameof(DateTimeStampIsVisible));
            }
        }

        public string Designation { get; set; }

        public string FullName { get; set; }

        public string GeoLocation
        {
            get => _geoLocation;
            set
            {
                _geoLocation = value;
                OnPropertyChanged(nameof(GeoLocation));
            }
        }

        public bool GeoLocationIsVisible
        {
            get => _geoLocationIsVisible;
            set
            {
                _geoLocationIsVisible = value;
                OnPropertyChanged("GeoLocationIsVisible");
            }
        }

        /// <summary>
        /// This raises no change notification; it is only read by CheckDetails.
        /// </summary>
        public bool IsBlank { get; set; }

        public ICommand Save => new Command(async () =>
        {
            if (CheckDetails())
            {
                // The permission is only checked here, not requested. If it is not granted, a
                // message is shown and the popup still closes without sending anything.
                if (await new Xamarin.Essentials.Permissions.LocationWhenInUse().CheckStatusAsync() == Xamarin.Essentials.PermissionStatus.Granted)
                {
                    // The location can be null. The null-conditional reads then leave the values
                    // empty, giving text such as "Altitude: ".
                    var location = await GeoLocations.GetGeoLocation();

                    //Update UI to screen shot
                    DateTimeStamp = $@"{Resources.AppResources.DateTime}: {location?.Timestamp.ToLocalTime()} Accuracy: {location?.Accuracy}";
                    GeoLocation = $@"{Resources.AppResources.Longitude}: {location?.Longitude} {Resources.AppResources.Latitude}: {location?.Latitude}";
                    Altitude = $@"{Resources.AppResources.Altitude}: {location?.Altitude}";

                    // Buttons are hidden and the stamp labels shown before the screenshot, so the
                    // captured image contains the location details and no buttons.
                    SaveVisible = false;
                    CancelVisible = false;
                    DateTimeStampIsVisible = true;
                    GeoLocationIsVisible = true;
                    AltitudeIsVisible = true;
                    // The keyboard is dismissed so it does not cover the form in the screenshot.
                    DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();

                    //Placed temporary delay to allow UI chanages
                    await Task.Delay(500);

                    // Captures the whole screen, so everything visible at this moment ends up in
                    // the attachment.
                    var hiResImage = await Xamarin.Essentials.Screenshot.CaptureAsync();

                    //Read attachment stream
                    var bytearray = await hiResImage.OpenReadAsync();
                    using (var reader = new BinaryReader(bytearray))
                    {
                        // Reads the whole stream in one call. The cast to int limits the length to
                        // int.MaxValue bytes.
                        var attachmentData = reader.ReadBytes((int)bytearray.Length);

                        //send Attachment to pervious page
                        MessagingCenter.Send(CreateAttachment(attachmentData), _returnMessage);
                    }
                }
                else
                {
                    Display.DisplayMessage("Location Service", "Turn on location services for security verification of signature captures", "OK");
                }
                // Runs after both branches, so the popup closes and the flyout is restored whether
                // or not an attachment was sent.
                Cancel.Execute(null);
            }
        });

        public bool SaveVisible
        {
            get => _saveVisible;
            set
            {
                _saveVisible = value;
                OnPropertyChanged(nameof(SaveVisible));
            }
        }

        /// <summary>
        /// Stroke Completed = Not blank
        /// </summary>
        public ICommand StrokeCompleted => new Command(() => IsBlank = false);

        /// <summary>
        /// Gets the location details asynchronous.
        /// </summary>
        public async Task GetLocationAsync()
        {
            // Same check as in Save. A denied permission shows a message and skips the location
            // request.
            if (await new Xamarin.Essentials.Permissions.LocationWhenInUse().CheckStatusAsync() != Xamarin.Essentials.PermissionStatus.Granted)
            {
                Display.DisplayMessage("", "Turn on location services for security verification of signature captures", "OK");
                return;
            }
            // The returned location is discarded; Save fetches its own location through
            // GeoLocations.
            await Xamarin.Essentials.Geolocation.GetLocationAsync();
        }

        /// <summary>
        /// Checks the details.
        /// </summary>
        /// <returns></returns>
        private bool CheckDetails()
        {
            // Checks run in the order signature, name, designation, and only the first failing
            // check shows its message.
            if (IsBlank)
            {
                Display.DisplayMessage("Missing Signature...", "Please place your signature on the form.", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(FullName))
            {
                Display.DisplayMessage("Missing Name.", "Please fill in your full name.", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(Designation))
            {
                Display.DisplayMessage("Missing Designation.", "Please fill in your designation.", "OK");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the attachment.
        /// </summary>
        /// <param name="byteArr">The byte arr.</param>
        /// <returns></returns>
        private AttachmentsModel CreateAttachment(byte[] byteArr)
        {
            // The body is the whole screenshot sent in one piece, so Offset is 0 and TotalSize
            // equals its length.
            var attachment = new AttachmentsModel
            {
                BusObId = _busObId,
                BusObRecId = _busObRecId,
                FileName = "Signature_" + _busObPublicId +
                           $"_{FullName}_{Designation}_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}T{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.jpg",
                Body = byteArr,
                Offset = 0,
                TotalSize = byteArr.Length
            };
            return attachment;
        }

        /// <summary>
        /// Sets the permissions.
        /// </summary>
        private async void SetPermissions()
        {
            // Nothing follows the await, so ConfigureAwait(false) only affects where this method
            // finishes, not any later code here.
            await GetLocationAsync().ConfigureAwait(false);
        }
    }
}
