using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// Runs a one-step action on a record.
    /// </summary>
    public class OneStepActionRequest
    {
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
        public string OneStepActionStandInKey { get; set; }
        public List<SimplePromptValue> PromptValues { get; set; }
    }
}
