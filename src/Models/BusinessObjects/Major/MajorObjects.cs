using System.Collections.Generic;
using iService.Connector;
using iService.Connector.Model;
using iService.Helpers.Sqlite;

namespace iService.Models.BusinessObjects.Major
{
	/// <summary>
	/// All aplication major objects.
	/// </summary>
	public static class MajorObjects
	{
		/// <summary>
		/// Return the all application Business Objects jocks (type).
		/// </summary>
		public static List<LanneviaBusinessObject> AllMajorObjects => new List<LanneviaBusinessObject>
		{
			new Incident(),
			new Approval(),
			new Task(),
			new ChangeRequest(),
			new Customer(),
			new Journal(),
			new Problem(),
			new Specifics(),
			new UserInfo(),
			new ConfigurationItem(),
			new WorkOrder()
		};

	}
}
