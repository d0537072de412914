/*
 * Frame whose border keeps the default color under the light theme and takes the
 * "CustomFrameBorderColorDark" resource under the dark theme.
 */
using Xamarin.Forms;

namespace iService.Controls
{
    /// <summary>
    /// My Frame
    /// </summary>
    public class CustomFrame : Frame
    {
        public CustomFrame()
        {
            this.SetAppThemeColor(BorderColorProperty, default(Color), (Color)Application.Current.Resources["CustomFrameBorderColorDark"]);
        }
    }
}
