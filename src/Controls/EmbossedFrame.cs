/*
 * A Frame whose border color follows the app theme: a default-constructed Color in light mode and
 * the CustomFrameBorderColorDark resource in dark mode.
 */
using Xamarin.Forms;

namespace iService.Controls
{
    public class EmbossedFrame : Xamarin.Forms.Frame
    {
        public EmbossedFrame()
        {
            this.SetAppThemeColor(Xamarin.Forms.Frame.BorderColorProperty, new Xamarin.Forms.Color(), (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["CustomFrameBorderColorDark"]);
        }
    }
}
