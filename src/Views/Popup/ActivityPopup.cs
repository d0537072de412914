/*
 * Builds a full-page busy overlay whose text and page behaviour come from the shared
 * ActivityPopupViewModel instance through bindings. The constructor resets that instance and binds
 * the page's animation, background, opacity and tap-to-close settings to it. It then stacks a
 * looping spinner, a centred counter, a message and a progress line in an AbsoluteLayout. Callers
 * change what is shown by updating the shared instance, so every open copy of this popup shows the
 * same values.
 */
using Lottie.Forms;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;

namespace iService.Views.Popup
{
    public class ActivityPopup : PopupPage
    {

        public ActivityPopup() : base()
        {
            // The reset runs before BindingContext is set, so the new page binds to cleared values
            // rather than to whatever was left in the shared instance.
            ActivityPopupViewModel.Instance.ClearValues();
            BindingContext = ActivityPopupViewModel.Instance;
            // These paths are looked up by name on the view model; a misspelled name leaves the
            // page property at its default without any error.
            this.SetBinding(PopupPage.IsAnimationEnabledProperty, "IsAnimationEnabled");
            this.SetBinding(BackgroundColorProperty, "BackgroundColor");
            this.SetBinding(OpacityProperty, "Opacity");
            this.SetBinding(PopupPage.CloseWhenBackgroundIsClickedProperty, "CloseWhenBackgroundIsClicked");
            
            var animationView = new AnimationView
            {
                AnimationSource = AnimationSource.EmbeddedResource,
                Animation = "Resources.Images.spinner.json",
                AutoPlay = true,
                RepeatMode = RepeatMode.Infinite,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            animationView.HeightRequest = 250;
            animationView.WidthRequest = 250;
            // PositionProportional with 0.5 centres the auto-sized 250x250 animation. The counter
            // below uses the same bounds, so its text sits in the middle of the spinner.
            AbsoluteLayout.SetLayoutBounds(animationView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(animationView, AbsoluteLayoutFlags.PositionProportional);

            var spinnerCounter = new Label
            {
                FontFamily = "Robotobold",
                TextColor = Color.White,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            spinnerCounter.SetBinding(Label.TextProperty, "SpinnerCounter");
            AbsoluteLayout.SetLayoutBounds(spinnerCounter, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(spinnerCounter, AbsoluteLayoutFlags.PositionProportional);

            var labelText = new Label
            {
                FontFamily = "Robotobold",
                TextColor = Color.White,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            labelText.SetBinding(Label.TextProperty, "Message");
            // Proportional Y is (parentHeight - childHeight) * 0.62. In an 800-high popup, a
            // 20-high label lands at 483.6, below the spinner, and the progress line at 0.66 sits
            // just under it.
            AbsoluteLayout.SetLayoutBounds(labelText, new Rectangle(0.5, 0.62, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(labelText, AbsoluteLayoutFlags.PositionProportional);

            var progress = new Label
            {
                FontFamily = "Robotobold",
                TextColor = Color.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            progress.SetBinding(Label.TextProperty, "Progress");
            AbsoluteLayout.SetLayoutBounds(progress, new Rectangle(0.5, 0.66, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(progress, AbsoluteLayoutFlags.PositionProportional);

            var absoluteLayout = new AbsoluteLayout
            {
            };
            // Later children draw on top, so the counter must be added after the animation to stay
            // visible over it.
            absoluteLayout.Children.Add(animationView);
            absoluteLayout.Children.Add(spinnerCounter);
            absoluteLayout.Children.Add(labelText);
            absoluteLayout.Children.Add(progress);

            Content = absoluteLayout;
        }
    }
}
