/*
 * Shows a popup whose XAML bindings read from a view model built from the given read response,
 * over a dark backdrop.
 */
using FFImageLoading.Svg.Forms;
using iService.Helpers;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace iService.Views.WorkOrder
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WorkOrderClassification : PopupPage
	{
		public WorkOrderClassification(Connector.Model.ReadResponse readResponse)
		{
			InitializeComponent();
			BindingContext = new WorkOrderClassificationViewModel(readResponse);
			// Alpha 0.9 leaves the page underneath faintly visible.
			BackgroundColor = new Color(0, 0, 0, 0.9);
		}
	}
}
