using Xamarin.Forms.Xaml;

namespace iService.Views.Event
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Event
    {
    }
}
