/*
 * Holds a country's display name and its flag image for one list entry.
 */
using Xamarin.Forms;

namespace iService.Models
{
    public class CountryListItem
    {
        public string CountryName { get; set; }
        public ImageSource Flag { get; set; }
    }
}
