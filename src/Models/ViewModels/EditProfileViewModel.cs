using System;
using System.Windows.Input;
using iService.Helpers;
using iService.Resources;
using iService.Views.Profile;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using EntryType = iService.Enum.EntryType;

namespace iService.Models.ViewModels
{
    /// <summary>
    /// Class EditProfileViewModel.
    /// Implements the <see cref="ViewModelBase" />
    /// </summary>
    /// <seealso cref="ViewModelBase" />
    public class EditProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// The user v2
        /// </summary>
        private readonly Connector.Model.UserV2 _userV2;
        /// <summary>
        /// The save visible
        /// </summary>
        private bool _saveVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditProfileViewModel"/> class.
        /// </summary>
        public EditProfileViewModel()
        {
            // Edits go to a clone, so the active user stays unchanged until a save succeeds
            // elsewhere and leaving the screen discards them.
            _userV2 = ObjectClone.CreateNewClone(StaticData.Instance.ActiveUser);
        }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public string Address
        {
            get => _userV2.ReadFieldInformation("Address");
            set
            {
                // Setting an unchanged value returns early, so rebinding never shows the save
                // button.
                if (_userV2.ReadFieldInformation("Address") == value) return;
                _userV2.SetFieldInformation(value, "Address");
                SaveVisible = true;
            }
        }

        /// <summary>
        /// Gets or sets the cell phone.
        /// </summary>
        /// <value>The cell phone.</value>
        public string CellPhone
        {
            get => _userV2.ReadFieldInformation("CellPhone");
            set
            {
                if (_userV2.ReadFieldInformation("CellPhone") == value) return;
                _userV2.SetFieldInformation(value, "CellPhone");
                SaveVisible = true;
            }
        }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        /// <value>The city.</value>
        public string City
        {
            get => _userV2.ReadFieldInformation("City");
            set
            {
                if (_userV2.ReadFieldInformation("City") == value) return;
                _userV2.SetFieldInformation(value, "City");
                SaveVisible = true;
            }
        }

        /// <summary>
        /// Gets the close.
        /// </summary>
        /// <value>The close.</value>
        public ICommand Close => new Command(() =>
        {
            Shell.Current.CurrentItem = new MyProfile();
        });

        /// <summary>
        /// Gets the type of the entry.
        /// </summary>
        /// <value>The type of the entry.</value>
        public EntryType EntryType => EntryType.PhoneNumber;

        /// <summary>
        /// Gets the full name.
        /// </summary>
        /// <value>The full name.</value>
        public string FullName => _userV2.ReadFieldInformation("FullName");

        /// <summary>
        /// Gets or sets the office.
        /// </summary>
        /// <value>The office.</value>
        public string Office
        {
            get => _userV2.ReadFieldInformation("Office");
            set
            {
                if (_userV2.ReadFieldInformation("Office") == value) return;
                _userV2.SetFieldInformation(value, "Office");
                SaveVisible = true;
            }
        }

        /// <summary>
        /// Gets or sets the phone.
        /// </summary>
        /// <value>The phone.</value>
        public string Phone
        {
            get => _userV2.ReadFieldInformation("Phone");
            set
            {
                if (_userV2.ReadFieldInformation("Phone") == value) return;
                _userV2.SetFieldInformation(value, "Phone");
                SaveVisible = true;
            }
        }

        /// <summary>
        /// Gets or sets the name of the province state.
        /// </summary>
        /// <value>The name of the province state.</value>
        public string ProvinceStateName
        {
            get => _userV2.ReadFieldInformation("ProvinceStateName");
            set
            {
                if (_userV2.ReadFieldInformation("ProvinceStateName") == value) return;
                _userV2.SetFieldInformation(value, "ProvinceStateName");
                SaveVisible = true;
            }
        }

        /// <summary>
        /// Gets the save.
        /// </summary>
        /// <value>The save.</value>
        public ICommand Save => new Command(async () =>
        {
            // Saving needs internet access; offline, the user sees a message and nothing is sent.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Display.DisplayMessage(AppResources.Connection_Error, AppResources.Can_only_update_user_profile, AppResources.OK);
                return;
            }
            var saveResults = false;
            try
            {
                // The activity popup is pushed before the try body so the finally block always has
                // a popup to pop.
                await PopupNavigation.Instance.PushAsync(new Views.Popup.ActivityPopup());
                ActivityPopupViewModel.Instance.Message = AppResources.UpdateProfile + "...";
                using var tokenSource = new System.Threading.CancellationTokenSource();
                var task = System.Threading.Tasks.Task.Run(() =>
                    {
                        var save = new UserInfoSave();
                        saveResults = save.SaveUserInfo(_userV2);
                    }
                    , tokenSource.Token);
                // With a single task WhenAny ends only when it does, so the cancel branch is never
                // reached and the wait below only rethrows a failure from the save.
                if (await System.Threading.Tasks.Task.WhenAny(task) != task)
                {
                    tokenSource.Cancel();
                }
                task.Wait(tokenSource.Token);
            }
            catch (Exception ex)
            {
                // Exceptions from the save arrive here wrapped by Wait, so the message is the
                // wrapper's text.
                Display.DisplayMessage("Unknown Error", ex.Message, "OK");
            }
            finally
            {
                // The popup is removed whether the save succeeded, failed or threw.
                await PopupNavigation.Instance.PopAsync();
                if (saveResults)
                {
                   Display.DisplayMessage(AppResources.Update_successful, AppResources.Update_succesfull_Value, AppResources.OK);
                    // The save button hides only after a successful save; on failure it stays
                    // visible for another try.
                    SaveVisible=false;
                }
            }
        });

        /// <summary>
        /// Gets or sets a value indicating whether [save visible].
        /// </summary>
        /// <value><c>true</c> if [save visible]; otherwise, <c>false</c>.</value>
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
        /// Gets or sets the specialty.
        /// </summary>
        /// <value>The specialty.</value>
        public string Specialty
        {
            get => _userV2.ReadFieldInformation("Specialty");
            set
            {
                if (_userV2.ReadFieldInformation("Specialty") == value) return;
                _userV2.SetFieldInformation(value, "Specialty");
                SaveVisible = true;
            }
        }
    }
}
