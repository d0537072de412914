// Stands in for XamForms' Calendar (package XamForms.Controls.Calendar): a month calendar whose
// tapped day becomes the selected date and is handed to the date command.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamForms.Controls
{
    /// <summary>
    /// A month calendar. Days are tapped on the touch screen, which a device without a screen
    /// lacks, so it holds the selected date, the date command and the looks the page sets on it.
    /// </summary>
    public class Calendar : View
    {
        /// <summary>
        /// Runs with the tapped date.
        /// </summary>
        public static readonly BindableProperty DateCommandProperty =
            BindableProperty.Create(nameof(DateCommand), typeof(ICommand), typeof(Calendar));

        /// <summary>
        /// The selected date, written back to its binding.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay);

        /// <summary>
        /// Runs with the tapped date.
        /// </summary>
        public ICommand DateCommand
        {
            get => (ICommand)GetValue(DateCommandProperty);
            set => SetValue(DateCommandProperty, value);
        }

        /// <summary>
        /// The selected date, written back to its binding.
        /// </summary>
        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        /// <summary>
        /// Font family of the day numbers.
        /// </summary>
        public string DatesFontFamily { get; set; }

        /// <summary>
        /// Border colour of days that can't be selected.
        /// </summary>
        public Color DisabledBorderColor { get; set; }

        /// <summary>
        /// Whether more than one date can be selected.
        /// </summary>
        public bool MultiSelectDates { get; set; }

        /// <summary>
        /// Border width of the selected day.
        /// </summary>
        public int SelectedBorderWidth { get; set; }

        /// <summary>
        /// Whether week numbers are shown.
        /// </summary>
        public bool ShowNumberOfWeek { get; set; }

        /// <summary>
        /// First day of the week.
        /// </summary>
        public DayOfWeek StartDay { get; set; }

        /// <summary>
        /// Font family of the month title.
        /// </summary>
        public string TitleLabelFontFamily { get; set; }

        /// <summary>
        /// Text colour of the month title.
        /// </summary>
        public Color TitleLabelTextColor { get; set; }

        /// <summary>
        /// Text colour of the previous-month arrow.
        /// </summary>
        public Color TitleLeftArrowTextColor { get; set; }

        /// <summary>
        /// Text colour of the next-month arrow.
        /// </summary>
        public Color TitleRightArrowTextColor { get; set; }
    }
}
