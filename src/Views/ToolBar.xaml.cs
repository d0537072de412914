/*
 * Compiled XAML view whose controls bind to the view model passed into its constructor.
 */
using FFImageLoading.Transformations;
using iService.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToolBar : ContentView
    {
        public ToolBar(ViewModelBase viewModelBase)
        {
            InitializeComponent();
            // Child controls inherit this context, so their XAML bindings read from the given view
            // model.
            BindingContext = viewModelBase;
        }
    }
}
