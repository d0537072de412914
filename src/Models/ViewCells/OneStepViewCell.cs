/*
 * Builds a list row with a 40-unit icon beside a heading-size label, bound by name to ImageSource
 * and Label on the row's BindingContext, and draws a thin light gray rule directly under it.
 */
using FFImageLoading.Forms;
using System;
using iService.Connector.Model;
using iService.Controls;
using Xamarin.Forms;
using iService.Models.ViewCells;

namespace iService.Models.ViewCells
{
    public class OneStepViewCell : ViewCell
    {
        public OneStepViewCell()
        {

            // The minimum requests stop the icon from shrinking below 40 when the label needs
            // room, and AspectFill fills the square by cropping images of other proportions.
            CachedImage imageIcon = new CachedImage()
            {
                WidthRequest = 40,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                MinimumWidthRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Aspect = Aspect.AspectFill,
            };


            // Tail truncation keeps a long label on one line, cut at its end.
            CustomLabel label = new CustomLabel()
            {
                CustomFontSize = Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };


            BoxView line = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.LightGray,
            };

            // Paths are matched by name at runtime; nameof ties them to OnestepViewCellModel's
            // properties.
            imageIcon.SetBinding(CachedImage.SourceProperty, nameof(OnestepViewCellModel.ImageSource));
            label.SetBinding(CustomLabel.TextProperty, nameof(OnestepViewCellModel.Label));

            StackLayout cellStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    imageIcon,
                    label,
                },
                Spacing = 20,
                Padding = new Thickness(20, 10, 20, 10)
            };

            // Spacing 0 puts the rule right under the padded row with no gap.
            StackLayout mainStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = {
                    cellStackLayout,
                    line
                },
            };

            View = mainStackLayout;

        }

    }

}
