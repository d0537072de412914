/*
 * SQLite table row for a push message. The row is keyed by BusObRecId, so the table can hold only
 * one row per record ID.
 */
using SQLite;

namespace iService.Models
{
#pragma warning disable 1591
    public class PushMessage
    {
        [PrimaryKey]
        public string BusObRecId { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }
        public string OwnedById { get; set; }
        public string BusObId { get; set; }
        public string Status { get; set; }
    }
}
