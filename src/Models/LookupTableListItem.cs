/*
 * One lookup table entry: a display value, its ID kept as a string, and four free string slots
 * from Variable1 to Variable4.
 */
using Xamarin.Forms;

namespace iService.Models
{
    public class LookupTableListItem
    {
        public string LookupTableItem { get; set; }
        public string LookupTableItemID { get; set; }
        public string Variable1 { get; set; }
        public string Variable2 { get; set; }
        public string Variable3 { get; set; }
        public string Variable4 { get; set; }
    }
}
