using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// The records a search found.
    /// </summary>
    public class SearchResultsResponse
    {
        public List<ReadResponse> BusinessObjects { get; set; }
    }
}
