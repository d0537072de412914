/*
 * Builds a settings menu row made of an icon and an upper-cased caption, with a divider line
 * beneath them. The image and label are bound to TableImage and Tables on the row's item. Unlike
 * the other rows, the background colour follows the device's light or dark theme.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class SettingsViewCell : ViewCell
    {
        public SettingsViewCell()
        {
            // Auto rows and columns size each cell to its content: the 40-wide image, a 30-unit
            // gap, then the label's natural width. Padding adds 20 units on the left and right and
            // 10 on the top and bottom.
            var mainLayout = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                RowDefinitions =
                {
                    new RowDefinition{ Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = GridLength.Auto },
                    new ColumnDefinition{ Width = GridLength.Auto }
                },
                ColumnSpacing = 30,
                Padding = new Thickness(20, 10),
            };

            var leftImage = new CachedImage
            {
                WidthRequest = 40,
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
            };

            // TextTransform changes only how the text is displayed. The bound Tables value itself
            // stays in its original case.
            var textLabel = new Controls.CustomLabel
            {
                CustomFontSize = Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextTransform = TextTransform.Uppercase
            };

            // The divider takes its colour from the "LineColor" resource. It is read once here and
            // does not switch with the theme.
            var boxView = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = (Color)Application.Current.Resources["LineColor"]
            };


            // The image goes in column 0 and the caption in column 1, both in the single row.
            mainLayout.Children.Add(leftImage, 0, 0);
            mainLayout.Children.Add(textLabel, 1, 0);

            leftImage.SetBinding(CachedImage.SourceProperty, "TableImage");
            textLabel.SetBinding(Label.TextProperty, "Tables");

            var stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    mainLayout,
                    boxView
                },
            };
            // SetAppThemeColor stores both resource colours and applies the one that matches the
            // current system theme, switching whenever that theme changes.
            stackLayout.SetAppThemeColor(
                StackLayout.BackgroundColorProperty,
                (Color)Application.Current.Resources["ScreenBackgroundLight"],
                (Color)Application.Current.Resources["ScreenBackgroundDark"]
            );
            View = stackLayout;
        }
    }
}
