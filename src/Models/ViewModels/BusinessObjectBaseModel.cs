/*
 * Adds a bindable SidePanel to ViewModelBase: setting it stores the ContentView and raises
 * PropertyChanged, so a page bound to SidePanel swaps the panel it displays.
 */
using Xamarin.Forms;
using static iService.Helpers.LanneviaConnector.LanneviaBusinessObjectApi;
using static iService.Helpers.LanneviaConnector.LanneviaServiceApi;

namespace iService.Models.ViewModels
{
    public class BusinessObjectBaseModel : ViewModelBase
    {
        private ContentView _sidePanel;

        public ContentView SidePanel
        {
            get => _sidePanel;
            set
            {
                _sidePanel = value;
                OnPropertyChanged(nameof(SidePanel));
            }
        }
    }
}
