using talmeDor.Controls;
using talmeDor.Enum;
using talmeDor.Helpers;
using talmeDor.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talmeDor.Views.Profile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyProfile : ContentPage
	{
		public MyProfile()
		{
			InitializeComponent();
		    // Every XAML binding here (toolbar, header taps, profile content) resolves against
		    // this view model.
		    BindingContext = new MyProfileViewModel();
		}
    }
}
