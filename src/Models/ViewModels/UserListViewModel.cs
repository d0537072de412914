/*
 * Backs a popup list for picking one of the locally stored users and sending the choice back to
 * whoever opened the popup. The constructor reads every UserInfo row once from the SQLite table
 * into _users, and ItemSource starts as that full list. Search filters the cached list on a
 * background task and replaces ItemSource, whose change notification refreshes the bound list.
 * Tapping a row or closing sends a UserInfo through MessagingCenter under the key given to the
 * constructor, so the caller must subscribe to that key before pushing the popup.
 */
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Resources;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace iService.Models.ViewModels
{
	public class UserListViewModel : ViewModelBase
	{
		#region Private Members
		/// <summary>
		/// Snapshot read at construction; searches filter this list and never reread the database,
		/// so rows stored later appear only in a new instance.
		/// </summary>
		private readonly List<UserInfo> _users;
		private List<UserInfo> _itemSource;
		private bool _searching;
		/// <summary>
		/// MessagingCenter key every reply is sent under; UserViewModel makes a new GUID for each
		/// open and drops its subscription after the first message.
		/// </summary>
		private readonly string _id;
		#endregion

		#region Constructor
		public UserListViewModel(string id)
        {
            _users = SqlDbBase.Instance.GetTable<UserInfo>().ToList();
            ItemSource = _users;
            _id = id;
		}
		#endregion

		#region Commands
		public ICommand Close => new Command(async () =>
        {
            // Closing without a choice still replies, so the caller's subscription is answered;
            // UserViewModel ignores a reply whose BusObRecId is null or empty.
            MessagingCenter.Send(new UserInfo(), _id);
            await PopupNavigation.Instance.PopAsync();
        });

        public List<UserInfo> ItemSource
        {
            get { return _itemSource; }
            set
            {
                _itemSource = value;
                OnPropertyChanged(nameof(ItemSource));
            }
        }
        public bool Searching
        {
            get { return _searching; }
            set
            {
                _searching = value; 
                OnPropertyChanged(nameof(Searching));
            }
        }

        public string SearchText { get; set; }

        public ICommand ItemTapped => new Command<UserInfo>(OnItemTapped);
        private async void OnItemTapped(UserInfo customer)
		{
            // The popup closes before the tapped user goes back under the caller's key.
            await PopupNavigation.Instance.PopAsync();
            MessagingCenter.Send(customer, _id);
        }

        public ICommand Search => new Command(async () =>
		{
            var newList = new List<UserInfo>();

            try
            {
                Searching = true;
                using var tokenSource = new CancellationTokenSource();
                var task = Task.Run(() =>
                {
                    if (string.IsNullOrEmpty(SearchText))
                        return;
                    // Each field is matched as a case-insensitive substring by lower-casing both
                    // sides, with last-name matches first. A user matching several fields is added
                    // several times, e.g. "sm" against LastName "Smith" and DefaultTeamName
                    // "Smithfield" adds that user twice; Distinct in the finally block collapses
                    // such repeats.
                    newList.AddRange(_users.FindAll(x =>
                        !string.IsNullOrEmpty(x.LastName) && x.LastName.ToLower().Contains(SearchText.ToLower()))
                        .ToList());
                    newList.AddRange(_users.FindAll(x =>
                        !string.IsNullOrEmpty(x.FirstName) && x.FirstName.ToLower()
                            .Contains(SearchText.ToLower())).ToList());
                    newList.AddRange(_users.FindAll(x =>
                        !string.IsNullOrEmpty(x.FirstName) && x.FirstName.ToLower()
                            .Contains(SearchText.ToLower())).ToList());
                    newList.AddRange(_users.FindAll(x =>
                        !string.IsNullOrEmpty(x.DefaultTeamName) && x.DefaultTeamName.ToLower()
                            .Contains(SearchText.ToLower())).ToList());
                    newList.AddRange(_users.FindAll(x =>
                        !string.IsNullOrEmpty(x.Phone) && x.Phone.ToLower()
                            .Contains(SearchText.ToLower())).ToList());
                    newList.AddRange(_users.FindAll(x =>
                        !string.IsNullOrEmpty(x.CellPhone) && x.CellPhone.ToLower()
                            .Contains(SearchText.ToLower())).ToList());
                }, tokenSource.Token);
                // Awaits the background filter; the early return still runs the finally block,
                // which publishes the result.
                if (await Task.WhenAny(task).ConfigureAwait(false) == task) return;

                tokenSource.Cancel();
                task.Wait(tokenSource.Token);
            }
            catch (Exception e)
            {
                // An exception from the filter is shown in a dialog; the finally block still
                // clears Searching and publishes whatever newList holds by then.
                Display.DisplayMessage(AppResources.LoginError, e.Message, AppResources.OK);
            }
            finally
            {
                Searching = false;
                // Empty or null search text restores the full cached list instead of showing an
                // empty result.
                ItemSource = string.IsNullOrEmpty(SearchText) ? _users : newList.Distinct().ToList();
            }
        });
		#endregion
	}
}
