/*
 * Compiled XAML view whose bindings resolve against the view model passed to its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskBar : ContentView
    {
        public TaskBar(Models.ViewModels.ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the loaded XAML elements inherit this context.
            BindingContext = viewModelBase;           
        }
    }
}
