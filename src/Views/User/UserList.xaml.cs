/*
 * Popup page built from compiled XAML, whose bindings read from a view model created for the given
 * id.
 */
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserList : PopupPage
    {
        public UserList(string id)
        {
            InitializeComponent();

            // Child controls from the XAML inherit this context; the page itself keeps no copy of
            // the id.
            BindingContext = new UserListViewModel(id);
        }
    }
}
