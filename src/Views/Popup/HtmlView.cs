/*
 * A popup that shows a web page beneath a header bar holding the given header text and a cross
 * icon that closes the popup when tapped. Colours are looked up in Application.Current.Resources
 * under ImageColorLight, ImageColorDark, ElementBackground and Primary, so a missing key fails the
 * constructor.
 */
using Xamarin.Forms;

namespace iService.Views.Popup
{
    using System;
    using Controls;
    using Enum;
    using FFImageLoading.Svg.Forms;
    using Helpers;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;

    public class HtmlView : PopupPage
    {
        public HtmlView(string header, WebViewSource source)
        {
            // An alpha of 0.9 makes the black backdrop nearly opaque while the page behind still
            // shows faintly.
            BackgroundColor = new Color(0.0, 0.0, 0.0, 0.9);
            // Twenty units of side padding leave a margin left and right, with none at top or
            // bottom, so the content spans the full height.
            Padding = new Thickness(20, 0, 20, 0);
            IsAnimationEnabled = false;

            new SvgImageResourceExtension
            {
                Source = $"Resources.Images.General.cross.svg"
            }.SetAppThemeColor(
                    SvgImageResourceExtension.ImageColorProperty,
                    (Color)Application.Current.Resources["ImageColorLight"],
                    (Color)Application.Current.Resources["ImageColorDark"]);

            // The 25 by 25 cross icon is tinted with ElementBackground and pushed to the right end
            // of the header bar.
            var closeImageElement = new SvgCachedImage
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 25,
                WidthRequest = 25,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Source = (ImageSource)new SvgImageResourceExtension
                {
                    Source = $"Resources.Images.General.cross.svg",
                    ImageColor = (Color)Application.Current.Resources["ElementBackground"]
                }.ProvideValue()
            };
            // A tap pops the topmost popup from PopupNavigation, which is this page while it is
            // the last one pushed.
            closeImageElement.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await PopupNavigation.Instance.PopAsync())
            });
            var headerLabel = new CustomLabel
            {
                TextColor = (Color)Application.Current.Resources["ElementBackground"],
                CustomFontSize = FontSize.Heading,
                Text = header,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // In this header bar the label expands to take the free width, which leaves the icon
            // against the right edge.
            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5, 10, 5),
                Orientation = StackOrientation.Horizontal,
                Children = { headerLabel, closeImageElement },
                BackgroundColor = (Color)Application.Current.Resources["Primary"]

            };
            // The web view fills all space below the header bar and loads the source supplied by
            // the caller.
            var web = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = source
            };

            // Zero spacing keeps the header bar flush against the web view.
            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { content, web },
                Spacing = 0
            };
        }
    }
}
