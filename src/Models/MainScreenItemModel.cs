/*
 * One row of the main screen list, holding business-object identifiers, owner, status,
 * description, team, date, time and an icon. StaticData.SetMainScreen sends lists of these under
 * the "ItemList" message.
 */
using Xamarin.Forms;

namespace iService.Models
{
#pragma warning disable 1591
    public class MainScreenItemModel
    {
        public string Description { get; set; }
        public string Team { get; set; }
        public string BusObPublicId { get; set; }
        public string BusObId { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public ImageSource Icon { get; set; }
        public string BusObRecId { get; set; }
        public string OwnedById { get; set; }
        public string Status { get; set; }
    }
}
