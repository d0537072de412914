/*
 * Builds a status list row: a 40x40 status icon followed by a heading-sized status label, bound to
 * StatusImage and Status on the row's item. There is no divider line.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class StatusViewCell : ViewCell
    {
        public StatusViewCell()
        {
            // AspectFill fills the whole 40x40 box and crops any overflow. The minimum size
            // requests stop the horizontal layout from shrinking the icon when the label is long.
            var statusImage = new CachedImage
            {
                WidthRequest = 40,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                MinimumWidthRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Aspect = Aspect.AspectFill,
            };

            var statusLabel = new Controls.CustomLabel
            {
                CustomFontSize = Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            statusImage.SetBinding(CachedImage.SourceProperty, "StatusImage");
            statusLabel.SetBinding(Label.TextProperty, "Status");

            // The horizontal stack puts a 20-unit gap between the icon and the label. The label
            // expands into the remaining width and is truncated with an ellipsis when it does not
            // fit.
            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    statusImage,
                    statusLabel
                },
                Spacing = 20,
                Padding = new Thickness(20, 10, 20, 10),
            };
        }
    }
}
