using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// A group of quick-search hits.
    /// </summary>
    public class SimpleResultsListGroup
    {
        public List<SimpleResultsListItem> SimpleResultsListItems { get; set; }
    }
}
