/*
 * Builds a list row that shows a status image in a shadowed frame beside the status name in
 * capitals. The image and the label take their values from the row item's StatusImage and Status
 * properties through bindings on the cell's BindingContext. The layout is created once in the
 * constructor, and the list can then rebind the same cell to other items.
 */
using iService.Controls;
using iService.Enum;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class ChangeStatusViewCell : ViewCell
    {
        public ChangeStatusViewCell()
        {
            // AspectFill fills the requested 40 by 50 box and crops whatever doesn't fit the
            // picture's own aspect ratio.
            var imageContainer = new Image
            {
                WidthRequest = 40,
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Aspect = Aspect.AspectFill,
            };

            var frame = new CustomFrame
            {
                Padding = new Thickness(10, 10, 10, 10),
                HasShadow = true,
                WidthRequest = 40,
                HeightRequest = 50,
                Content = imageContainer
            };
            // The uppercase transform only changes how the text is drawn, so the bound Status
            // value keeps its own casing, and long text is cut with an ellipsis at the end.
            var statusLabel = new CustomLabel
            {
                CustomFontSize = FontSize.Heading,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextTransform = TextTransform.Uppercase
            };
            // Binding paths are plain strings that are resolved against the item at run time, so
            // renaming the model property without updating them leaves the image or the text
            // unset.
            imageContainer.SetBinding(Image.SourceProperty, "StatusImage");
            statusLabel.SetBinding(Label.TextProperty, "Status");

            // Both columns are Auto, so the first is as wide as the frame and the second as wide
            // as the label, with 30 units between them.
            var mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(20, 10, 20, 10),
                RowSpacing = -10,
                ColumnSpacing = 30
            };
            mainGrid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            mainGrid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});

            // This padding adds to the grid's own padding, so content starts 20 + 20 = 40 units
            // from the cell's left edge and 10 + 10 = 20 from its top.
            var imageStatusStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                Padding = new Thickness(20, 10, 20, 10)
            };

            // Images
            mainGrid.Children.Add(frame, 0, 0);
            // Titles
            mainGrid.Children.Add(statusLabel, 1, 0);

            //Content
            imageStatusStackLayout.Children.Add(mainGrid);
            View = imageStatusStackLayout;
        }
    }
}
