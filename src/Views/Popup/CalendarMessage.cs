/*
 * Message type holding one settable date-time value, SelectedDateTime.
 */
namespace iService.Views.Popup
{
    using System;

    public class CalendarMessage
    {
        public DateTime SelectedDateTime { get; set; }
    }
}
