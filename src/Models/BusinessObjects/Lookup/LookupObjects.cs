/*
 * Lists one empty instance of each lookup business object type, so callers can go through every
 * lookup table by way of the base-class overrides.
 */
using System.Collections.Generic;

namespace iService.Models.BusinessObjects.Lookup
{
    public static class LookupObjects
    {
        /// <summary>
        /// Expression-bodied, so each read builds a new list of new instances; changes made to one
        /// read's objects never show up in the next.
        /// </summary>
        public static List<LanneviaBusinessObject> AllLookupObjects => new List<LanneviaBusinessObject>
        {
            new CompletionCode(),
            new IncidentCategories(),
            new IncidentCause(),
            new IncidentPendingReason(),
            new IncidentStatus(),
            new IncidentSubCategory(),
            new PriorityMatrixElement(),
            new QuickJournals(),
            new Services(),
            new SLA(),
            new Sources(),
            new TaskHoldReason(),
            new TaskStatus(),
            new TaskTypes(),
            new CustomerStatus(),
			new WorkOrderStatus(),
			new CIStatus(),
            new FacilitiesPendingReason()
        };
    }
}
