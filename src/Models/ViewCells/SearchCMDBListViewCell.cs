/*
 * Builds a list row for a search result that shows a status icon beside three lines of text:
 * friendly name, asset tag and barcode. The constructor creates each view, places them in a grid
 * with the icon in a fixed-width left column, and binds each one to a property of the row's
 * binding context. A thin grey line is stacked under the grid as a row divider. Text colours are
 * read once from the application resources when the cell is built.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    /// <summary>
    /// Each instance builds its whole view tree in the constructor, so every row the list creates
    /// gets its own independent set of controls.
    /// </summary>
    public class SearchCMDBListViewCell : ViewCell
    {
        public SearchCMDBListViewCell()
        {
            // The 50x50 icon sits centred in a 70-wide column, which leaves about 10 units of
            // space on each side. AspectFit scales the whole image to fit inside that box without
            // cropping.
            var statusImage = new CachedImage
            {
                HeightRequest = 50,
                WidthRequest = 50,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            // Tail truncation keeps each text line to a single ellipsised line, so long values
            // cannot make one row taller than the others.
            var friendlyNameLabel = new Controls.CustomLabel
            {
                CustomFontSize = Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            // The "Body" resource must exist and hold a Color, or this cast fails. Color is a
            // struct, so the value is copied here and will not follow later resource changes.
            var assetTagLabel = new Controls.CustomLabel
            {
                CustomFontSize = Enum.FontSize.Body,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)Application.Current.Resources["Body"]
            };

            var barcodeLabel = new Controls.CustomLabel
            {
                CustomFontSize = Enum.FontSize.Body,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)Application.Current.Resources["Body"]
            };

            // Three equal star rows split the row height into thirds, one per text line. Column 0
            // has a fixed width of 70 and column 1 takes the rest of the width. The margin of 10
            // insets all content from the cell edges and the divider.
            var viewLayout = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(10),
                Padding = 0,
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(70, GridUnitType.Absolute) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                }
            };

            // Because the parent stack has zero spacing, this 1-unit line sits directly below the
            // grid's bottom margin and serves as the separator between rows.
            var boxView = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Color = Color.LightGray
            };

            viewLayout.Children.Add(statusImage, 0, 0);
            viewLayout.Children.Add(friendlyNameLabel, 1, 0);
            viewLayout.Children.Add(assetTagLabel, 1, 1);
            viewLayout.Children.Add(barcodeLabel, 1, 2);
            // Spanning all three rows centres the icon vertically against the whole text block
            // instead of only the first line.
            Grid.SetRowSpan(statusImage, 3);

            // Binding paths are plain strings, so renaming IconStatus, FriendlyName, AssetTag or
            // Barcode on the bound item leaves that part of the row empty with no compile error.
            statusImage.SetBinding(CachedImage.SourceProperty, "IconStatus");
            friendlyNameLabel.SetBinding(Label.TextProperty, "FriendlyName");
            assetTagLabel.SetBinding(Label.TextProperty, "AssetTag");
            barcodeLabel.SetBinding(Label.TextProperty, "Barcode");

            // The stack places the divider beneath the content rather than inside the grid, so the
            // divider runs the full cell width and is not inset by the grid's margin.
            View = new StackLayout
            {
                Spacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    viewLayout,
                    boxView
                }
            };
        }
    }
}
