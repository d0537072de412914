using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Resources;
using iService.Views.Dialogs.Services.Implementation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
    /// <summary>
    /// Class CustomerListViewModel.
    /// Implements the <see cref="ViewModelBase" />
    /// </summary>
    /// <seealso cref="ViewModelBase" />
    public class CustomerListViewModel : ViewModelBase
    {
        /// <summary>
        /// The customer
        /// </summary>
        private readonly List<Customer> _customer;

        /// <summary>
        /// The item source
        /// </summary>
        private List<Customer> _itemSource;
        
        /// <summary>
        /// The searching
        /// </summary>
        private bool _searching;

        /// <summary>
        /// The identifier
        /// </summary>
        private readonly string _id;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerListViewModel"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public CustomerListViewModel(string id)
        {
            // The full table is loaded once; searches filter this in-memory copy and never
            // requery, so rows added later stay invisible until the view model is recreated.
            ItemSource = _customer = SqlDbBase.Instance.GetTable<Customer>().ToList();
            // The id is the MessagingCenter message name the opener subscribed to, so the reply
            // reaches only that caller.
            _id = id;
        }

        /// <summary>
        /// Gets the close.
        /// </summary>
        /// <value>The close.</value>
        public ICommand Close => new Command(async () =>
        {
            // An empty Customer is sent on close so the subscriber still receives a message and
            // unsubscribes; the subscriber ignores it because its BusObRecId is empty.
            MessagingCenter.Send(new Customer(), _id);
            await PopupNavigation.Instance.PopAsync();
        });

        /// <summary>
        /// Gets or sets the item source.
        /// </summary>
        /// <value>The item source.</value>
        public List<Customer> ItemSource
        {
            get => _itemSource;
            set
            {
                _itemSource = value;
                OnPropertyChanged(nameof(ItemSource));
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CustomerListViewModel"/> is searching.
        /// </summary>
        /// <value><c>true</c> if searching; otherwise, <c>false</c>.</value>
        public bool Searching
        {
            get => _searching;
            set
            {
                _searching = value;
                OnPropertyChanged(nameof(Searching));
            }
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText { get; set; }

        /// <summary>
        /// Gets the item tapped.
        /// </summary>
        /// <value>The item tapped.</value>
        public ICommand ItemTapped => new Command<Customer>(OnItemTapped);

        /// <summary>
        /// Called when [item tapped].
        /// </summary>
        /// <param name="customer">The customer.</param>
        private async void OnItemTapped(Customer customer)
        {
            // The tapped customer goes back under the caller's message name before the popup is
            // removed.
            MessagingCenter.Send(customer, _id);
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Gets the search.
        /// </summary>
        /// <value>The search.</value>
        public ICommand Search => new Command(async () =>
        {
            var newList = new List<Customer>();
            try
            {
                // Searching stays true until the finally block, which clears it together with the
                // new item source.
                Searching = true;
                using var tokenSource = new System.Threading.CancellationTokenSource();
                var task = System.Threading.Tasks.Task.Run(() =>
                {
                    // An empty search text adds nothing; the finally block then restores the full
                    // list instead of this empty result.
                    if (string.IsNullOrEmpty(SearchText)) return;
                    //Lastname
                    newList.AddRange(_customer.FindAll(x => !string.IsNullOrEmpty(x.LastName) && x.LastName.ToLower().Contains(SearchText.ToLower())).ToList());
                    //FirstName
                    newList.AddRange(_customer.FindAll(x => !string.IsNullOrEmpty(x.FirstName) && x.FirstName.ToLower().Contains(SearchText.ToLower())).ToList());
                    //FullName
                    newList.AddRange(_customer.FindAll(x => !string.IsNullOrEmpty(x.FullName) && x.FullName.ToLower().Contains(SearchText.ToLower())).ToList());
                    //Department
                    newList.AddRange(_customer.FindAll(x => !string.IsNullOrEmpty(x.Department) && x.Department.ToLower().Contains(SearchText.ToLower())).ToList());
                    //Phone
                    newList.AddRange(_customer.FindAll(x => !string.IsNullOrEmpty(x.Phone) && x.Phone.ToLower().Contains(SearchText.ToLower())).ToList());
                    //Mobile
                    newList.AddRange(_customer.FindAll(x => !string.IsNullOrEmpty(x.Mobile) && x.Mobile.ToLower().Contains(SearchText.ToLower())).ToList());                
                }, tokenSource.Token);
                // WhenAny over a single task completes only when that task completes, so this
                // branch always returns once the search has ended, and the finally block publishes
                // the results.
                if (await System.Threading.Tasks.Task.WhenAny(task) == task)
                {
                    return;
                }
                tokenSource.Cancel();
                task.Wait(tokenSource.Token);
            }
            catch (Exception ex)
            {
                Display.DisplayMessage(AppResources.LoginError, ex.Message, AppResources.OK);
            }
            finally
            {
                Searching = false;
                // One customer can match several fields, for example both LastName and FullName,
                // so Distinct removes the repeats while keeping first-match order.
                ItemSource = string.IsNullOrEmpty(SearchText) ? _customer : newList.Distinct().ToList();
            }
        });
    }
}
