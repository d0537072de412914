/*
 * Builds a list row for a customer search result: a round avatar on the left, with the full name
 * above the department on the right. Views are created and placed in a two-row grid, then bound by
 * property name to the row's binding context. A grey divider is stacked underneath. Colours,
 * including the avatar outline, are resolved from the application resources once, when the cell is
 * built.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class SearchCustomerListViewCell : ViewCell
    {
        public SearchCustomerListViewCell()
        {
            // CircleTransformation takes its border colour as a hex string, so the "LineColor"
            // resource is converted with ToHex before it is used below.
            var strokeColor = ((Color)Application.Current.Resources["LineColor"]).ToHex();

            // The transformation crops the loaded image to a circle and draws a 0.5-wide outline
            // in the line colour. A 50x50 request therefore gives a 50-unit round avatar.
            var avatarImage = new CachedImage
            {
                HeightRequest = 50,
                WidthRequest = 50,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Transformations = new List<FFImageLoading.Work.ITransformation> { new CircleTransformation(0.5, strokeColor) },
            };

            var fullNameLabel = new Controls.CustomLabel
            {
                CustomFontSize = Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            // The department line uses the body size and the "Body" colour resource, which sets it
            // apart from the heading-sized name above it.
            var departmentLabel = new Controls.CustomLabel
            {
                CustomFontSize = Enum.FontSize.Body,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)Application.Current.Resources["Body"]
            };

            // There are two equal star rows, name above department. The avatar column is a fixed
            // 60, so the 50-wide image leaves roughly 5 units on each side. The second column
            // fills the remaining width.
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
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(60, GridUnitType.Absolute) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                }
            };

            var boxView = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Color = Color.LightGray
            };

            // Each child is placed with column first, then row: the avatar goes in column 0, and
            // both labels go in column 1, rows 0 and 1.
            viewLayout.Children.Add(avatarImage, 0, 0);
            viewLayout.Children.Add(fullNameLabel, 1, 0);
            viewLayout.Children.Add(departmentLabel, 1, 1);
            // Spanning both rows centres the avatar against the two-line text block.
            Grid.SetRowSpan(avatarImage, 2);

            // The paths AvatarImage, FullName and Department are plain strings. A bound item that
            // lacks one of them simply leaves that part of the row blank.
            avatarImage.SetBinding(CachedImage.SourceProperty, "AvatarImage");
            fullNameLabel.SetBinding(Label.TextProperty, "FullName");
            departmentLabel.SetBinding(Label.TextProperty, "Department");

            // With zero spacing, the divider sits directly under the grid's margin and spans the
            // full cell width.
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
