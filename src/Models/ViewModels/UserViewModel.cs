/*
 * Backs a page that shows one user with an assigned team and lets either be swapped before
 * confirming. The constructor looks the user up by BusObRecId in SQLite and keeps that object and
 * the starting team id as a baseline, which SaveVisible compares against. UserTapped subscribes
 * under a fresh GUID and opens the UserList popup; its reply replaces _user and raises
 * notifications for the bound fields. ItemTapped copies a chosen team onto both the user and
 * Team/TeamId, and Save, after confirmation, broadcasts the user under "UserSelected".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Enum;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Resources;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.Popup;
using iService.Views.User;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
	public class UserViewModel : ViewModelBase
	{
		#region Private Members
		private UserInfo _user;
		private string _id;
		private string _team;
		private string _teamId;
		/// <summary>
		/// Compared by reference in SaveVisible, so any user object delivered by the picker counts
		/// as a change, even one with the same record id.
		/// </summary>
		private readonly UserInfo _oldUser;
		private readonly string _oldteamId;
		#endregion

		#region Constructor
		public UserViewModel(string userRecId, string teamId, string team)
        {
            // SingleOrDefault gives null when no row matches and throws when several rows share
            // the id; with null, the getters below return null through the null-conditional
            // operator.
            _user = _oldUser = SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().SingleOrDefault(x => x.BusObRecId == userRecId);
            _oldteamId = teamId;
            _team = team;
            _teamId = _oldteamId = teamId;
		}
		#endregion

		#region Public Properties
        /// <summary>
        /// Tablets centre the content; every other idiom fills and expands.
        /// </summary>
        public LayoutOptions HorizontalOption => Device.Idiom == TargetIdiom.Tablet ? LayoutOptions.Center : LayoutOptions.FillAndExpand;

		public double WidthRequest => 500;
		public string FirstName => _user?.FirstName;
		public string LastName => _user?.LastName;
		public string FullName => _user?.FullName;
		public string DefaultTeamName => _user?.DefaultTeamName;
		public string DefaultTeamID => _user?.DefaultTeamID;
		public string Phone => _user?.Phone;
		public string CellPhone => _user?.CellPhone;
		public string Email => _user?.Email;
		public string Team { get => _team; set
            {
                _team = value;
                OnPropertyChanged(nameof(Team));
            }
        }
        /// <summary>
        /// Raises no change notification; ItemTapped sets it and SaveVisible reads the backing
        /// field.
        /// </summary>
        public string TeamId { get => _teamId; set => _teamId = value; }

        public ImageSource AvatarImage => _user?.AvatarImage;
		#endregion

		#region Commands
		public ICommand OpenMail => new Command(() =>
        {
	        // A missing user and a missing address share the message but get different titles;
	        // otherwise a mail to the one address is built, passing an empty string and a greeting
	        // made from FullName.
	        if (_user == null)
                Display.DisplayMessage(AppResources.EmailFailed, AppResources.CustomerDetailsNotAvailable, AppResources.OK);
	        else if (string.IsNullOrEmpty(Email))
		        Display.DisplayMessage(AppResources.Attention, AppResources.CustomerDetailsNotAvailable, AppResources.OK);
	        else
	        {
		        var to = new List<string> { Email };
		        var greeting = $"{AppResources.Dear} {FullName}";
		        var mail = new Mail();
		        mail.SendEmail(to, string.Empty, greeting);
	        }
        });

        public ICommand OpenPhone => new Command(() =>
        {
	        if (_user == null)
	        {
		         Display.DisplayMessage(AppResources.CallingFailed, AppResources.CustomerDetailsNotAvailable, AppResources.OK);
		        return;
	        }
	        var numbers = new List<string>();
	        // CellPhone is checked against "N/A" exactly and Phone case-insensitively; the cell
	        // number goes first in the list passed to MakeCall.
	        if (!string.IsNullOrEmpty(CellPhone)
	            && CellPhone != "N/A")
		        numbers.Add(CellPhone);
	        if (!string.IsNullOrEmpty(Phone)
	            && Phone.ToUpper() != "N/A")
		        numbers.Add(Phone);

	        if (!numbers.Any())
	        {
		        Display.DisplayMessage(AppResources.PhoneError, AppResources.CustomerDetailsNotAvailable, AppResources.OK);
		        return;
	        }

	        var phone = new Phone();
	        phone.MakeCall(numbers);
        });


        public ICommand UserTapped => new Command(async () =>
        {
            // A new key for each tap keeps replies meant for an earlier popup from reaching this
            // subscription.
            _id = Guid.NewGuid().ToString();

            MessagingCenter.Subscribe<UserInfo>(this, _id, messageSender =>
            {
                // A null reply, or one without a record id, leaves the current user unchanged; in
                // every case the subscription is dropped after this first message.
                if (messageSender != null && !string.IsNullOrEmpty(messageSender.BusObRecId))
                {
                    _user = messageSender;
                    OnPropertyChanged(nameof(FullName));
                    OnPropertyChanged(nameof(FirstName));
                    OnPropertyChanged(nameof(LastName));
                    OnPropertyChanged(nameof(Email));
                    OnPropertyChanged(nameof(Phone));
                    OnPropertyChanged(nameof(AvatarImage));
                    OnPropertyChanged(nameof(DefaultTeamName));
                    OnPropertyChanged(nameof(CellPhone));
                    // ItemsListView is rebuilt from the new user's Teams, and SaveVisible becomes
                    // true because the object now differs from _oldUser.
                    OnPropertyChanged(nameof(ItemsListView));
                    OnPropertyChanged(nameof(SaveVisible));
	            }
                MessagingCenter.Unsubscribe<UserInfo>(this, _id);
            }, null);
            await PopupNavigation.Instance.PushAsync(new UserList(_id));
        });

        public ICommand ItemTapped => new Command<Team>(OnItemTapped);

        private void OnItemTapped(Team team)
		{
            // Writes the team into the user object itself, which may be the same instance as
            // _oldUser. SaveVisible follows the team id: starting on "T1", tapping "T2" makes it
            // true and tapping "T1" again makes it false while the user is unchanged.
            _user.DefaultTeamName = Team = team.TeamName;
            _user.DefaultTeamID = TeamId = team.TeamId;
            OnPropertyChanged(nameof(SaveVisible));
        }

        /// <summary>
        /// A new collection is built on each read; no user, or a user without teams, gives an
        /// empty list.
        /// </summary>
        public ObservableCollection<Team> ItemsListView => new ObservableCollection<Team>(_user?.Teams ?? new List<Team>());

        public ICommand Save => new Command(async () =>
        {
            if (!await new DialogService().ShowConfirmationDialogAsync(AppResources.Attention, AppResources.AreYouSureYouWantToChangeTheOwner, AppResources.YES, AppResources.NO)) return;

            // Only the user is sent; the chosen team travels inside it as DefaultTeamName and
            // DefaultTeamID, and subscribers listen on the fixed key "UserSelected".
            MessagingCenter.Send(_user, "UserSelected");
        });
        public bool SaveVisible => !ReferenceEquals(_oldUser, _user) || _oldteamId != _teamId;
		#endregion
	}
}
