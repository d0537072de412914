/*
 * Builds a journal list row in code: author and journal type on top, up to two lines of details in
 * the middle, and a framed time/date strip at the bottom, with a light gray rule below. Five
 * labels are bound by property name to the row's BindingContext. Colors are read from
 * Application.Current.Resources while the cell is constructed, so the Body, Primary and Secondary
 * keys must already hold Color values.
 */
using System;
using Xamarin.Forms;
using iService.Controls;
using iService.Enum;

namespace iService.Models.ViewCells
{
    public class JournalsViewCell : ViewCell
    {
        public JournalsViewCell()
        {
            // Time goes in the strip's auto-sized column, so that column's width follows the text.
            CustomLabel time = new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                CustomFontSize = Enum.FontSize.Body,
                TextColor = (Color)Application.Current.Resources["Body"],
                CustomFontAttributes = Enum.FontAttributes.Bold
            };

            CustomLabel date = new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                CustomFontSize = Enum.FontSize.Body,
                TextColor = (Color)Application.Current.Resources["Body"],
            };

            // The 0.5 width request sits centered in a column fixed at 1 unit, and the divider
            // stretches to the strip's 20-unit row height.
            BoxView separtator = new BoxView
            {
                WidthRequest = 0.5,
                Color = (Color)Application.Current.Resources["Secondary"],
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            // Details wraps at word boundaries and stops after two lines.
            CustomLabel details = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = Enum.FontSize.Body,
                TextColor = (Color)Application.Current.Resources["Primary"],
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 2,
            };

            CustomLabel createdBy = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = Enum.FontSize.Small,
                TextColor = (Color)Application.Current.Resources["Body"]
            };

            CustomLabel journalType = new CustomLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                CustomFontSize = Enum.FontSize.Small,
                TextColor = (Color)Application.Current.Resources["Body"]
            };

            // createdBy starts at the left and journalType is pushed to the right end of the top
            // row.
            StackLayout createdByAndJT = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

                Children =
                {
                    createdBy,
                    journalType
                },

                Orientation = StackOrientation.Horizontal
            };

            // The third column is the only star column, so its 1.5 weight has no effect and date
            // takes all the width left after time and the 1-unit divider; for example, in a
            // 130-wide strip with time measured at 50, date gets 79.
            Grid gridDateTime = new Grid
            {

                RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute)}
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

            gridDateTime.Children.Add(time, 0, 0);
            gridDateTime.Children.Add(separtator, 1, 0);
            gridDateTime.Children.Add(date, 2, 0);

            Frame frameDateTime = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                BorderColor = (Color)Application.Current.Resources["Secondary"],
                CornerRadius = 3,
                Content = gridDateTime,
                HasShadow = false
            };

            // Rows are 20, star and 20 with 5 spacing, so details get whatever height remains
            // after 50 units. With a 360-wide cell, the 20 horizontal margin leaves 320, giving
            // the star column 190 beside the fixed 130.
            Grid mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute)},
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute)},
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(130, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)}
                },

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 5,
                ColumnSpacing = 0,
                Margin = new Thickness(20, 10),
                Padding = 0
            };

            mainGrid.Children.Add(createdByAndJT, 0, 0);
            mainGrid.Children.Add(details, 0, 1);
            // The frame is not spanned, so the date/time strip stays 130 wide in the fixed first
            // column.
            mainGrid.Children.Add(frameDateTime, 0, 2);

            // The top row and details span both columns so they use the full grid width.
            Grid.SetColumnSpan(createdByAndJT, 2);
            Grid.SetColumnSpan(details, 2);

            // Paths resolve by name against the cell's BindingContext at runtime; nameof keeps
            // them in step with JournalListModel, and any context with same-named properties fills
            // the labels.
            details.SetBinding(CustomLabel.TextProperty, nameof(JournalListModel.Details));
            createdBy.SetBinding(CustomLabel.TextProperty, nameof(JournalListModel.CreatedBy));
            journalType.SetBinding(CustomLabel.TextProperty, nameof(JournalListModel.JournalType));
            date.SetBinding(CustomLabel.TextProperty, nameof(JournalListModel.Date));
            time.SetBinding(CustomLabel.TextProperty, nameof(JournalListModel.Time));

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
                    mainGrid,
                    sepLine
                }
            };

            // View is assigned last, after the layout and bindings are complete.
            View = rootStackLayout;

        }
    }
}
