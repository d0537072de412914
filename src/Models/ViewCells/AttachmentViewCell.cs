/*
 * Builds a list row for an attachment: a label bound to the item's DisplayText, cut off at the end
 * when too long. The label sits inside a shadowed EmbossedFrame whose background follows the light
 * or dark theme.
 */
using iService.Controls;
using iService.Enum;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class AttachmentViewCell : ViewCell
    {
        public AttachmentViewCell()
        {
            var label = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CustomFontSize = FontSize.Heading,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            var embossedFrame = new EmbossedFrame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = true,
                Content = label,
                Padding = 20,
                Margin = new Thickness(2, 5)
            };
            // Both colors are read from application resources when each cell is built, so
            // ScreenBackgroundLight and ScreenBackgroundDark must exist as Color entries or this
            // line fails.
            embossedFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)Application.Current.Resources["ScreenBackgroundLight"], (Color)Application.Current.Resources["ScreenBackgroundDark"]);
            label.SetBinding(Label.TextProperty, "DisplayText");
            View = embossedFrame;
        }
    }
}
