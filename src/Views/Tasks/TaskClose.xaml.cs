/*
 * Builds a Xamarin.Forms view from its compiled XAML and binds it to the supplied task view model.
 */
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Tasks
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TaskClose : ContentView
	{
        #region Ctors
        public TaskClose(TaskViewModel taskViewModel)
        {
            InitializeComponent();

            // Bindings declared in the XAML read their values from this task view model.
            BindingContext = taskViewModel;
        }
        #endregion
	}
}
