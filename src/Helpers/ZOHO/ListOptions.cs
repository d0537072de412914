using System;
using System.Collections.Generic;

namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// Provides options that may be specified when querying lists of records.
    /// </summary>
    public sealed class ListOptions
    {
        #region Properties

        /// <summary>
        /// Gets or sets the starting index.
        /// </summary>
        /// <value>
        /// The starting index.
        /// </value>
        public int? FromIndex { get; set; }

        /// <summary>
        /// Gets or sets the ending index.
        /// </summary>
        /// <value>
        /// The ending index.
        /// </value>
        public int? ToIndex { get; set; }

        /// <summary>
        /// Gets or sets the column by which the results should be sorted.
        /// </summary>
        /// <value>
        /// The column by which the results should be sorted.
        /// </value>
        public string SortColumn { get; set; }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>
        /// The sort order.
        /// </value>
        public SortOrder SortOrder { get; set; }

        /// <summary>
        /// Gets or sets the last modified timestamp, if any.
        /// </summary>
        /// <value>
        /// The last modified timestamp.
        /// </value>
        public DateTime? LastModified { get; set; }

        /// <summary>
        /// Gets or sets the (optional) collection of column names to include in the result.
        /// </summary>
        /// <value>
        /// The collection of column names.
        /// </value>
        public IEnumerable<string> SelectColumns { get; set; }

        #endregion
    }
}
