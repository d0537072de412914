using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace iService.Connector.Model
{
    /// <summary>
    /// Creates a record (empty BusObRecId) or changes one; the server applies the Dirty fields.
    /// </summary>
    public class SaveRequest
    {
        /// <summary>
        /// Where the server would cache an unsaved record. The app keeps the scope as text and
        /// has never sent one, so no scope is named here.
        /// </summary>
        public enum CacheScopeEnum
        {
        }

        public string BusObId { get; set; }
        public string BusObPublicId { get; set; }
        public string BusObRecId { get; set; }
        public string CacheKey { get; set; }
        public CacheScopeEnum? CacheScope { get; set; }
        public List<FieldTemplateItem> Fields { get; set; }
        public bool? Persist { get; set; }

        public void SetFieldInformation(string ReadResponse, [CallerMemberName] string fieldname = null, bool forceUpdate = false)
        {
            FieldTemplateItem.Set(Fields, ReadResponse, fieldname, forceUpdate);
        }
    }
}
