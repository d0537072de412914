using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// The hits of a quick search, in groups.
    /// </summary>
    public class SimpleResultsList
    {
        public List<SimpleResultsListGroup> Groups { get; set; }
    }
}
