using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// A free-text search over several business objects.
    /// </summary>
    public class QuickSearchRequest
    {
        public List<string> BusObIds { get; set; }
        public string SearchText { get; set; }
    }
}
