using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using iService.Models.LanneviaBusinessObjects;
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
    /// <summary>
    /// Class EventViewModel.
    /// Implements the <see cref="ViewModelBase" />
    /// </summary>
    /// <seealso cref="ViewModelBase" />
    public class EventViewModel : ViewModelBase
    {
        /// <summary>
        /// The today list view
        /// </summary>
        private List<EventsModel> _todayListView;
        /// <summary>
        /// The tomorrow list view
        /// </summary>
        private List<EventsModel> _tomorrowListView;
        /// <summary>
        /// The future list view
        /// </summary>
        private List<EventsModel> _futureListView;
        /// <summary>
        /// The over due list view
        /// </summary>
        private List<EventsModel> _overDueListView;

        /// <summary>
        /// Gets the toolbar.
        /// </summary>
        /// <value>The toolbar.</value>
        public ContentView Toolbar => new Views.ToolBar(this);

        /// <summary>
        /// Gets the refresh command: a pull on a list shows a new Events page, read again from the
        /// local database.
        /// </summary>
        /// <value>The refresh command.</value>
        public ICommand RefreshCommand => new Command(() =>
        {
            Shell.Current.CurrentItem = new Views.Event.Event();
        });

        /// <summary>
        /// Gets or sets the over due list view.
        /// </summary>
        /// <value>The over due list view.</value>
        public List<EventsModel> OverDueListView
        {
            get => _overDueListView;
            set
            {
                _overDueListView = value;
                OnPropertyChanged(nameof(OverDueListView));
            }
        }

        /// <summary>
        /// Gets or sets the future list view.
        /// </summary>
        /// <value>The future list view.</value>
        public List<EventsModel> FutureListView
        {
            get => _futureListView;
            set
            {
                _futureListView = value;
                OnPropertyChanged(nameof(FutureListView));
            }
        }

        /// <summary>
        /// Gets or sets the tomorrow list view.
        /// </summary>
        /// <value>The tomorrow list view.</value>
        public List<EventsModel> TomorrowListView
        {
            get => _tomorrowListView;
            set
            {
                _tomorrowListView = value;
                OnPropertyChanged(nameof(TomorrowListView));
            }
        }

        /// <summary>
        /// Gets or sets the today list view.
        /// </summary>
        /// <value>The today list view.</value>
        public List<EventsModel> TodayListView
        {
            get => _todayListView;
            set
            {
                _todayListView = value;
                OnPropertyChanged(nameof(TodayListView));
            }
        }

        /// <summary>
        /// Gets the item tapped.
        /// </summary>
        /// <value>The item tapped.</value>
        public ICommand ItemTapped => new Command<EventsModel>(OnItemTapped);

        /// <summary>
        /// Called when [item tapped].
        /// </summary>
        /// <param name="eventsModel">The events model.</param>
        private static void OnItemTapped(EventsModel eventsModel)
        {
            // Events without a record id are ignored.
            var busObRecId = eventsModel.BusObRecId;
            if (string.IsNullOrEmpty(busObRecId)) return;

            // The event type must match exactly one Summary name; SingleOrDefault throws when
            // several rows match.
            var summaryObject = SqlDbBase.Instance.DatabaseConnection.Table<Summary>().SingleOrDefault(x => x.Name == eventsModel.EventType);
            if (summaryObject == null) return;
            // The summary name is turned into a type name in this assembly's
            // LanneviaBusinessObjects namespace; unknown names resolve to null and the tap does
            // nothing.
            var objectType = Type.GetType($"{Assembly.GetExecutingAssembly().GetName().Name}.Models.LanneviaBusinessObjects.{summaryObject.Name}");
            if (objectType == null) return;
            // The resolved type needs a public parameterless constructor and must derive from
            // UserLanneviaObjects, or the cast below throws.
            var obj = Activator.CreateInstance(objectType);
            Shell.Current.CurrentItem = ((UserLanneviaObjects)obj).SetUpMainScreen(busObRecId);
        }
    }
}
