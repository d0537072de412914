using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// An ad-hoc search of one business object; Fields holds field ids.
    /// </summary>
    public class SearchResultsRequest
    {
        public string BusObId { get; set; }
        public List<string> Fields { get; set; }
        public List<FilterInfo> Filters { get; set; }
        public bool? IncludeAllFields { get; set; }
        public bool? IncludeSchema { get; set; }
        public int? PageSize { get; set; }
    }
}
