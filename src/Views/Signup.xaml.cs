using iService.Models.ViewModels;
using Xamarin.Forms;

namespace iService.Views
{
    public partial class Signup : ContentPage
    {
        /// <summary>
        /// The sign-up form for a demo account, driven by SignupViewModel.
        /// </summary>
        public Signup()
        {
            InitializeComponent();
            BindingContext = new SignupViewModel();
        }
    }
}
