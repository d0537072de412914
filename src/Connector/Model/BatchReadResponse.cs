using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// The records of a batch read.
    /// </summary>
    public class BatchReadResponse
    {
        public List<ReadResponse> Responses { get; set; }
    }
}
