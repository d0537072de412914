/*
 * Builds a main-screen list row in code: a bold description over a team line on the left, a public
 * id over a framed time/date strip in the middle, and an SVG icon at the right, followed by a gray
 * rule. Each label's text color is set from a light and a dark resource pair, so the row recolors
 * when the app theme changes. Texts and the icon are bound by string paths to the row's
 * BindingContext, which needs Description, Team, BusObPublicId, Date, Time and Icon properties for
 * every field to show.
 */
using System;
using iService.Controls;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class MainScreenListViewCell : ViewCell
    {

        public MainScreenListViewCell()
        {
            CustomLabel resolutionDate = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                CustomFontSize = Enum.FontSize.Body,
                CustomFontAttributes = Enum.FontAttributes.Bold,
            };

            // SetAppThemeColor uses the first color under the light theme and the second under the
            // dark one; both are looked up here, so both keys must exist as Color values.
            resolutionDate.SetAppThemeColor(CustomLabel.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLightAlt1"],
                                                                        (Color)Application.Current.Resources["CustomLabelTextDarkAlt1"]);


            // Time sits in the strip's auto column and date in its star column, so time reads
            // first.
            CustomLabel resolutionTime = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                CustomFontSize = Enum.FontSize.Body,
                CustomFontAttributes = Enum.FontAttributes.Bold,
            };

            resolutionTime.SetAppThemeColor(CustomLabel.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLightAlt1"],
                                                                        (Color)Application.Current.Resources["CustomLabelTextDarkAlt1"]);


            BoxView separtator = new BoxView
            {
                WidthRequest = 0.5,
                Color = (Color)Application.Current.Resources["Secondary"],
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            // Description is bold and truncated at its end rather than wrapped; it uses the plain
            // light/dark pair while the other labels use the Alt1 pair.
            CustomLabel descriptionLabel = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = Enum.FontSize.Body,
                CustomFontAttributes = Enum.FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            descriptionLabel.SetAppThemeColor(CustomLabel.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLight"],
                                                                        (Color)Application.Current.Resources["CustomLabelTextDark"]);


            CustomLabel teamLabel = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = Enum.FontSize.Small,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            teamLabel.SetAppThemeColor(CustomLabel.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLightAlt1"],
                                                                        (Color)Application.Current.Resources["CustomLabelTextDarkAlt1"]);


            CustomLabel serviceIncident = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = Enum.FontSize.Small,
            };

            serviceIncident.SetAppThemeColor(CustomLabel.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLightAlt1"],
                                                                        (Color)Application.Current.Resources["CustomLabelTextDarkAlt1"]);


            // The id is right-aligned so its text ends against the icon column.
            CustomLabel workOrder = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                CustomFontSize = Enum.FontSize.Body,
            };

            workOrder.SetAppThemeColor(CustomLabel.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLightAlt1"],
                                                                        (Color)Application.Current.Resources["CustomLabelTextDarkAlt1"]);


            // The icon is drawn at 20 by 20 and pushed toward the end of its 30-wide column.
            FFImageLoading.Svg.Forms.SvgCachedImage serviceIcon = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            // Same layout as the journal strip: an Auto column for time, a 1-wide column for the
            // divider, and a lone star column for date, so the 1.5 weight has no effect.
            Grid dateSeparatortime = new Grid
            {

                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1,GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(1,GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) },
                },
                Padding = 0,
                ColumnSpacing = 0,
            };

            dateSeparatortime.Children.Add(resolutionTime, 0, 0);
            dateSeparatortime.Children.Add(separtator, 1, 0);
            dateSeparatortime.Children.Add(resolutionDate, 2, 0);

            // The transparent background lets the row show through the rounded outline.
            Frame frameDateSepTime = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                BorderColor = (Color)Application.Current.Resources["Secondary"],
                CornerRadius = 3,
                Content = dateSeparatortime,
                HasShadow = false,
                BackgroundColor = Color.Transparent
            };

            // Two equal star rows with 5 spacing, and columns of star, 100 and 30. With a 360-wide
            // cell, the 20 horizontal margin leaves 320, so description and team get 190, the id
            // 100 and the icon 30.
            Grid listGrid = new Grid
            {

                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(100,GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) },
                },

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 5,
                ColumnSpacing = 0,
                Margin = new Thickness(20, 10),
                Padding = 0
            };

            // Arguments are column then row: the left column holds description over team, the
            // middle holds the id over the strip, and the right holds the icon in row 0 only.
            listGrid.Children.Add(descriptionLabel, 0, 0);
            listGrid.Children.Add(teamLabel, 0, 1);
            listGrid.Children.Add(workOrder, 1, 0);
            listGrid.Children.Add(frameDateSepTime, 1, 1);
            listGrid.Children.Add(serviceIcon, 2, 0);

            // Spanning columns 1 and 2 makes the strip 100 + 30 = 130 wide, running under both the
            // id and the icon.
            Grid.SetColumnSpan(frameDateSepTime, 2);

            // These string paths are not checked when the code compiles; a misspelled or absent
            // property leaves its target blank.
            descriptionLabel.SetBinding(CustomLabel.TextProperty, "Description");
            teamLabel.SetBinding(CustomLabel.TextProperty, "Team");
            workOrder.SetBinding(CustomLabel.TextProperty, "BusObPublicId");
            resolutionDate.SetBinding(CustomLabel.TextProperty, "Date");
            resolutionTime.SetBinding(CustomLabel.TextProperty, "Time");
            // SvgCachedImage derives from CachedImage, so the inherited SourceProperty is the one
            // it renders from.
            serviceIcon.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Icon");

            BoxView sepLine = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.LightGray,
            };

            StackLayout rootStackLayout = new StackLayout
            {
                Children =
                {
                    listGrid,
                    sepLine
                }
            };

            View = rootStackLayout;

        }
    }
}
