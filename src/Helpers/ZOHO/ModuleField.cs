using System;
using System.Xml.Linq;

namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// Represents a single field within a module definition.
    /// </summary>
    public sealed class ModuleField
    {
        #region Constructor

        /// <summary>
        /// Instances can be created only inside this assembly.
        /// </summary>
        internal ModuleField()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether this field is required.
        /// </summary>
        /// <value>
        /// True if this field is required; false if it's not required.
        /// </value>
        public bool IsRequired => false;

        /// <summary>
        /// Gets the type of the field.
        /// </summary>
        /// <value>
        /// The type of the field.
        /// </value>
        public FieldType FieldType => FieldType.Lookup;

        /// <summary>
        /// Gets the label of the field that is displayed.
        /// </summary>
        /// <value>
        /// The label of the field that is displayed.
        /// </value>
        public string Label => null;

        /// <summary>
        /// Gets whether the field is a custom field.
        /// </summary>
        /// <value>
        /// True if this is a custom field; false if it's not a custom field.
        /// </value>
        public bool IsCustom => false;

        #endregion

        #region Methods

        /// <summary>
        /// Only the argument is checked; nothing is read from the element, so the properties keep
        /// their fixed values: not required, lookup type, no label, not custom.
        /// </summary>
        internal void LoadFromXml(XElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
        }

        #endregion
    }
}
