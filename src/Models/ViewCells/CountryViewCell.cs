/*
 * Builds a list row with a round flag image next to a country name, bound to the row item's Flag
 * and CountryName properties. The circle's border colour comes from the app's LineColor resource,
 * which is read once when each cell is built.
 */
using iService.Controls;
using iService.Enum;
using Xamarin.Essentials;
using Xamarin.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Forms;
using FFImageLoading;
using FFImageLoading.Work;
using System.Collections.Generic;

namespace iService.Models.ViewCells
{
    public class CountryViewCell : ViewCell
    {
        public CountryViewCell()
        {
            // CircleTransformation takes its border colour as a hex string, hence the ToHex call;
            // a missing key or a value that is not a Color makes the constructor throw.
            var lineColor = ((Color)Application.Current.Resources["LineColor"]).ToHex();

            // CachedImage loads the bound source, caches it, and applies the listed
            // transformations before drawing, so the flag appears as a 40 by 40 circle.
            var cachedImage = new FFImageLoading.Forms.CachedImage
            {
                HeightRequest = 40,
                WidthRequest = 40,
                MinimumHeightRequest = 40,
                MinimumWidthRequest = 40,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Transformations = new List<ITransformation>
                {
                    new CircleTransformation(0.5, lineColor)
                },
            };

            var nameLabel = new CustomLabel
            {
                CustomFontSize = FontSize.Heading,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.NoWrap
            };

            cachedImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Flag");
            nameLabel.SetBinding(Label.TextProperty, "CountryName");

            // The horizontal stack puts the flag first and the name after it with 20 units between
            // them, and the name takes the remaining width.
            var cellStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    cachedImage,
                    nameLabel
                },
                Spacing = 20,
                Padding = new Thickness(20, 10, 20, 10)
            };
            View = cellStackLayout;
        }
    }
}
