using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// Asks for an empty record of a business object, with all or only the named fields.
    /// </summary>
    public class TemplateRequest
    {
        public TemplateRequest(string busObId = null, List<string> fieldIds = null, List<string> fieldNames = null, bool? includeAll = null, bool? includeRequired = null)
        {
            BusObId = busObId;
            FieldIds = fieldIds;
            FieldNames = fieldNames;
            IncludeAll = includeAll;
            IncludeRequired = includeRequired;
        }

        public string BusObId { get; set; }
        public List<string> FieldIds { get; set; }
        public List<string> FieldNames { get; set; }
        public bool? IncludeAll { get; set; }
        public bool? IncludeRequired { get; set; }
    }
}
