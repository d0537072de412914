/*
 * Builds a list row for a user search result: a circular avatar beside the user's full name and
 * default team name. The constructor creates the views, places them in a two-row grid with a
 * fixed-width avatar column, binds them by property name to the row's binding context, and adds a
 * grey divider below. The avatar outline colour and the body text colour are taken from the
 * application resources when the cell is constructed.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class SearchUserListViewCell : ViewCell
    {
        public SearchUserListViewCell()
        {
            // The outline colour is converted to hex because the circle transformation's border
            // colour parameter is a string.
            var strokeColor = ((Color)Application.Current.Resources["LineColor"]).ToHex();

            // The circle crop with a 0.5-wide border is applied after the image loads, so any
            // square or rectangular source is shown as a round avatar inside the 50x50 box.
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

            // The secondary line shows the team name in body size and the "Body" resource colour.
            // A missing or non-Color resource makes this cast throw while the cell is being built.
            var defaultTeamNameLabel = new Controls.CustomLabel
            {
                CustomFontSize = Enum.FontSize.Body,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)Application.Current.Resources["Body"]
            };

            // The left column is fixed at 60 units so avatars line up across all rows. The two
            // star rows share the height equally between the name and the team name.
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

            // Both text labels go in column 1, with the name in row 0 and the team in row 1.
            viewLayout.Children.Add(avatarImage, 0, 0);
            viewLayout.Children.Add(fullNameLabel, 1, 0);
            viewLayout.Children.Add(defaultTeamNameLabel, 1, 1);
            // Spanning both rows lets the avatar centre vertically against the pair of labels.
            Grid.SetRowSpan(avatarImage, 2);

            // If an item has no DefaultTeamName property, the second line stays empty and no error
            // is raised.
            avatarImage.SetBinding(CachedImage.SourceProperty, "AvatarImage");
            fullNameLabel.SetBinding(Label.TextProperty, "FullName");
            defaultTeamNameLabel.SetBinding(Label.TextProperty, "DefaultTeamName");

            // The divider is outside the grid, so the grid's 10-unit margin does not inset it.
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
