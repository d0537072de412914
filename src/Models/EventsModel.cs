/*
 * Flat record for one event list row. It holds five generic label slots, business-object
 * identifiers, type, title, description, details, header, and date and time, all kept as unparsed
 * strings with no validation.
 */
namespace iService.Models
{
#pragma warning disable 1591
    public class EventsModel
    {
        public string Today { get; set; }
        public string Label1 { get; set; }
        public string Label2 { get; set; }
        public string Label3 { get; set; }
        public string Label4 { get; set; }
        public string Label5 { get; set; }
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public string Details { get; set; }
        public string Date { get; set; }
        public string Header { get; set; }
        public string Time { get; set; }
        public string EventType { get; set; }
    }
}
