/*
 * Plain record for one event, with its header, description, address, date, time and event type all
 * held as strings.
 */
namespace iService.Models
{
#pragma warning disable 1591
    public class EventModel
    {
        public string Description { get; set; }
        public string Header { get; set; }
        public string Address { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string EventType { get; set; }
    }
}
