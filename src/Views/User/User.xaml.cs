/*
 * Shows a popup whose bindings come from a view model built from the given user record, team id
 * and team, over a dark backdrop.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace iService.Views.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class User : PopupPage
    {
        public User(string userRecId, string teamId, string team)
        {
            InitializeComponent ();
            this.BindingContext = new UserViewModel(userRecId, teamId, team);

            // Black at 0.9 alpha almost hides the page beneath.
            this.BackgroundColor = new Color(0, 0, 0, 0.9);
        }
    }
}
