/*
 * One search result row, holding business-object identifiers, an icon, four text labels, type,
 * status, and a timestamp formatted for display.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace iService.Models
{
#pragma warning disable 1591
    public class SearchedItem
    {
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
        public ImageSource Icon { get; set; }
        public string Label1 { get; set; }
        public string Label2 { get; set; }
        public string Label3 { get; set; }
        public string Label4 { get; set; }
        public DateTime Label5 { get; set; }
        /// <summary>
        /// Converts Label5 to local time, where an Unspecified-kind value is treated as UTC. It
        /// then formats the result as 12-hour time with AM/PM, a line break, and the date. Phones
        /// get a four-digit year and tablets a two-digit one.
        /// </summary>
        public string Label5String => Device.Idiom != TargetIdiom.Tablet ? Label5.ToLocalTime().ToString("hh:mm tt\ndd/MM/yyyy", CultureInfo.CurrentCulture) : Label5.ToLocalTime().ToString("hh:mm tt\ndd/MM/yy", CultureInfo.CurrentCulture);
        public string Type { get; set; }
        public string Status { get; set; }
    }
}
