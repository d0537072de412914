using System.Collections.Generic;

namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// A CRM record: its field values by CRM field name. The module it belongs to is given by the
    /// ModuleName attribute of the derived class.
    /// </summary>
    public abstract class ZohoEntity
    {
        /// <summary>
        /// The field values, sent as they are to the CRM.
        /// </summary>
        internal Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Sets the value of a CRM field.
        /// </summary>
        /// <param name="field">The CRM field name.</param>
        /// <param name="value">The value.</param>
        public void SetValue(string field, string value)
        {
            Fields[field] = value;
        }
    }
}
