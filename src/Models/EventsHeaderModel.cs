/*
 * Groups EventsModel items under one date and derives from that date a relative prefix and a short
 * label for display.
 */
using System;
using System.Collections.Generic;

namespace iService.Models
{
    public class EventsHeaderModel : List<EventsModel>
    {
        /// <summary>
        /// Date equal to today's midnight gives "Today  " and the next midnight gives "Tomorrow ".
        /// Anything later gives "Future", and every other value, including earlier dates, gives
        /// "Overdue".
        /// </summary>
        public string Prefix => Date == DateTime.Today ? "Today  " :
                                 Date == DateTime.Today.AddDays(1) ? "Tomorrow " :
                                 Date > DateTime.Today.AddDays(1) ? "Future" : "Overdue";
        public string ShortDate => Date.ToString("dd MMMMMM");
        public DateTime Date { get; set; }
    }
}
