/*
 * Builds a menu row with an icon and a text label, bound to the item's ImageSource and Label
 * properties, with a divider line under it. The text colour and the row background are set per app
 * theme, so they follow light or dark mode instead of staying fixed at the values present when the
 * cell was created.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;
using iService.Controls;

namespace iService.Models.ViewCells
{
    public class FlyoutViewCell : ViewCell
    {
        public FlyoutViewCell()
        {
            // The icon is a fixed 30 by 30 and is centred within its column.
            var cachedImage = new CachedImage
            {
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            // WordWrap lets a long label grow the row onto more lines instead of cutting it off.
            var label = new CustomLabel
            {
                CustomFontSize = iService.Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // The 0.2 : 0.8 star widths give the icon a fifth of the width. For example, a
            // 300-unit row minus 10 + 10 padding leaves 280, split into 56 and 224.
            var sectionGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star)}
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                },
                Padding = new Thickness(10, 20, 10, 20),
            };
            sectionGrid.Children.Add(cachedImage, 0, 0);
            sectionGrid.Children.Add(label, 1, 0);

            // The paths match the FlyoutView property names, so a FlyoutView can serve as the item
            // directly.
            cachedImage.SetBinding(CachedImage.SourceProperty, "ImageSource");
            label.SetBinding(Label.TextProperty, "Label");
            // SetAppThemeColor stores both colours and switches between them when the system theme
            // changes, using the first in light mode and the second in dark mode.
            label.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLight"], (Color)Application.Current.Resources["CustomLabelTextDarkAlt1"]);
            var dividerStyle = new BoxView
            {
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false,
                Color = (Color)Application.Current.Resources["LineColor"]
            };
            // Zero spacing puts the divider directly under the grid's 20-unit bottom padding.
            var sectionStackLayout = new StackLayout
            {
                Padding = 0,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    sectionGrid,
                    dividerStyle
                }
            };

            // The background follows the theme in the same way as the label, so text and
            // background change together.
            sectionStackLayout.SetAppThemeColor(StackLayout.BackgroundColorProperty, (Color)Application.Current.Resources["ScreenBackgroundLight"], (Color)Application.Current.Resources["ScreenBackgroundDarkAlt1"]);
            View = sectionStackLayout;
        }

    }
}
