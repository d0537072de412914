/*
 * Describes a child record to save under a parent record through RelationshipId, with both
 * records' ids and the field list; its field helpers hand off to FieldTemplateItem by field name.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace iService.Connector.Model
{
    /// <summary>
    /// Creates or changes a record linked to a parent record through RelationshipId.
    /// </summary>
    public class RelatedSaveRequest
    {
        /// <summary>
        /// Same (empty) set of scopes as SaveRequest.CacheScopeEnum.
        /// </summary>
        public enum CacheScopeEnum
        {
        }

        public string ParentBusObId { get; set; }
        public string ParentBusObPublicId { get; set; }
        public string ParentBusObRecId { get; set; }
        public string RelationshipId { get; set; }
        public string BusObId { get; set; }
        public string BusObPublicId { get; set; }
        public string BusObRecId { get; set; }
        public string CacheKey { get; set; }
        public CacheScopeEnum? CacheScope { get; set; }
        public List<FieldTemplateItem> Fields { get; set; }
        public bool? Persist { get; set; }

        /// <summary>
        /// Without an argument the field name is the calling member's name; a missing field or null
        /// Fields gives an empty string.
        /// </summary>
        public string ReadFieldInformation([CallerMemberName] string fieldname = null)
        {
            return FieldTemplateItem.Read(Fields, fieldname);
        }

        /// <summary>
        /// The first parameter is the new value; an equal value marks nothing Dirty unless
        /// forceUpdate is set.
        /// </summary>
        public void SetFieldInformation(string ReadResponse, [CallerMemberName] string fieldname = null, bool forceUpdate = false)
        {
            FieldTemplateItem.Set(Fields, ReadResponse, fieldname, forceUpdate);
        }
    }
}
