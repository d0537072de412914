/*
 * Backs the user's own profile screen: read-only properties fetch fields of the active user from
 * StaticData on each read, and ProfileContent holds the view shown in the profile area, swapped
 * between the profile and stats views. ChangeAvatar picks a camera or file image, receives it
 * through an "Attachment" message and saves it with UserInfoSave. ChangeAvatar does not refresh
 * the image itself; a later "ProfileImageUpdated" message makes ProfileImageSource be read again.
 * The ChangePassword view gets this instance, so NewPassword and ConfirmPassword set there are
 * what Save checks and sends. After a successful save, Close rebuilds the MyProfile shell item.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Helpers;
using iService.Resources;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.Profile;
using Command = Xamarin.Forms.Command;

namespace iService.Models.ViewModels
{
    public class MyProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Only string messages named "ProfileImageUpdated" whose sender equals that same text
        /// raise the change, so bindings call ProfileImageSource again and re-read the avatar
        /// bytes.
        /// </summary>
        public MyProfileViewModel()
        {
            MessagingCenter.Subscribe<string>(this, "ProfileImageUpdated", messageSender =>
            {
                if (messageSender == "ProfileImageUpdated")
                    OnPropertyChanged("ProfileImageSource");
            });
        }

        /// <summary>
        /// A new Command is built on every read of this property; passing this makes the
        /// ChangePassword view share this instance's password fields and Save command.
        /// </summary>
        public ICommand ChangePassword
            => new Command(() =>
            {
                Shell.Current.CurrentItem = new ChangePassword(this);
            });

        public ICommand EditProfile
            => new Command(() =>
            {
                Shell.Current.CurrentItem = new EditProfile();
            });

        public string Email => StaticData.Instance.ActiveUser.ReadFieldInformation("Email");

        public string FullName => StaticData.Instance.ActiveUser.ReadFieldInformation("FullName");
        /// <summary>
        /// When ProfileContent already holds a Profile view, nothing happens. Because the
        /// ProfileContent getter creates a Profile when the field is null, a first tap before any
        /// other view was set also returns here. Otherwise a new Profile replaces the content and
        /// the sub-page header is cleared and hidden.
        /// </summary>
        public ICommand MyProfile => new Command(() =>
        {
            if (ProfileContent.GetType() == typeof(Views.Profile.Profile))
                return;

            ProfileContent = new Views.Profile.Profile(this);
            SubPage = string.Empty;
            SubPageVisible = false;
        });

        /// <summary>
        /// The dialog result picks the source: true takes a photo, false opens the file chooser,
        /// both asked for 256 by 256. The earlier subscription is removed first, so repeated taps
        /// leave one handler. The handler removes itself after the first message, so each tap takes
        /// one image. A message with a null Body ends the subscription without saving.
        /// </summary>
        public ICommand ChangeAvatar
            => new Command(async () =>
            {
                var addActtachment =
                    await new DialogService().ShowConfirmationDialogAsync(AppResources.Attachments, string.Empty,
                        AppResources.UseCamera, AppResources.AddFiles).ConfigureAwait(false);

                // ReadResponse may be null here; the ?. then passes null ids to AddAttachment.
                var attachment =
                    new AddAttachment(ReadResponse?.BusObId, ReadResponse?.BusObRecId);
                MessagingCenter.Unsubscribe<AttachmentsModel>(this, "Attachment");
                MessagingCenter.Subscribe<AttachmentsModel>(this, "Attachment",
                    async messageSender =>
                    {
                        if (messageSender.Body != null)
                            await new UserInfoSave().SaveUserInfoAsync(messageSender.FileName,
                                messageSender.Body);

                        MessagingCenter.Unsubscribe<AttachmentsModel>(this, "Attachment");
                    });
                if (addActtachment)
                    attachment.TakePhoto_OnClicked(256, 256);
                else
                    attachment.ChooseAttachment_OnClicked(256, 256);
            });

        public string Office => StaticData.Instance.ActiveUser.ReadFieldInformation("Office");

        /// <summary>
        /// Falls back to CellPhone when Phone is null or empty, so an empty Phone with a set
        /// CellPhone shows the CellPhone value; Phone is read twice, once to test and once to
        /// return.
        /// </summary>
        public string Phone =>
            StaticData.Instance.ActiveUser.ReadFieldInformation(
                !string.IsNullOrEmpty(StaticData.Instance.ActiveUser.ReadFieldInformation("Phone"))
                    ? "Phone"
                    : "CellPhone");

        private ContentView _profileContent;

        public ContentView ProfileContent
        {
            // Created on first read, so the Profile view exists before any command has run.
            get => _profileContent ?? (_profileContent = new Views.Profile.Profile(this));
            set
            {
                _profileContent = value;
                OnPropertyChanged("ProfileContent");
            }
        }

        /// <summary>
        /// The stream factory builds a fresh MemoryStream over the Avatar bytes each time the image
        /// loads. A null or zero-length avatar gives the bundled placeholder image instead.
        /// </summary>
        public ImageSource ProfileImageSource =>
            StaticData.Instance.ActiveUser.Avatar != null &&
            StaticData.Instance.ActiveUser.Avatar.Length > 0
                ? ImageSource.FromStream(() => new MemoryStream(StaticData.Instance.ActiveUser.Avatar))
                : new ImageResourceExtension {Source = "Resources.Images.General.no_image.jpg"}.ProvideValue();

        public string Specialty => StaticData.Instance.ActiveUser.ReadFieldInformation("Specialty");

        /// <summary>
        /// Unlike MyProfile, no type check is made: every tap builds a new Stats view and shows the
        /// "Stats" sub-page header.
        /// </summary>
        public ICommand Stats
            => new Command(() =>
            {
                ProfileContent = new Stats();
                SubPage = "Stats";
                SubPageVisible = true;
            });

        private string _subPage;

        public string SubPage
        {
            get => _subPage;
            set
            {
                _subPage = value;
                OnPropertyChanged("SubPage");
            }
        }

        private bool _subPageVisible;

        public bool SubPageVisible
        {
            get => _subPageVisible;
            set
            {
                _subPageVisible = value;
                OnPropertyChanged("SubPageVisible");
            }
        }

        public string Team => StaticData.Instance.ActiveUser.ReadFieldInformation("DefaultTeamName");

        /// <summary>
        /// Plain auto-properties with no change notification; Save reads them when it runs.
        /// </summary>
        public string NewPassword { get; set; }

        public string ConfirmPassword { get; set; }

        /// <summary>
        /// Save reaches Close after ConfigureAwait(false), so it may run on a worker thread; in
        /// that case the shell change is posted to the main thread.
        /// </summary>
        public ICommand Close
            => new Command(() =>
            {
                if (Device.IsInvokeRequired)
                    Device.BeginInvokeOnMainThread(() => Shell.Current.CurrentItem = new MyProfile());
                else
                    Shell.Current.CurrentItem = new MyProfile();
            });

        public ICommand Save
            => new Command(async () =>
            {
                // Checks run in order: both fields empty, then no internet, then mismatch; each
                // shows its message and stops before any popup or save.
                if (string.IsNullOrEmpty(NewPassword) && string.IsNullOrEmpty(ConfirmPassword))
                {
                    Display.DisplayMessage(AppResources.Password_error, AppResources.PasswordEmpty, AppResources.OK);
                    return;
                }

                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    Display.DisplayMessage(AppResources.Connection_Error, AppResources.Can_only_change_password, AppResources.OK);
                    return;
                }

                if (NewPassword != ConfirmPassword)
                {
                    Display.DisplayMessage(AppResources.Password_error, AppResources.Password_Missmatch, AppResources.OK);
                    return;
                }

                var saveResults = false;
                // A clone of the active user is passed to SaveUserInfo rather than the active user
                // object itself.
                var newUser = ObjectClone.CreateNewClone(StaticData.Instance.ActiveUser);

                try
                {
                    // The popup is pushed inside the try and popped in finally, so it closes after
                    // success and after an exception alike.
                    await PopupNavigation.Instance.PushAsync(new ActivityPopup(), true);
                    ActivityPopupViewModel.Instance.Message = AppResources.UpdateProfile + "...";
                    using var tokenSource = new CancellationTokenSource();
                    // SaveUserInfo runs on a background thread and its result is captured into
                    // saveResults. Wait rethrows a failure of the task, and the catch below shows
                    // its message.
                    var task = Task.Run(() =>
                    {
                        saveResults = new UserInfoSave().SaveUserInfo(newUser, ConfirmPassword);
                    }, tokenSource.Token);

                    var task1 = await Task.WhenAny(new Task[] { task }).ConfigureAwait(false);
                    if (task1 != task) tokenSource.Cancel();

                    task.Wait(tokenSource.Token);

                }
                catch(Exception e)
                {
                    Display.DisplayMessage("Unknown Error", e.Message, "OK");
                }

                finally
                {
                    await PopupNavigation.Instance.PopAsync(true);
                    // On success the message is shown, the view is rebuilt through Close, and
                    // ConfirmPassword is stored as the saved password setting.
                    if (saveResults)
                    {
                        Display.DisplayMessage(AppResources.Change_Successful,
                            AppResources.Change_Successful_value, AppResources.OK);
                        if (Close.CanExecute(null))
                            Close.Execute(null);

                        Helpers.Settings.UserPassword = ConfirmPassword;
                    }
                }
            });
    }
}
