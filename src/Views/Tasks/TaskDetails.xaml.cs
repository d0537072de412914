/*
 * Shows a task's details as a compiled XAML view whose bindings read from the view model passed to
 * its constructor.
 */
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using iService.Models.ViewModels;

namespace iService.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskDetails : ContentView
    {
        /// <summary>
        /// Constructor - Set Binding Context to Task Details
        /// </summary>
        public TaskDetails(TaskViewModel taskViewModel)
        {
            InitializeComponent();

            // Bindings declared in the XAML take their values from this view model.
            this.BindingContext = taskViewModel;
        }
    }
}
