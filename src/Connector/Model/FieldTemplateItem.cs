using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// One field of a record or template. Records are read and written by field Name; Dirty marks
    /// the fields a save should change.
    /// </summary>
    public class FieldTemplateItem
    {
        public string FieldId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Value { get; set; }
        public string Html { get; set; }
        public bool? Dirty { get; set; }

        /// <summary>
        /// The value of the field with this name, or an empty string when there is none.
        /// </summary>
        internal static string Read(List<FieldTemplateItem> fields, string fieldname)
        {
            return fields?.Find(x => x.Name == fieldname)?.Value ?? string.Empty;
        }

        /// <summary>
        /// Sets the field with this name and marks it Dirty when the value changes, or always when
        /// forceUpdate is set. A name the list does not hold is ignored.
        /// </summary>
        internal static void Set(List<FieldTemplateItem> fields, string value, string fieldname, bool forceUpdate)
        {
            var field = fields?.Find(x => x.Name == fieldname);
            if (field == null || (field.Value == value && !forceUpdate))
            {
                return;
            }

            field.Value = value;
            field.Dirty = true;
        }
    }
}
