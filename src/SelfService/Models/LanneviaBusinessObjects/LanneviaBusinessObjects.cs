/*
 * Turns customer record types from the Lannevia server into main-screen list rows and detail
 * pages. The abstract base runs a fixed fetch chain in GetObjects: it looks up the selected type's
 * summary by its class name, loads that type's schema, builds an ad-hoc search from the subclass's
 * field names and filters, and maps each returned record through the subclass's CreateMenuItem.
 * Incident and WorkOrder supply the field names, the statuses that count as closed, a status
 * filter built from a second lookup of every status record, the row mapping, and a detail page
 * that may also fetch the owning user and avatar. MainScreenHeader reflects the tab chosen by the
 * most recent GetObjects call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using iService.SelfService.Models.ViewModels;
using iService.Views;
using Xamarin.Forms;
using LanneviaConnector = iService.Helpers.LanneviaConnector;

namespace iService.SelfService.Models.LanneviaBusinessObjects
{
	/// <summary>
	/// Base for one selectable record type; the defaults return empty text, empty lists and blank
	/// pages, so a subclass that overrides nothing yields no fields, no filters and empty rows.
	/// </summary>
	public abstract class CustomerLanneviaObjects
	{
		/// <summary>
		/// Written only by GetObjects and read by MainScreenHeader; it stays false until the first
		/// call, so the header starts as MyItemsText.
		/// </summary>
		private bool _showAllItems;

		/// <summary>
		/// True selects TeamItemsText, which Incident and WorkOrder label as the closed tab, so
		/// this header tracks the last value passed to GetObjects.
		/// </summary>
		public string MainScreenHeader => _showAllItems ? TeamItemsText : MyItemsText;

		/// <summary>
		/// Gets the text for the open (My) items tab
		/// </summary>
		public virtual string MyItemsText => string.Empty;

		/// <summary>
		/// Gets the page for creating a new item
		/// </summary>
		public virtual ContentPage New => new ContentPage();

		public virtual string NewItemText => string.Empty;

		/// <summary>
		/// Gets whether the create new button is visible or not
		/// </summary>
		public virtual bool NewItemVisible => false;

		/// <summary>
		/// Gets the statuses that count as closed
		/// </summary>
		public virtual string[] StatusExclusion => new string[] { };

		/// <summary>
		/// Gets the text for the closed items tab
		/// </summary>
		public virtual string TeamItemsText => string.Empty;

		/// <summary>
		/// Gets the item records from Lannevia for the selected business object
		/// </summary>
		/// <param name="showTeamItems"></param>
		/// <returns>The Business Objects</returns>
		public List<MainScreenItemModel> GetObjects(bool showTeamItems)
		{
			// Stored before the server calls so the header switches tabs even when a lookup below
			// fails and an empty list comes back.
			_showAllItems = showTeamItems;

			// load the summary from the server
			var summary = LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1(StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name);
			// The name looked up is the class name of the object held in StaticData, for example
			// "Incident" or "WorkOrder", not necessarily this instance; renaming a subclass
			// changes which server type is searched.
			if (summary == null)
			{
				// Each of the three server steps ends the chain on null with an empty list, so
				// callers get no rows rather than an exception.
				return new List<MainScreenItemModel>();
			}

			// load the schema from the server
			var schema = LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId);
			if (schema == null)
			{
				return new List<MainScreenItemModel>();
			}

			// search results
			var searchrequest = SearchResultsRequest(StaticData.Instance.CustomerSelectLanneviaObjects, summary, schema, _showAllItems);
			var searchresults = LanneviaConnector.LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(searchrequest);
			if (searchresults == null)
			{
				return new List<MainScreenItemModel>();
			}

			// Every record in the result becomes one row through the selected type's
			// CreateMenuItem, in the order the server returned them.
			return new List<MainScreenItemModel>(searchresults.BusinessObjects.Select(StaticData.Instance.CustomerSelectLanneviaObjects.CreateMenuItem));
		}

		/// <summary>
		/// Builds the ad-hoc search for one type, with at most 1000 rows and only the fields named
		/// in FieldList. A name absent from the schema adds a null id to Fields, and
		/// SingleOrDefault throws if the schema holds two fields with the same name. Filters is
		/// whatever CreateFilter returns, null included.
		/// </summary>
		private static SearchResultsRequest SearchResultsRequest(
			CustomerLanneviaObjects businessObject,
			Summary summary,
			SchemaResponse schema,
			bool closedItems = false)
		{
			return new SearchResultsRequest
			{
				BusObId = summary.BusObId,
				IncludeAllFields = false,
				IncludeSchema = false,
				PageSize = 1000,
				Fields = businessObject.FieldList.Select(
					field =>
						schema.FieldDefinitions.SingleOrDefault(x => x.Name == field)?.FieldId).ToList(),
				Filters = businessObject.CreateFilter(schema, closedItems)
			};
		}

		/// <summary>
		/// Overridden to narrow the search; the empty default adds no filters.
		/// </summary>
		public virtual List<FilterInfo> CreateFilter(SchemaResponse schema, bool closedItems)
		{
			return new List<FilterInfo>();
		}

		/// <summary>
		/// Use this method to create a MainScreenItemModel from the ReadResponse
		/// </summary>
		/// <param name="readResponse"></param>
		/// <returns></returns>
		public virtual MainScreenItemModel CreateMenuItem(ReadResponse readResponse)
		{
			// Default row with no fields set; subclasses read their own field names from the
			// record.
			return new MainScreenItemModel();
		}

		/// <summary>
		/// Builds the detail page for one record; the default is a blank page.
		/// </summary>
		public virtual ContentPage SetUpMainScreen(ReadResponse readResponse)
		{
			return new ContentPage();
		}

		/// <summary>
		/// Field names, not ids; SearchResultsRequest converts them through the schema. Each access
		/// returns a new list.
		/// </summary>
		public virtual List<string> FieldList => new List<string>();

	}

	/// <summary>
	/// Supplies incident fields, the Closed and Resolved statuses, a customer filter on
	/// CustomerRecID and an incident detail page.
	/// </summary>
	public class Incident : CustomerLanneviaObjects
	{
		/// <summary>
		/// Gets the text for the open (My) items tab
		/// </summary>
		public override string MyItemsText => $"{AppResources.Open} {"Incidents"}";

		/// <summary>
		/// Gets the text for the all (Team) items tab
		/// </summary>
		public override string TeamItemsText => $"{AppResources.Closed} {"Incidents"}";

		/// <summary>
		/// Gets the page for creating a new item
		/// </summary>
		public override ContentPage New => new BasePage(new CustomerNewIncidentViewModel());

		public override string NewItemText => $"{AppResources.New} {"Incident"}";

		/// <summary>
		/// Gets whether the create new button is visible or not
		/// </summary>
		public override bool NewItemVisible => true;

		/// <summary>
		/// Gets the statuses that count as closed
		/// </summary>
		public override string[] StatusExclusion => new[] { "Closed", "Resolved" };

		/// <summary>
		/// Create a new filter to add to the search request
		/// </summary>
		/// <param name="schema"></param>
		/// <param name="closedItems"></param>
		/// <returns></returns>
		public override List<FilterInfo> CreateFilter(SchemaResponse schema, bool closedItems)
		{
			// Loads the status type's summary so every defined status can be listed, which lets
			// the filter name each matching status explicitly.
			var s = LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("IncidentStatus");
			// A missing status type or an empty status list returns null, so the search goes out
			// with no filters at all.
			if (s == null) return null;

			// No Fields are set and up to 10000 status records are asked for; each record is then
			// read in full below.
			var sr = new SearchResultsRequest
			{
				IncludeAllFields = false, BusObId = s.BusObId, IncludeSchema = false, PageSize = 10000
			};

			var b = LanneviaConnector.LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(sr);
			if (b == null || !b.BusinessObjects.Any()) return null;

			// The closed branch keeps statuses in StatusExclusion and also limits results to the
			// last year; the open branch keeps every other status and has no date limit.
			if (closedItems)
			{
				// One record read per status entry, then one "eq" filter per kept status. With
				// statuses New, In Progress, Resolved and Closed, the closed tab gets filters for
				// Resolved and Closed, plus the customer and date filters.
				var filters = b.BusinessObjects.Select(item => LanneviaConnector
						              .LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(item.BusObId, item.BusObRecId))
					              .Where(status => StatusExclusion.Contains(status.ReadFieldInformation("Status")))
					              .Select(status => new FilterInfo
					              {
							              FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId,
							              Value = status.ReadFieldInformation("Status"),
							              Operator = "eq"
						              })
					              .ToList();
				// search for all items for the current customer
				filters.Add(new FilterInfo
				{
					FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "CustomerRecID")?.FieldId, Value = StaticData.Instance.ActiveCustomer.BusObRecId, Operator = ""
				});

				// date filter -> only show last 12 months
				filters.Add(new FilterInfo
				{
					FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "CreatedDateTime")?.FieldId,
					Value = DateTime.Now.AddYears(-1)
						.ToString(CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture)),
					Operator = "gt"
				});

				// Order is status filters first, then customer, then date.
				return filters;
			}

			// Open tab: with the same four statuses this yields "eq" filters for New and In
			// Progress, followed by the customer filter.
			var filters2 = b.BusinessObjects.Select(item => LanneviaConnector
					              .LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(item.BusObId, item.BusObRecId))
				              .Where(status => !StatusExclusion.Contains(status.ReadFieldInformation("Status")))
				              .Select(status => new FilterInfo
				              {
						              FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId,
						              Value = status.ReadFieldInformation("Status"),
						              Operator = "eq"
					              })
				              .ToList();

			// search for all items for the current customer
			filters2.Add(new FilterInfo { FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "CustomerRecID")?.FieldId, Value = StaticData.Instance.ActiveCustomer.BusObRecId, Operator = "eq" });

			return filters2;
		}

		/// <summary>
		/// Use this method to create a MainScreenItemModel from the ReadResponse
		/// </summary>
		/// <param name="readResponse"></param>
		/// <returns></returns>
		public override MainScreenItemModel CreateMenuItem(ReadResponse readResponse)
		{
			// Date and Time parse CreatedDateTime separately with the service culture; if parsing
			// fails each falls back to the default DateTime, giving "01/01/0001" and "00:00". The
			// displayed id is the incident type, a space and the public id, for example "Service
			// 12345".
			var item = new MainScreenItemModel
			{
				Description = readResponse.ReadFieldInformation("ShortDescription"),
				Team = readResponse.ReadFieldInformation("AssignedTeam"),
				BusObPublicId = readResponse.ReadFieldInformation("IncidentType") + ' ' + readResponse.BusObPublicId,
				Date = DateTime.TryParse(
					       readResponse.ReadFieldInformation("CreatedDateTime"),
					       CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
					       DateTimeStyles.RoundtripKind,
					       out var time)
					       ? time.ToString("dd/MM/yyyy")
					       : new DateTime().ToString("dd/MM/yyyy"),
				Time = DateTime.TryParse(
					       readResponse.ReadFieldInformation("CreatedDateTime"),
					       CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
					       DateTimeStyles.RoundtripKind,
					       out var time1)
					       ? time1.ToString("HH:mm")
					       : new DateTime().ToString("HH:mm"),
				Icon = iService.Models.BusinessObjects.Major.Incident.StatusImage(
					readResponse.ReadFieldInformation("Status"),
					(Color)Application.Current.Resources["Secondary"],
					(Color)Application.Current.Resources["Primary"]),
				BusObRecId = readResponse.BusObRecId,
				BusObId = readResponse.BusObId,
				OwnedById = readResponse.ReadFieldInformation("AssignedTo"),
				Status = readResponse.ReadFieldInformation("Status")
			};

			return item;
		}

		/// <summary>
		/// Builds the incident detail page, adding the assigned user when AssignedToID is set and
		/// can be looked up.
		/// </summary>
		public override ContentPage SetUpMainScreen(ReadResponse readResponse)
		{
			// A null record gives a blank page instead of an incident page.
			if (readResponse == null)
				return new ContentPage();

			var ownedById = readResponse.ReadFieldInformation("AssignedToID");

			// No assignee means no user lookup; the view model receives null for the assigned
			// user.
			if (string.IsNullOrEmpty(ownedById))
				return new BasePage(new CustomerIncidentViewModel(readResponse, null));

			// Updates the progress popup text before the user and avatar downloads, which can take
			// a moment.
			ActivityPopupViewModel.Instance.Progress = $"{AppResources.Downloading} {AppResources.OwnedBy}";

			var summary = LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("UserInfo", false);
			// Without the UserInfo summary the page opens with no assigned user rather than
			// failing.
			if (summary == null)
				return new BasePage(new CustomerIncidentViewModel(readResponse, null));

			// The result may be null; the null-conditional read below then gives a null avatar and
			// no image download.
			var result = LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(summary.BusObId, ownedById, false);

			var avatar = result?.ReadFieldInformation("Avatar");

			byte[] imageBytes = null;
			if (!string.IsNullOrEmpty(avatar))
			{
				// The avatar field holds a gallery reference, fetched as raw image bytes only when
				// it is non-empty.
				imageBytes = LanneviaConnector.LanneviaCoreApi.Instance.CoreGetGalleryImageV1(avatar);
			}

			// The user record and image bytes, either of which may be null, are passed to
			// CreateSqlModel as they are.
			var sqlAssignedTo = UserInfo.CreateSqlModel(result, imageBytes);
			return new BasePage(new CustomerIncidentViewModel(readResponse, sqlAssignedTo));
		}

		/// <summary>
		/// AssignedToID is requested so SetUpMainScreen can find the assignee.
		/// </summary>
		public override List<string> FieldList => new List<string>
		{
			"ShortDescription",
			"AssignedTeam",
			"AssignedToID",
			"IncidentType",
			"CreatedDateTime",
			"Status"
		};

	}

	/// <summary>
	/// Same flow as Incident, with WorkOrderStatus as the status type, Closed and Work Complete as
	/// closed statuses, CustomerID as the customer field and OwnedByID as the owner.
	/// </summary>
	public class WorkOrder : CustomerLanneviaObjects
	{
		/// <summary>
		/// Gets the text for the open (My) items tab
		/// </summary>
		public override string MyItemsText => $"{AppResources.Open} {"WO"}";

		/// <summary>
		/// Gets the text for the all (Team) items tab
		/// </summary>
		public override string TeamItemsText => $"{AppResources.Closed} {"WO"}";

		/// <summary>
		/// Gets the page for creating a new item
		/// </summary>
		public override ContentPage New => new BasePage(new CustomerNewWorkOrderViewModel());

		public override string NewItemText => $"{AppResources.New} {"WO"}";

		/// <summary>
		/// Gets whether the create new button is visible or not
		/// </summary>
		public override bool NewItemVisible => true;

		/// <summary>
		/// Gets the statuses that count as closed
		/// </summary>
		public override string[] StatusExclusion => new[] { "Closed", "Work Complete" };

		/// <summary>
		/// Create a new filter to add to the search request
		/// </summary>
		/// <param name="schema"></param>
		/// <param name="closedItems"></param>
		/// <returns></returns>
		public override List<FilterInfo> CreateFilter(SchemaResponse schema, bool closedItems)
		{
			// Same status-lookup approach as Incident, against the work order status type.
			var s = LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("WorkOrderStatus");
			if (s == null) return null;

			var sr = new SearchResultsRequest
			{
				IncludeAllFields = false, BusObId = s.BusObId, IncludeSchema = false, PageSize = 10000
			};

			var b = LanneviaConnector.LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(sr);
			// Null here leaves the search request without filters.
			if (b == null || !b.BusinessObjects.Any()) return null;

			if (closedItems)
			{
				// Closed tab: one "eq" filter per status in StatusExclusion, then the customer
				// filter and a created-within-the-last-year filter formatted in the service
				// culture.
				var filters = b.BusinessObjects.Select(item => LanneviaConnector
						              .LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(item.BusObId, item.BusObRecId))
					              .Where(status => StatusExclusion.Contains(status.ReadFieldInformation("Status")))
					              .Select(status => new FilterInfo
					              {
							              FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId,
							              Value = status.ReadFieldInformation("Status"),
							              Operator = "eq"
						              })
					              .ToList();
				// search for all items for the current customer
				filters.Add(new FilterInfo
				{
					FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "CustomerID")?.FieldId, Value = StaticData.Instance.ActiveCustomer.BusObRecId, Operator = ""
				});

				// date filter -> only show last 12 months
				filters.Add(new FilterInfo
				{
					FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "CreatedDateTime")?.FieldId,
					Value = DateTime.Now.AddYears(-1)
						.ToString(CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture)),
					Operator = "gt"
				});

				return filters;
			}

			// Open tab: one "eq" filter per status not in StatusExclusion, then the customer
			// filter, with no date limit.
			var filters2 = b.BusinessObjects.Select(item => LanneviaConnector
					              .LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(item.BusObId, item.BusObRecId))
				              .Where(status => !StatusExclusion.Contains(status.ReadFieldInformation("Status")))
				              .Select(status => new FilterInfo
				              {
						              FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "Status")?.FieldId,
						              Value = status.ReadFieldInformation("Status"),
						              Operator = "eq"
					              })
				              .ToList();

			// search for all items for the current customer
			filters2.Add(new FilterInfo { FieldId = schema.FieldDefinitions.SingleOrDefault(x => x.Name == "CustomerID")?.FieldId, Value = StaticData.Instance.ActiveCustomer.BusObRecId, Operator = "eq" });

			return filters2;
		}

		/// <summary>
		/// Use this method to create a MainScreenItemModel from the ReadResponse
		/// </summary>
		/// <param name="readResponse"></param>
		/// <returns></returns>
		public override MainScreenItemModel CreateMenuItem(ReadResponse readResponse)
		{
			// Unlike Incident, the displayed id is the bare public id with no type prefix; date
			// and time fall back to "01/01/0001" and "00:00" when CreatedDateTime cannot be
			// parsed.
			var item = new MainScreenItemModel
			{
				Description = readResponse.ReadFieldInformation("Title"),
				Team = readResponse.ReadFieldInformation("OwnedByTeam"),
				BusObPublicId = readResponse.BusObPublicId,
				Date = DateTime.TryParse(
					       readResponse.ReadFieldInformation("CreatedDateTime"),
					       CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
					       DateTimeStyles.RoundtripKind,
					       out var time)
					       ? time.ToString("dd/MM/yyyy")
					       : new DateTime().ToString("dd/MM/yyyy"),
				Time = DateTime.TryParse(
					       readResponse.ReadFieldInformation("CreatedDateTime"),
					       CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
					       DateTimeStyles.RoundtripKind,
					       out var time1)
					       ? time1.ToString("HH:mm")
					       : new DateTime().ToString("HH:mm"),
				Icon = iService.Models.BusinessObjects.Major.WorkOrder.StatusImage(
					readResponse.ReadFieldInformation("Status"),
					(Color)Application.Current.Resources["Secondary"],
					(Color)Application.Current.Resources["Primary"]),
				BusObRecId = readResponse.BusObRecId,
				BusObId = readResponse.BusObId,
				OwnedById = readResponse.ReadFieldInformation("OwnedByID"),
				Status = readResponse.ReadFieldInformation("Status")
			};

			return item;
		}

		/// <summary>
		/// OwnedByID serves both the row's OwnedById and the owner lookup in SetUpMainScreen.
		/// </summary>
		public override List<string> FieldList => new List<string>
		{
			"Title",
			"OwnedByTeam",
			"OwnedByID",
			"CreatedDateTime",
			"Status"
		};

		/// <summary>
		/// Same steps as the incident page, keyed on OwnedByID and opening a work order view model.
		/// </summary>
		public override ContentPage SetUpMainScreen(ReadResponse readResponse)
		{
			if (readResponse == null)
				return new ContentPage();

			var ownedById = readResponse.ReadFieldInformation("OwnedByID");

			// No owner means the page opens without a user lookup.
			if (string.IsNullOrEmpty(ownedById))
				return new BasePage(new CustomerWorkOrderViewModel(readResponse, null));

			ActivityPopupViewModel.Instance.Progress = $"{AppResources.Downloading} {AppResources.OwnedBy}";

			var summary = LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("UserInfo", false);
			if (summary == null)
				return new BasePage(new CustomerWorkOrderViewModel(readResponse, null));

			// A missing user record leaves result null, so no avatar is fetched.
			var result = LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(summary.BusObId, ownedById, false);

			var avatar = result?.ReadFieldInformation("Avatar");

			byte[] imageBytes = null;
			if (!string.IsNullOrEmpty(avatar))
			{
				imageBytes = LanneviaConnector.LanneviaCoreApi.Instance.CoreGetGalleryImageV1(avatar);
			}

			// The owner model is built from the fetched record and image bytes, either of which
			// may be null.
			var sqlAssignedTo = UserInfo.CreateSqlModel(result, imageBytes);
			return new BasePage(new CustomerWorkOrderViewModel(readResponse, sqlAssignedTo));
		}

	}
}
