/*
 * Builds a compiled XAML content view whose bindings read from the task view model passed to its
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskHold : ContentView
    {
        public TaskHold(Models.ViewModels.TaskViewModel taskViewModel)
        {
            InitializeComponent();

            // Bindings declared in the XAML take their values from this view model.
            BindingContext = taskViewModel;
        }
    }
}
