/*
 * Builds a list row that shows one team name, in the "Primary" colour, inside a shadowed card.
 */
using System;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class TeamListViewCell : ViewCell
    {
        public TeamListViewCell()
        {
            var teamLabel = new Controls.CustomLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)Application.Current.Resources["Primary"],
                CustomFontSize = Enum.FontSize.Heading,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            // The padding of 20 insets the label inside the card. The margin of 2 on the sides and
            // 5 above and below separates adjacent cards and leaves room for the shadow.
            var contentView = new Controls.EmbossedFrame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = teamLabel,
                Padding = 20,
                Margin = new Thickness(2, 5),
                HasShadow = true
            };

            // The label shows the item's TeamName property and stays blank if that property is
            // missing.
            teamLabel.SetBinding(Label.TextProperty, "TeamName");

            View = contentView;
        }
    }
}
