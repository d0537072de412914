/*
 * Builds a one-line list row showing a single heading-size label, truncated at its end when too
 * long, inside a horizontal stack padded 20 at the sides and 10 above and below.
 */
using System;
using Xamarin.Forms;
using iService.Controls;

namespace iService.Models.ViewCells
{
    public class LookupTableViewCell : ViewCell
    {
        public LookupTableViewCell()
        {

            var label = new CustomLabel()
            {
                CustomFontSize = Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // nameof only checks the name against LookupTableListItem; the value comes from
            // whatever BindingContext the list gives the cell.
            label.SetBinding(CustomLabel.TextProperty, nameof(LookupTableListItem.LookupTableItem));

            var mainStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    label
                },
                Spacing=20,
                Padding= new Thickness(20, 10, 20, 10)
            };

            View = mainStackLayout;
        }
    }
}
