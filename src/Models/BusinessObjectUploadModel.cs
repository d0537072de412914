/*
 * Keeps a queued business object record as an SQLite row, with its fields held in memory as
 * FieldTemplateItem objects and stored as JSON in FieldString. Fields builds the list lazily, and
 * the two helpers read or change one field named after the calling property, marking changes
 * dirty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using iService.Connector.Model;
using Newtonsoft.Json;
using SQLite;

namespace iService.Models
{
    public class BusinessObjectUploadModel
    {
        public string BusObId { get; set; }
        public string BusObPublicId { get; set; }
        public string BusObRecId { get; set; }
        public string CacheKey { get; set; }
        public string CacheScope { get; set; }
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public bool? Persist { get; set; }
        
        public string UploadType { get; set; }

        public string FieldString
        {
            // A null list gives an empty string, not the JSON text null.
            get => _fields == null ? string.Empty : JsonConvert.SerializeObject(_fields);
            // An empty or null string gives an empty list rather than null.
            set => _fields = string.IsNullOrEmpty(value) ? new List<FieldTemplateItem>() :
                    JsonConvert.DeserializeObject<List<FieldTemplateItem>>(value);
            
    }

        private List<FieldTemplateItem> _fields;

        [DataMember(Name = "fields", EmitDefaultValue = false) ,PrimaryKey,Ignore]
        public List<FieldTemplateItem> Fields
        {
            // When _fields is null, FieldString returns an empty string, so this branch creates an
            // empty list.
            get => _fields ?? (_fields = string.IsNullOrEmpty(FieldString)
                           ? new List<FieldTemplateItem>()
                           : JsonConvert.DeserializeObject<List<FieldTemplateItem>>(FieldString));
            set => _fields = value;
        }

        /// <summary>
        /// Called from a property, CallerMemberName looks up the field with that property's name. A
        /// missing field gives an empty string, and SingleOrDefault throws if two fields share the
        /// name.
        /// </summary>
        public string ReadFieldInformation([CallerMemberName]string property = null)
        {
            if (Fields == null)
                return string.Empty;
            return Fields.SingleOrDefault(x => x.Name == property)?.Value ?? string.Empty;
        }
        public void SetFieldInformation(string fieldValue, [CallerMemberName]string property = null, bool forceUpdate = false)
        {
            var fieldItem = Fields?.SingleOrDefault(x => x.Name == property);
            // Unknown names are ignored, and an equal value is skipped unless forceUpdate is set.
            if (fieldItem == null || (fieldItem.Value == fieldValue && !forceUpdate)) return;

            Fields.Find(x => x.Name == property).Value = fieldValue;
            Fields.Find(x => x.Name == property).Dirty = true;
        }
    }
}
