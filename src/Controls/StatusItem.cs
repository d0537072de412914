/*
 * Builds a tappable row with a thin divider above an icon, which sits in a rounded shadowed frame
 * beside a large label, all inside a scroll view. Label and Source are bindable properties.
 * OnPropertyChanged copies each new value into the label and image made in the constructor, so
 * those children follow their bindings. A tap runs TapCommand if it can execute, raises
 * OnItemTapped, and then plays a shrink-and-fade animation that it afterwards reverses.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using iService.Enum;
using Xamarin.Forms;

namespace iService.Controls
{
    public class StatusItem : ContentView
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(propertyName: "Label", returnType: typeof(string), declaringType: typeof(TaskBarItem), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(propertyName: "Source", returnType: typeof(SvgImageSource), declaringType: typeof(TaskBarItem), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(propertyName: "TapCommand", returnType: typeof(System.Windows.Input.ICommand), declaringType: typeof(TaskBarItem), defaultBindingMode: BindingMode.OneWay);

        private readonly SvgCachedImage _icon;
        private readonly Label _label;

        /// <summary>
        /// Builds the visual tree once. Application.Current must exist and hold the LineColor and
        /// Primary resources, or creating the control throws.
        /// </summary>
        public StatusItem()
        {
            var divider = new BoxView
            {
                HeightRequest = .5,
                Color = (Color)Application.Current.Resources["LineColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // A fixed 35 by 35 request with AspectFit scales an image of any shape to fit without
            // cropping.
            _icon = new SvgCachedImage
            {
                WidthRequest = 35,
                MinimumHeightRequest = 35,
                HeightRequest = 35,
                MinimumWidthRequest = 35,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Aspect = Aspect.AspectFit,
                Margin = 2
            };
            var iconFrame = new CustomFrame
            {
                Padding = new Thickness(1),
                Content = _icon,
                HasShadow = true,
                CornerRadius = 5
            };
            _label = new CustomLabel
            {
                CustomFontSize = FontSize.XLarge,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)Application.Current.Resources["Primary"]
            };
            var navStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { iconFrame, _label },
                Spacing = 20,
                Padding = new Thickness(20, 10, 20, 15),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var outerStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { divider, navStack }
            };

            var tapGesture = new TapGestureRecognizer();
            // The command and the event fire before any animation, so listeners react at once
            // rather than after the 300 ms of scaling and fading.
            tapGesture.Tapped += async (s, e) =>
            {
                if (TapCommand != null && TapCommand.CanExecute(null))
                {
                    TapCommand.Execute(null);
                }

                OnItemTapped?.Invoke(this, EventArgs.Empty);

                // Shrinks to 90% size and half opacity over 150 ms. The next line brings both back
                // over another 150 ms.
                await Task.WhenAll(outerStack.ScaleTo(0.9, 150), outerStack.FadeTo(0.5, 150)).ConfigureAwait(false);
                await Task.WhenAll(outerStack.ScaleTo(1, 150), outerStack.FadeTo(1, 150)).ConfigureAwait(false);
            };
            // The same recognizer is attached to both the view and the inner stack, so taps on
            // either surface reach the handler.
            GestureRecognizers.Add(tapGesture);
            outerStack.GestureRecognizers.Add(tapGesture);

            var content = new ScrollView
            {
                Content = outerStack
            };

            Content = content;
        }

        /// <summary>
        /// The empty delegate keeps the event from being null when nothing subscribes.
        /// </summary>
        public event EventHandler OnItemTapped = delegate { };

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public ImageSource Source
        {
            get => (SvgImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public System.Windows.Input.ICommand TapCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        /// <summary>
        /// Only Source and Label changes reach the child views. Every other property name goes only
        /// to the base implementation.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == SourceProperty.PropertyName)
            {
                _icon.Source = Source;
            }
            else if (propertyName == LabelProperty.PropertyName)
            {
                _label.Text = Label;
            }
        }
    }
}
