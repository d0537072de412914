/*
 * Wraps an SvgCachedImage as a tappable button. Bindable properties for size, aspect and source
 * are copied onto the image as they change, and a tap runs TappedCommand, raises OnButtonTapped
 * and then plays a brief shrink-and-fade press animation.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace iService.Controls
{
    public class CustomSvgImageButton : ContentView
    {
        /// <summary>
        /// The only child; every visual property is forwarded to it rather than applied to this
        /// view.
        /// </summary>
        private readonly SvgCachedImage _image;

        public Aspect Aspect
        {
            get => (Aspect) GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        /// <summary>
        /// Becomes the image's HeightRequest, not this view's, so the view sizes around the image.
        /// </summary>
        public double ButtonHeight
        {
            get => (double) GetValue(ButtonHeightProperty);
            set => SetValue(ButtonHeightProperty, value);
        }

        public double ButtonWidth
        {
            get => (double) GetValue(ButtonWidthProperty);
            set => SetValue(ButtonWidthProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource) GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public System.Windows.Input.ICommand TappedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        public event EventHandler OnButtonTapped = (e, p) => { };

        public CustomSvgImageButton()
        {
            _image = new SvgCachedImage
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            var tapGesture = new TapGestureRecognizer();
            // The command runs only when CanExecute(null) allows it, but the event is raised on
            // every tap regardless.
            tapGesture.Tapped += async (s, e) =>
            {
                if (TappedCommand != null && TappedCommand.CanExecute(null)) { TappedCommand.Execute(null); }

                OnButtonTapped?.Invoke(this, EventArgs.Empty);

                // Scale 0.95 and opacity 0.5 animate in parallel for 100 ms, then both return to 1
                // over 100 ms.
                await Task.WhenAll(
                    _image.ScaleTo(0.95, 100),
                    _image.FadeTo(0.5, 100)
                ).ConfigureAwait(false);

                await Task.WhenAll(
                    _image.ScaleTo(1, 100),
                    _image.FadeTo(1, 100)
                ).ConfigureAwait(false);
            };

            // Registered on both the view and the image, so taps land whether they hit the image
            // or the surrounding view.
            GestureRecognizers.Add(tapGesture);
            _image.GestureRecognizers.Add(tapGesture);

            Content = _image;
        }

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CustomSvgImageButton));

        public static readonly BindableProperty ButtonHeightProperty =
            BindableProperty.Create(nameof(ButtonHeight), typeof(double), typeof(CustomSvgImageButton));

        public static readonly BindableProperty ButtonWidthProperty =
            BindableProperty.Create(nameof(ButtonWidth), typeof(double), typeof(CustomSvgImageButton));

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(CustomSvgImageButton));

        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(System.Windows.Input.ICommand), typeof(CustomSvgImageButton));

        /// <summary>
        /// Each matched property maps to one image property; a property never set keeps the image's
        /// own default, since nothing is copied until a change fires.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == ButtonHeightProperty.PropertyName)
                _image.HeightRequest = ButtonHeight;
            if (propertyName == ButtonWidthProperty.PropertyName)
                _image.WidthRequest = ButtonWidth;
            if (propertyName == AspectProperty.PropertyName)
                _image.Aspect = Aspect;
            if (propertyName == ImageSourceProperty.PropertyName)
                _image.Source = ImageSource;
        }
    }
}
