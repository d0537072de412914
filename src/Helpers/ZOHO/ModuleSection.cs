using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// Represents a section within a module definition.
    /// </summary>
    public sealed class ModuleSection
    {
        #region Constructor

        internal ModuleSection(string sectionName)
        {
            SectionName = sectionName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the section.
        /// </summary>
        /// <value>
        /// The name of the section.
        /// </value>
        public string SectionName { get; }

        /// <summary>
        /// Callers get a read-only view, so the list changes only within this class; 12 is the
        /// initial capacity, not a limit.
        /// </summary>
        private readonly List<ModuleField> _fields = new List<ModuleField>(12);

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>
        /// The fields.
        /// </value>
        public IEnumerable<ModuleField> Fields => _fields.AsReadOnly();

        #endregion

        #region Methods

        /// <summary>
        /// Throws on a null element; a non-null element leaves the section unchanged.
        /// </summary>
        internal void LoadFromXml(XElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
        }

        #endregion
    }
}
