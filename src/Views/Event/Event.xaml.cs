/*
 * Code-behind for a page that sorts locally stored incidents, tasks and approvals into four
 * collapsible lists by deadline: today, tomorrow, future and overdue. The constructor binds a new
 * EventViewModel, hides every list and its up arrow, then starts GetData without awaiting it.
 * GetData reads the three record kinds from the SQLite connection on a thread-pool task. Each
 * reader finds its Summary row by type name, loads the matching ReadResponse rows, parses one
 * deadline field and appends an EventsModel to one of four shared header objects. Back on the main
 * thread, any header left empty gets a single placeholder row and a shorter list, and each arrow
 * pair toggles one list open or closed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Event
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Event : ContentPage
	{
		/// <summary>
		/// Its token is passed to Task.Run in GetData, where it only matters before the work
		/// starts, since the readers never check it; GetData cancels it after the lists are filled.
		/// </summary>
		private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
		public static SvgCachedImage todayImage { get; set; }
		private const string Format = "dd-MM-yyyy HH:mm";
		private readonly List<EventsHeaderModel> _eventHeaders = new List<EventsHeaderModel>();
		/// <summary>
		/// These four buckets are filled by GetData. Each header's Date is fixed relative to
		/// DateTime.Today when the page is built, and items are added to them from the background
		/// task.
		/// </summary>
		private readonly EventsHeaderModel _today = new EventsHeaderModel { Date = DateTime.Today };
		private readonly EventsHeaderModel _tomorrow = new EventsHeaderModel { Date = DateTime.Today.AddDays(1) };
		private readonly EventsHeaderModel _futureDate = new EventsHeaderModel { Date = DateTime.Today.AddDays(2) };
		private readonly EventsHeaderModel _overDueDate = new EventsHeaderModel { Date = DateTime.Today.AddDays(-1) };
		public static ListView todayListView { get; set; }
		/// <summary>
		/// Taken once at construction. Every deadline is compared with this value's date, so a page
		/// left open past midnight keeps its old day boundaries.
		/// </summary>
		public DateTime SystemDate = DateTime.Now;
		public EventsModel events = new EventsModel();
		private EventViewModel _eventViewModel;
		public Event()
		{
			InitializeComponent();
			// The view model must exist before GetData runs, because the readers assign the header
			// objects to its list properties.
			BindingContext = _eventViewModel = new EventViewModel();
			SetProperties();
			// GetData is async void, so the constructor returns before the lists are filled.
			GetData();
		}

		/// <summary>
		/// Starts every section collapsed: the list and its up arrow are hidden and the list height
		/// is 200. GetData later lowers the height to 50 for sections that end up holding only the
		/// placeholder.
		/// </summary>
		private void SetProperties()
		{
			Today_Up_Arrow.IsVisible = false;
			TodayList.IsVisible = false;
			TodayList.HeightRequest = 200;

			Tomorrow_Up_Arrow.IsVisible = false;
			TomorrowList.IsVisible = false;
			TomorrowList.HeightRequest = 200;

			Future_Up_Arrow.IsVisible = false;
			FutureList.IsVisible = false;
			FutureList.HeightRequest = 200;

			Overdue_Up_Arrow.IsVisible = false;
			OverdueList.IsVisible = false;
			OverdueList.HeightRequest = 200;
		}

		/// <summary>
		/// The tap handlers come in down/up pairs, one pair per section. The down arrow shows the
		/// list and swaps to the up arrow, and the up arrow reverses it. They change visibility
		/// only, so list content and the height set by GetData are kept between toggles.
		/// </summary>
		private void Today_Down_Arrow_Image_Tapped(object sender, EventArgs e)
		{
			Today_Down_Arrow.IsVisible = false;
			Today_Up_Arrow.IsVisible = true;
			TodayList.IsVisible = true;
		}

		private void Today_Up_Arrow_Image_Tapped(object sender, EventArgs e)
		{
			Today_Down_Arrow.IsVisible = true;
			Today_Up_Arrow.IsVisible = false;
			TodayList.IsVisible = false;
		}

		private void Tomorrow_Down_Arrow_Image_Tapped(object sender, EventArgs e)
		{
			Tomorrow_Down_Arrow.IsVisible = false;
			Tomorrow_Up_Arrow.IsVisible = true;
			TomorrowList.IsVisible = true;
		}

		private void Tomorrow_Up_Arrow_Image_Tapped(object sender, EventArgs e)
		{
			Tomorrow_Down_Arrow.IsVisible = true;
			Tomorrow_Up_Arrow.IsVisible = false;
			TomorrowList.IsVisible = false;
		}

		private void Future_Down_Arrow_Image_Tapped(object sender, EventArgs e)
		{
			Future_Down_Arrow.IsVisible = false;
			Future_Up_Arrow.IsVisible = true;
			FutureList.IsVisible = true;
		}

		private void Future_Up_Arrow_Image_Tapped(object sender, EventArgs e)
		{
			Future_Down_Arrow.IsVisible = true;
			Future_Up_Arrow.IsVisible = false;
			FutureList.IsVisible = false;
		}
		
		private void Overdue_Down_Arrow_Image_Tapped(object sender, EventArgs e)
		{
			Overdue_Down_Arrow.IsVisible = false;
			Overdue_Up_Arrow.IsVisible = true;
			OverdueList.IsVisible = true;
		}

		private void Overdue_Up_Arrow_Image_Tapped(object sender, EventArgs e)
		{
			Overdue_Down_Arrow.IsVisible = true;
            Overdue_Up_Arrow.IsVisible = false;
			OverdueList.IsVisible = false;
		}
		

		/// <summary>
		/// Get Data From Incident, Task and Approval Local Database.
		/// Data If Within Today, Tomorrow, Future and OverDue
		/// </summary>
		public async void GetData()
		{
			// The empty catch below discards anything thrown here, including a reader failure
			// rethrown by Wait. A failing read therefore leaves the page with whatever was added
			// before it.
			try
			{
				// The three readers run one after another on a thread-pool thread, which keeps
				// database access off the UI thread. This order sets the order of items within
				// each bucket: incidents, then tasks, then approvals.
				Task longTask = Task.Run(() =>
				{
					Models.BusinessObjects.Major.Incident incident = new Models.BusinessObjects.Major.Incident();
                    IncidentEvent(incident);
					
                    Models.BusinessObjects.Major.Task task = new Models.BusinessObjects.Major.Task();
                    TaskEvent(task);


                    Models.BusinessObjects.Major.Approval approval = new Models.BusinessObjects.Major.Approval();
                    ApprovalEvent(approval);
                }, _tokenSource.Token);

				// With a single task, WhenAny completes only when longTask finishes, whether it
				// succeeded or faulted, and it returns that same task, so this test passes once
				// the readers are done. ConfigureAwait(false) lets the continuation run off the UI
				// thread, which is why the UI work goes through BeginInvokeOnMainThread.
				if (await Task.WhenAny(longTask).ConfigureAwait(false) == longTask)
				{
					Device.BeginInvokeOnMainThread((() =>
					{
						// A bucket the readers left empty gets one No Records row. It is bound to
						// the view model here because no reader assigned it, and its list shrinks
						// to 50 so the single row fits. Only the today list also switches to
						// uneven rows.
						if (_today.Count == 0)
						{
							_today.Add(CreateNoRecords());
							_eventViewModel.TodayListView = _today;
							TodayList.HeightRequest = 50;
							TodayList.HasUnevenRows = true;
						}

						if (_tomorrow.Count == 0)
						{
							_tomorrow.Add(CreateNoRecords());
							_eventViewModel.TomorrowListView = _tomorrow;
							TomorrowList.HeightRequest = 50;
						}

						if (_futureDate.Count == 0)
						{
							_futureDate.Add(CreateNoRecords());
							_eventViewModel.FutureListView = _futureDate;
							FutureList.HeightRequest = 50;
						}

						if (_overDueDate.Count == 0)
						{
							_overDueDate.Add(CreateNoRecords());
							_eventViewModel.OverDueListView = _overDueDate;
							OverdueList.HeightRequest = 50;
						}

						_eventHeaders.Add(_today);
						_eventHeaders.Add(_tomorrow);
						_eventHeaders.Add(_futureDate);
						_eventHeaders.Add(_overDueDate);
					}));
				}
				// By this point longTask has finished, so cancelling does not interrupt any
				// reading. Any exception raised by Wait is swallowed by the catch.
				_tokenSource.Cancel();
				longTask.Wait(_tokenSource.Token);
			}
			catch
			{
				// ignored
			}
		}

		/// <summary>
		/// Reads incident records and sorts them by SLAResolveByDeadline. The Summary row is found
		/// by the runtime type name of the passed object, here Incident. SingleOrDefault throws if
		/// more than one row has that name. No row means nothing has been stored yet, so the method
		/// returns and leaves the buckets untouched.
		/// </summary>
		public void IncidentEvent(Models.BusinessObjects.Major.Incident incident)
        {
			Summary incidentSummary = (SqlDbBase.Instance.DatabaseConnection).Table<Summary>().SingleOrDefault(x => x.Name == incident.GetType().Name);

			if (incidentSummary == null) return; // fetch data once it connect to iservice

			// Only ReadResponse rows carrying the summary's BusObId belong to this record kind.
			var incidents = (SqlDbBase.Instance.DatabaseConnection).Table<ReadResponse>().Where(x => x.BusObId == incidentSummary.BusObId).ToList();

			if (incidents == null || !incidents.Any()) return; // no any data in database


            foreach (ReadResponse readResponse in incidents)
            {
                // The deadline is parsed with the culture named by the active service's
                // CsmCulture. GetCultureInfo throws for an unknown name, which ends the whole
                // background read. RoundtripKind keeps a UTC or offset marker found in the string
                // as the DateTime Kind.
                bool isDate = DateTime.TryParse(readResponse.ReadFieldInformation("SLAResolveByDeadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var date);


                // Buckets compare calendar days only. With SystemDate on day D, a deadline at any
                // time on D goes to today, one on D+1 goes to tomorrow, and one on D+2 or later
                // goes to future. Anything else, which covers days before D and values that failed
                // to parse, falls to overdue.
                if (isDate && date.Date == SystemDate.Date) // within today
                {
                    _today.Add(CreateIncidentEventModel(readResponse, date));
                    // The view model property is set to the same header object on every match.
                    // GetData sets it only for buckets that no reader touched.
                    _eventViewModel.TodayListView = _today;
                }


                else if (isDate && date.Date == SystemDate.Date.AddDays(1)) // within tomorrow
                {
                    _tomorrow.Add(CreateIncidentEventModel(readResponse, date));
                    _eventViewModel.TomorrowListView = _tomorrow;
                }


                else if ((isDate && date.Date > SystemDate.Date.AddDays(1))) // within future
                {
                    _futureDate.Add(CreateIncidentEventModel(readResponse, date));
                    _eventViewModel.FutureListView = _futureDate;
                }


                else // within overdue
                {
                    // For an unparsed deadline, date is default(DateTime). The model factory
                    // re-parses the field itself and shows N/A for both date and time.
                    _overDueDate.Add(CreateIncidentEventModel(readResponse, date));
                    _eventViewModel.OverDueListView = _overDueDate;
                }
            }
        }

        /// <summary>
        /// Reads task records by DueDate. A Summary flagged as a group also pulls in the
        /// ReadResponse rows of each entry in GroupSummaries, appended after the parent's own rows.
        /// A Group value of null or false keeps only the parent's rows.
        /// </summary>
        public void TaskEvent(Models.BusinessObjects.Major.Task task)
        {
            Summary summary = (SqlDbBase.Instance.DatabaseConnection).Table<Summary>().SingleOrDefault(x => x.Name == task.GetType().Name);

            if (summary == null) return; // fetch data once it connect to iservice

			List<ReadResponse> tasks = (SqlDbBase.Instance.DatabaseConnection).Table<ReadResponse>().Where(x => x.BusObId == summary.BusObId).ToList();


			if (summary.Group != null && summary.Group.Value)
            {
                foreach (var groupSummary in summary.GroupSummaries)
                {
                    tasks.AddRange((SqlDbBase.Instance.DatabaseConnection).Table<ReadResponse>().Where(x => x.BusObId == groupSummary.BusObId).ToList());
                }
            }

            else
            {
                tasks = (SqlDbBase.Instance.DatabaseConnection).Table<ReadResponse>().Where(x => x.BusObId == summary.BusObId).ToList();
            }



			if (tasks == null || !tasks.Any()) return; // no any data in database

            foreach (ReadResponse readResponse in tasks)
            {
                bool isDate = DateTime.TryParse(readResponse.ReadFieldInformation("DueDate"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var date);


                // Uses the same day bucketing as IncidentEvent, applied to DueDate, so a task
                // without a parseable DueDate lands in overdue.
                if (isDate && date.Date == SystemDate.Date) // within today
                {
                    _today.Add(CreateTaskEventModel(readResponse, date));
                    _eventViewModel.TodayListView = _today;
                }


                else if (isDate && date.Date == SystemDate.Date.AddDays(1)) // within tomorrow
                {
                    _tomorrow.Add(CreateTaskEventModel(readResponse, date));
                    _eventViewModel.TomorrowListView = _tomorrow;
                }


                else if ((isDate && date.Date > SystemDate.Date.AddDays(1))) // within future
                {
                    _futureDate.Add(CreateTaskEventModel(readResponse, date));
                    _eventViewModel.FutureListView = _futureDate;
                }


                else // within overdue
                {
                    _overDueDate.Add(CreateTaskEventModel(readResponse, date));
                    _eventViewModel.OverDueListView = _overDueDate;
                }
            }
        }

        /// <summary>
        /// Reads approval records with the same summary lookup and early returns as IncidentEvent,
        /// then buckets them by their Deadline field.
        /// </summary>
        public void ApprovalEvent(Models.BusinessObjects.Major.Approval approval)
        {
            Summary approvalSummary = (SqlDbBase.Instance.DatabaseConnection).Table<Summary>().SingleOrDefault(x => x.Name == approval.GetType().Name);

            if (approvalSummary == null) return; // fetch data once it connect to iservice

			var approvals = (SqlDbBase.Instance.DatabaseConnection).Table<ReadResponse>().Where(x => x.BusObId == approvalSummary.BusObId).ToList();

			if (approvals == null || !approvals.Any()) return; // no any data in database


            foreach (ReadResponse readResponse in approvals)
            {
                bool isDate = DateTime.TryParse(readResponse.ReadFieldInformation("Deadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out var date);


                if (isDate && date.Date == SystemDate.Date) // within today
                {
                    _today.Add(CreateApprovalEventModel(readResponse, date));
                    _eventViewModel.TodayListView = _today;
                }


                else if (isDate && date.Date == SystemDate.Date.AddDays(1)) // within tomorrow
                {
                    _tomorrow.Add(CreateApprovalEventModel(readResponse, date));
                    _eventViewModel.TomorrowListView = _tomorrow;
                }


                else if ((isDate && date.Date > SystemDate.Date.AddDays(1))) // within future
                {
                    _futureDate.Add(CreateApprovalEventModel(readResponse, date));
                    _eventViewModel.FutureListView = _futureDate;
                }


                else // within overdue
                {
                    _overDueDate.Add(CreateApprovalEventModel(readResponse, date));
                    _eventViewModel.OverDueListView = _overDueDate;
                }
            }
        }

        /// <summary>
        /// Maps an incident row to the display model: three fixed labels, each paired with a field
        /// value. A missing field gives null, and two fields with the same name make
        /// SingleOrDefault throw. Date and Time re-parse SLAResolveByDeadline themselves and format
        /// it as dd/MM/yyyy and HH:mm, or show N/A when parsing fails. The slash in the date
        /// pattern becomes the current culture's date separator.
        /// </summary>
        private static EventsModel CreateIncidentEventModel(ReadResponse readResponse, DateTime dateTime)
		{
			return new EventsModel
			{
				EventType = "Incident",
				Label1 = "Customer Name:",
				Title = readResponse.Fields.SingleOrDefault(x => x.Name == "CustomerDisplayName")?.Value,
				Label2 = "Description:",
				Description = readResponse.Fields.SingleOrDefault(x => x.Name == "ShortDescription")?.Value,
				Label3 = "Priority:",
				Details = readResponse.Fields.SingleOrDefault(x => x.Name == "Priority")?.Value,
				Date = DateTime.TryParse(readResponse.ReadFieldInformation("SLAResolveByDeadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out DateTime dateObj) ? dateObj.ToString("dd/MM/yyyy") : "N/A",
				Time = DateTime.TryParse(readResponse.ReadFieldInformation("SLAResolveByDeadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out DateTime timeObj) ? timeObj.ToString("HH:mm") : "N/A",
				BusObRecId = readResponse.BusObRecId,
				BusObId = readResponse.BusObId
			};
		}
		/// <summary>
		/// Builds a task row the same way from the Title, Description and Type fields, with date
		/// and time taken from DueDate.
		/// </summary>
		private static EventsModel CreateTaskEventModel(ReadResponse readResponse, DateTime dateTime)
		{
			return new EventsModel
			{
				EventType = "Task",
				Label1 = "Title",
				Title = readResponse.Fields.SingleOrDefault(x => x.Name == "Title")?.Value,
				Label2 = "Description",
				Description = readResponse.Fields.SingleOrDefault(x => x.Name == "Description")?.Value,
				Label3 = "Type",
				Details = readResponse.Fields.SingleOrDefault(x => x.Name == "Type")?.Value,
				Date = DateTime.TryParse(readResponse.ReadFieldInformation("DueDate"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out DateTime dateObj) ? dateObj.ToString("dd/MM/yyyy") : "N/A",
				Time = DateTime.TryParse(readResponse.ReadFieldInformation("DueDate"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out DateTime timeObj) ? timeObj.ToString("HH:mm") : "N/A",
				BusObRecId = readResponse.BusObRecId,
				BusObId = readResponse.BusObId
			};
		}
        /// <summary>
        /// Builds an approval row the same way from ApproverName, Details and ParentTypeName, with
        /// date and time taken from Deadline.
        /// </summary>
        private static EventsModel CreateApprovalEventModel(ReadResponse readResponse, DateTime dateTime)
        {
            return new EventsModel
            {
                EventType = "Approval",
                Label1 = "Approver Name:",
                Title = readResponse.Fields.SingleOrDefault(x => x.Name == "ApproverName")?.Value,
                Label2 = "Details",
                Description = readResponse.Fields.SingleOrDefault(x => x.Name == "Details")?.Value,
                Label3 = "Type:",
                Details = readResponse.Fields.SingleOrDefault(x => x.Name == "ParentTypeName")?.Value,
                Date = DateTime.TryParse(readResponse.ReadFieldInformation("Deadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out DateTime dateObj) ? dateObj.ToString("dd/MM/yyyy") : "N/A",
                Time = DateTime.TryParse(readResponse.ReadFieldInformation("Deadline"), CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), DateTimeStyles.RoundtripKind, out DateTime timeObj) ? timeObj.ToString("HH:mm") : "N/A",
                BusObRecId = readResponse.BusObRecId,
                BusObId = readResponse.BusObId
            };
        }

        /// <summary>
        /// Creates the placeholder row for an empty bucket. It carries only the type text and the
        /// current date and time, with no labels, values or record ids.
        /// </summary>
        private static EventsModel CreateNoRecords()
		{
			return new EventsModel
			{
				EventType = "No Records",
				Date = DateTime.Now.ToString("dd/MM/yyyy"),
				Time = DateTime.Now.ToString("HH:mm"),
			};
		}
	}
}
