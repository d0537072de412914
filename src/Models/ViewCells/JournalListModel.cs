/*
 * Holds one journal entry as strings; JournalsViewCell binds five of them by name, but not
 * BusObRecId or BusObId.
 */
namespace iService.Models.ViewCells
{
    public class JournalListModel
    {
        public string BusObRecId { get; set; }
        public string BusObId { get; set; }
        public string Details { get; set; }
        public string JournalType { get; set; }
        public string CreatedBy { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
    }
}
