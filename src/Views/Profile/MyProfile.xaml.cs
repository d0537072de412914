/*
 * Builds this compiled XAML page's controls and binds them to a new MyProfileViewModel.
 */
using iService.Controls;
using iService.Enum;
using iService.Helpers;
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Profile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyProfile : ContentPage
	{
		public MyProfile()
		{
			InitializeComponent();
		    // Each page instance gets its own view model, so no profile state is shared between
		    // instances.
		    BindingContext = new MyProfileViewModel();
		}
    }
}
