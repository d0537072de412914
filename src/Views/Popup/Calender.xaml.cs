/*
 * A popup page whose XAML-built view binds to a CalenderViewModel made from the header text and
 * message id passed in.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace iService.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Calender : PopupPage
    {
        public Calender(string header, string id)
        {
            InitializeComponent();
            BindingContext = new CalenderViewModel(header, id);
        }
    }
}
