using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// Several records to read in one call.
    /// </summary>
    public class BatchReadRequest
    {
        public List<ReadRequest> ReadRequests { get; set; }
    }
}
