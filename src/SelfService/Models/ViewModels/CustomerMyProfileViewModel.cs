/*
 * Backs the customer profile screen. Profile fields are read live from StaticData's active
 * customer, and the avatar comes from its cached bytes or a bundled placeholder. Changing the
 * avatar runs a camera or file-picker flow and saves the picked file when the one-shot
 * "Attachment" message arrives. Save validates the two password entries and sends the active
 * customer's record with a new MobilePassword on a worker thread behind an activity popup. It then
 * updates the local customer, Settings and the shown page only when a response comes back. A
 * "ProfileImageUpdated" message makes bound views reload the avatar.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.ViewModels;
using iService.Resources;
using iService.SelfService.Views.Profile;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.Popup;
using iService.Views.Profile;
using Xamarin.Forms;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerMyProfileViewModel : ViewModelBase
    {
        private ContentView _profileContent;
        private string _subPage;
        private bool _subPageVisible;

        public CustomerMyProfileViewModel()
        {
            MessagingCenter.Subscribe<string>(this, "ProfileImageUpdated", messageSender =>
            {
                // The payload itself must equal "ProfileImageUpdated". Any other string on this
                // message is ignored.
                if (messageSender == "ProfileImageUpdated")
                    OnPropertyChanged(nameof(ProfileImageSource));
            });
        }

        public ImageSource ProfileImageSource
        {
            get
            {
                // A null or zero-length avatar array falls back to the bundled placeholder image.
                if (StaticData.Instance.CustomerAvatar == null ||
                    StaticData.Instance.CustomerAvatar.Length == 0)
                    return new ImageResourceExtension { Source = "Resources.Images.General.no_image.jpg" }.ProvideValue();

                // The factory makes a new MemoryStream over the current bytes each time the image
                // source is loaded.
                return ImageSource.FromStream(() => new MemoryStream(StaticData.Instance.CustomerAvatar));
            }
        }

        public string SubPage
        {
            get => _subPage;
            set
            {
                _subPage = value;
                OnPropertyChanged("SubPage");
            }
        }

        public bool SubPageVisible
        {
            get => _subPageVisible;
            set
            {
                _subPageVisible = value;
                OnPropertyChanged("SubPageVisible");
            }
        }

        public ContentView ProfileContent
        {
            // Lazily creates the profile view on first read without raising PropertyChanged. Only
            // the setter notifies.
            get { return _profileContent ?? (_profileContent = new CustomerProfile(this)); }
            set
            {
                _profileContent = value;
                OnPropertyChanged("ProfileContent");
            }
        }

        public ICommand ChangePassword =>
        new Command(() =>
        {
            Shell.Current.CurrentItem = new iService.Views.Profile.ChangePassword(this);
        });

        public string Email => StaticData.Instance.ActiveCustomer.ReadFieldInformation("Email");

        public string FullName =>
        StaticData.Instance.ActiveCustomer.ReadFieldInformation("FullName");

        /// <summary>
        /// Shows Phone when it is non-empty and otherwise falls back to Mobile.
        /// </summary>
        public string Phone => StaticData.Instance.ActiveCustomer.ReadFieldInformation(!string.IsNullOrEmpty(StaticData.Instance.ActiveCustomer.ReadFieldInformation("Phone")) ? "Phone" : "Mobile");

        public string Department =>
        StaticData.Instance.ActiveCustomer.ReadFieldInformation("Department");

        public string Office =>
        StaticData.Instance.ActiveCustomer.ReadFieldInformation("Office");

        public string Address1 =>
        StaticData.Instance.ActiveCustomer.ReadFieldInformation("Address1");

        public string Address2 =>
        StaticData.Instance.ActiveCustomer.ReadFieldInformation("Address2");

        public string City =>
        StaticData.Instance.ActiveCustomer.ReadFieldInformation("City");

        public string PostalCodeZip =>
        StaticData.Instance.ActiveCustomer.ReadFieldInformation("PostalCodeZip");

        /// <summary>
        /// Joins with one space, for example City "Oslo" and PostalCodeZip "0150" give "Oslo 0150".
        /// A missing part still leaves the space.
        /// </summary>
        public string CityPostalCodeZip => City + " " + PostalCodeZip;

        public string Country =>
        StaticData.Instance.ActiveCustomer.ReadFieldInformation("Country");

        public ICommand ChangeAvatar => new Command(async () =>
        {
            // A true result picks the camera, and false picks file selection.
            var isCamera = await new DialogService().ShowConfirmationDialogAsync(AppResources.Attachments, string.Empty,
                AppResources.UseCamera, AppResources.AddFiles).ConfigureAwait(false);

            // The ids are null when ReadResponse is null.
            var attachment = new AddAttachment(ReadResponse?.BusObId, ReadResponse?.BusObRecId);

            // Removing any earlier handler first means repeated taps do not stack several save
            // handlers.
            MessagingCenter.Unsubscribe<AttachmentsModel>(this, "Attachment");
            MessagingCenter.Subscribe<AttachmentsModel>(this, "Attachment", async messageSender =>
            {
                if (messageSender != null)
                    await new UserInfoSave().SaveCustomerInfoAsync(messageSender.FileName, messageSender.Body);

                // The handler removes itself after the first message, so each tap saves at most
                // one file. A null message skips the save but still unsubscribes.
                MessagingCenter.Unsubscribe<AttachmentsModel>(this, "Attachment");
            });
            if (isCamera)
                attachment.TakePhoto_OnClicked(256, 256);
            else
                attachment.ChooseAttachment_OnClicked(256, 256);
        });

        public ICommand Save => new Command(async () =>
        {
            // The checks run in order: empty new password, then empty confirmation, then mismatch.
            // Each check stops before any popup or request.
            if (string.IsNullOrEmpty(NewPassword))
            {
                Display.DisplayMessage(AppResources.Attention, "New password empty", AppResources.OK);
                return;
            }

            if (string.IsNullOrEmpty(ConfirmPassword))
            {
                Display.DisplayMessage(AppResources.Attention, "Confirm password empty", AppResources.OK);
                return;
            }

            if (NewPassword != ConfirmPassword)
            {
                Display.DisplayMessage(AppResources.Attention, AppResources.Password_Missmatch, AppResources.OK);
                return;
            }

            var page = new ActivityPopup();

            SaveResponse saveResponse = null;
            try
            {
                await PopupNavigation.Instance.PushAsync(page).ConfigureAwait(false);

                ActivityPopupViewModel.Instance.Message = $"{AppResources.UpdateProfile}...";

                using (CancellationTokenSource tokenSource = new CancellationTokenSource())
                {
                    // The request reuses the active customer's ids and fields and sets
                    // MobilePassword to the confirmed value before saving.
                    var work = Task.Run((() =>
                    {
                        var saveObject = new SaveRequest
                        {
                            BusObId = StaticData.Instance.ActiveCustomer.BusObId,
                            BusObRecId = StaticData.Instance.ActiveCustomer.BusObRecId,
                            Fields = StaticData.Instance.ActiveCustomer.Fields,
                            CacheKey = null,
                            CacheScope = null,
                            Persist = true
                        };

                        saveObject.SetFieldInformation(ConfirmPassword, "MobilePassword", false);

                        saveResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(saveObject, true);
                    }), tokenSource.Token);

                    // Awaiting work after WhenAny rethrows any exception from the save, so the
                    // catch block reports it.
                    if (await Task.WhenAny(work).ConfigureAwait(false) == work) { await work.ConfigureAwait(false); return; }

                    tokenSource.Cancel();
                    work.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage(AppResources.Attention, ex.Message, AppResources.OK);
            }
            finally
            {
                // Success is judged only by a non-null response. The local customer field, the
                // displayed page and Settings.CustomerPassword are updated only in that case.
                if (saveResponse != null)
                {
                    Display.DisplayMessage(AppResources.Change_Successful, AppResources.Change_Successful_value,
                        AppResources.OK);
                    StaticData.Instance.ActiveCustomer.SetFieldInformation(ConfirmPassword, "MobilePassword", false);
                    Device.BeginInvokeOnMainThread(() => Shell.Current.CurrentItem = new CustomerMyProfile());
                    Settings.CustomerPassword = ConfirmPassword;
                }
                // Removes this specific popup instance rather than whatever popup is on top.
                await PopupNavigation.Instance.RemovePageAsync(page);
            }
        });

        /// <summary>
        /// These are plain properties without change notification, written by bindings and read by
        /// Save.
        /// </summary>
        public string NewPassword { get; set; }

        public string ConfirmPassword { get; set; }

        /// <summary>
        /// Navigates to a new profile page instance instead of reusing an existing one.
        /// </summary>
        public ICommand Close => new Command(() =>
        {
            Shell.Current.CurrentItem = new CustomerMyProfile();
        });
    }
}
