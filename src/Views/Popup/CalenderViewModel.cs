/*
 * Backs the calendar popup. SelectedDate starts at today, and the DateSelected command must run
 * twice in a row with the same date. Only then does it broadcast that date as a current-culture
 * string through MessagingCenter, under the caller's id, and close the popup.
 */
using Xamarin.Forms;

namespace iService.Views.Popup
{
    using System;
    using System.Globalization;
    using System.Windows.Input;
    using iService.Models.ViewModels;
    using Rg.Plugins.Popup.Services;

    public class CalenderViewModel : ViewModelBase
    {
        private readonly string _id;

        private DateTime _dateTime;

        public string Header { get; private set; }

        public CalenderViewModel(string header, string id)
        {
            Header = header;
            SelectedDate = DateTime.Today;
            _id = id;
        }

        public DateTime SelectedDate { get; set; }

        public ICommand DateSelected
        {
            get
            {
                return new Command(async () =>
                {
                    // A date that differs from the last recorded one is only stored. For example,
                    // _dateTime starts as DateTime.MinValue, so the first run with today stores
                    // today, and a second run with today sends it.
                    if (_dateTime != SelectedDate)
                    {

                        _dateTime = SelectedDate;
                        
                        return;
                    }

                    MessagingCenter.Send(SelectedDate.ToString(CultureInfo.CurrentCulture), _id);
                    await PopupNavigation.Instance.PopAsync();
                });
            }
        }
    }
}
