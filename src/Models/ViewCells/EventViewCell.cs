/*
 * Builds a list row for an event. Its left column shows the event type and three bound text lines.
 * Across the other two columns, a bordered time and date strip sits above the title, description
 * and details. Colours are read from application resources once per cell, and a thin divider under
 * the content separates one row from the next. Every text value arrives through a string binding
 * path on the row item, and the whole tree is created once in the constructor.
 */
using System;
using iService.Controls;
using iService.Enum;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
    public class EventViewCell : ViewCell
    {

        public EventViewCell()
        {
            // The time and date labels share one style and sit on either side of the thin
            // separator inside the bordered strip.
            var timeLabel = new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                CustomFontSize = iService.Enum.FontSize.Body,
                TextColor = (Color)Application.Current.Resources["Body"],
                CustomFontAttributes = iService.Enum.FontAttributes.Bold
            };

            var dateLabel = new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                CustomFontSize = iService.Enum.FontSize.Body,
                TextColor = (Color)Application.Current.Resources["Body"],
                CustomFontAttributes = iService.Enum.FontAttributes.Bold
            };

            // The separator asks for 0.5 units of width but is centred inside a column fixed at 1
            // unit, so it shows as a hairline between time and date.
            var separator = new BoxView
            {
                WidthRequest = 0.5,
                Color = (Color)Application.Current.Resources["Secondary"],
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // The underline and Primary colour make the type stand out as the heading of the left
            // column.
            var typeLabel = new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = iService.Enum.FontSize.Body,
                TextColor = (Color)Application.Current.Resources["Primary"],
                CustomFontAttributes = iService.Enum.FontAttributes.Bold,
                TextDecorations = TextDecorations.Underline
            };

            // Title, description and details each truncate at the tail, so long text keeps its row
            // at a single line instead of growing the cell.
            var titleLabel = new CustomLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = iService.Enum.FontSize.Small,
                TextColor = (Color)Application.Current.Resources["Primary"],
                LineBreakMode = LineBreakMode.TailTruncation
            };

            var descriptionLabel = new CustomLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = iService.Enum.FontSize.Small,
                TextColor = (Color)Application.Current.Resources["Primary"],
                LineBreakMode = LineBreakMode.TailTruncation
            };


            var detailsLabel = new CustomLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = iService.Enum.FontSize.Small,
                TextColor = (Color)Application.Current.Resources["Primary"],
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // Date1Label to date3Label are bound to Label1 to Label3 and fill rows 1 to 3 under
            // the type label.
            var date1Label = new CustomLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = iService.Enum.FontSize.Small,
                TextColor = (Color)Application.Current.Resources["Body"],
                LineBreakMode = LineBreakMode.TailTruncation
            };

            var date2Label = new CustomLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = iService.Enum.FontSize.Small,
                TextColor = (Color)Application.Current.Resources["Body"],
                LineBreakMode = LineBreakMode.TailTruncation
            };

            var date3Label = new CustomLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                CustomFontSize = iService.Enum.FontSize.Small,
                TextColor = (Color)Application.Current.Resources["Body"],
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // The divider is placed after the content grid in the outer stack, so it draws a
            // 1-unit line, inset 10 units on each side, along the bottom of each row.
            var divider = new BoxView
            {
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = (Color)Application.Current.Resources["ElementOffColor"]
            };

            // The strip's single row is fixed at 20 units high. The middle column is 1 unit wide,
            // and the remaining width is split 1 : 1.5 between time and date. For example, with
            // 201 units in total, time gets 80 and date gets 120.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(20, GridUnitType.Absolute)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength (1, GridUnitType.Absolute)},
                    new ColumnDefinition {Width = new GridLength (1.5, GridUnitType.Star)}
                },
                Padding = 0,
                ColumnSpacing = 0
            };

            // The column indices 0, 1 and 2 match the three column definitions above, so the order
            // time, separator, date is set by these numbers and not by the order of the calls.
            grid.Children.Add(timeLabel, 0, 0);
            grid.Children.Add(separator, 1, 0);
            grid.Children.Add(dateLabel, 2, 0);

            // A Frame with zero padding supplies only the rounded border and shadowless outline
            // around the strip, and the grid fills it edge to edge.
            var border = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                BorderColor = (Color)Application.Current.Resources["Secondary"],
                CornerRadius = 3,
                Content = grid,
                HasShadow = false,
            };

            // There are four Auto rows, one for each line of text, and three equal Star columns.
            // The Thickness(20, 20) margin gives 20 units of horizontal and 20 units of vertical
            // space on every side.
            var contentGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength (1, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength (1, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength (1, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength (1, GridUnitType.Auto)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)}
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 3,
                ColumnSpacing = 0,
                Margin = new Thickness(20, 20),
                Padding = 0
            };



            // Column 0 holds the type heading in row 0 and the three bound lines under it.
            contentGrid.Children.Add(typeLabel, 0, 0);
            contentGrid.Children.Add(date1Label, 0, 1);
            contentGrid.Children.Add(date2Label, 0, 2);
            contentGrid.Children.Add(date3Label, 0, 3);

            // The border starts in column 1, and the span set right after it stretches it over
            // columns 1 and 2, so the strip takes two thirds of the width.
            contentGrid.Children.Add(border, 1, 0);
            Grid.SetColumnSpan(border, 2);

            // Title, description and details are added without a span, so each one occupies only
            // the middle column of its row.
            contentGrid.Children.Add(titleLabel, 1, 1);
            contentGrid.Children.Add(descriptionLabel, 1, 2);
            contentGrid.Children.Add(detailsLabel, 1, 3);

            // Each path names a property on the bound item. If the item lacks a property, that
            // label stays empty and the row still lays out.
            typeLabel.SetBinding(Label.TextProperty, "EventType");
            titleLabel.SetBinding(Label.TextProperty, "Title");
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            detailsLabel.SetBinding(Label.TextProperty, "Details");
            dateLabel.SetBinding(Label.TextProperty, "Date");
            timeLabel.SetBinding(Label.TextProperty, "Time");
            date1Label.SetBinding(Label.TextProperty, "Label1");
            date2Label.SetBinding(Label.TextProperty, "Label2");
            date3Label.SetBinding(Label.TextProperty, "Label3");

            // The outer stack puts the content grid above the divider, using the default spacing.
            var layout = new StackLayout
            {
                Children =
                {
                    contentGrid,
                    divider
                },
            };

            View = layout;
            // Setting Margin on View changes the stack just assigned, adding 1 unit above and
            // below each row.
            View.Margin = new Thickness(0, 1, 0, 1);
        }

    }
}
