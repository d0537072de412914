/*
 * Pairs a table name with an image and a command to run for it, and derives from View.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace iService.Models
{
    public class DatabaseMaintenanceModel : View
    {
        public string Tables { get; set; }
        public ImageSource TableImage { get; set; }
        public ICommand Command { get; set; }
    }
}
