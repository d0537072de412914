/*
 * Displays a journal view model's SLM history through compiled XAML bindings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using iService.Connector;
using iService.Controls;
using iService.Models.ViewModels;

namespace iService.Views.Journals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JournalSLMHistory : ContentView
	{
		public JournalSLMHistory (ViewModelBase journalViewModel)
		{
			InitializeComponent ();

			// Assigned after InitializeComponent so the XAML-built elements bind to this view
			// model.
			BindingContext = journalViewModel;
		}
	}
}
