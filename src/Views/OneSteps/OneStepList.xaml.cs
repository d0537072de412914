/*
 * Opens a popup page bound to a OneStepListViewModel built from the two passed identifiers.
 */
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.OneSteps
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OneStepList : PopupPage
	{
		public OneStepList(string busObRecId, string busObId)
		{
			InitializeComponent();
			BindingContext = new OneStepListViewModel(busObRecId, busObId);
			// Alpha 0.9 makes the black backdrop ninety percent opaque.
			BackgroundColor = new Color(0, 0, 0, 0.9);
		}
	}
}
