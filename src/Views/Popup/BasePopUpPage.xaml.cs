/*
 * Popup page that binds its XAML to itself, shows a header and a hosted content view over a dark
 * translucent background, and removes itself from the popup stack through Close.
 */
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePopUpPage
    {
        private string _header;
        private ContentView _subPage;
        
        public string Header
        {
            get => _header;
            set
            {
                _header = value;
                // A null property name reports that every property changed, so all bindings on the
                // page refresh.
                OnPropertyChanged(null);
            }
        }

        public ContentView SubPage
        {
            get => _subPage;
            set
            {
                _subPage = value;
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public ICommand Close => new Command(async () =>
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        });

        public BasePopUpPage(string header, ContentView subPage)
        {
            InitializeComponent();

            // Bindings resolve Header, SubPage and Close against this page.
            BindingContext = this;
            
            BackgroundColor = new Color(0, 0, 0, 0.9);
            Header = header;
            SubPage = subPage;
        }
    }
}
