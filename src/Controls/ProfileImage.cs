/*
 * Shows a circular profile picture with a smaller round camera icon overlapping its lower edge,
 * where the icon acts as an edit button. ProfileImageSource, ImageSize and Aspect are bindable,
 * and OnPropertyChanged copies a changed value to the picture. ImageSize also sizes the icon and
 * positions it over the picture. Tapping the view or the icon runs EditCommand, raises
 * OnEditorButtonTapped and briefly shrinks and fades the icon.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using iService.Helpers;
using Xamarin.Forms;

namespace iService.Controls
{
    /// <summary>
    /// The constructor reads the LineColor resource, so it must exist in
    /// Application.Current.Resources before the control is created.
    /// </summary>
    public class ProfileImage : ContentView
    {
        public event EventHandler OnEditorButtonTapped;

        public static readonly BindableProperty ProfileImageSourceProperty = BindableProperty.Create(propertyName: "ProfileImageSource", returnType: typeof(ImageSource), declaringType: typeof(ProfileImage), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// ImageSize defaults to 0.0 and is applied only when it changes, so neither image gets a
        /// size request until it is set.
        /// </summary>
        public static readonly BindableProperty ImageSizeProperty = BindableProperty.Create(propertyName: "ImageSize", returnType: typeof(double), declaringType: typeof(ProfileImage), defaultValue: 0.0, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Aspect defaults to AspectFit, but _profile starts with AspectFill. The picture takes the
        /// property's value only once it is changed.
        /// </summary>
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(propertyName: "Aspect", returnType: typeof(Aspect), declaringType: typeof(ProfileImage), defaultValue: Aspect.AspectFit, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty EditCommandProperty = BindableProperty.Create(propertyName: "EditCommand", returnType: typeof(ICommand), declaringType: typeof(ProfileImage), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// _profile shows the bound picture, and _image is the camera icon and tap target.
        /// </summary>
        private readonly CachedImage _profile;
        private readonly CachedImage _image;

        public ProfileImage()
        {
            // The empty delegate lets the event be raised when nothing has subscribed.
            OnEditorButtonTapped = delegate { };

            // CircleTransformation needs the border colour as a hex string.
            var lineColorHex = ((Color)Application.Current.Resources["LineColor"]).ToHex();

            // The picture gets a 2-unit border circle, and DownsampleToViewSize decodes the image
            // at the view's size.
            _profile = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                DownsampleToViewSize = true,
                BitmapOptimizations = false,
                Aspect = Aspect.AspectFill,
                Transformations = new List<ITransformation>
                {
                     new CircleTransformation(borderSize: 2, borderHexColor: lineColorHex)
                }
            };

            // The icon's source is set once here from an embedded image resource and never
            // changes.
            _image = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                DownsampleToViewSize = true,
                BitmapOptimizations = false,
                Aspect = Aspect.AspectFit,
                Transformations = new List<ITransformation>
                {
                     new CircleTransformation()
                },
                Source = new ImageResourceExtension { Source = "Resources.Images.General.photo_camera.png" }.ProvideValue()
            };

            var tap = new TapGestureRecognizer();

            tap.Tapped += async (s, e) =>
            {
                // The command runs with a null parameter and only when CanExecute(null) allows it,
                // while the event is raised either way.
                if (EditCommand != null && EditCommand.CanExecute(null))
                {
                    EditCommand.Execute(null);
                }

                OnEditorButtonTapped?.Invoke(this, EventArgs.Empty);

                // The icon shrinks to 95% and half opacity over 100 ms, then returns to full over
                // another 100 ms.
                await Task.WhenAll(
                        _image.ScaleTo(0.95, 100),
                        _image.FadeTo(0.5, 100)).ConfigureAwait(false);

                await Task.WhenAll(
                        _image.ScaleTo(1, 100),
                        _image.FadeTo(1, 100)).ConfigureAwait(false);
            };

            // The same recognizer is attached to both the whole view and the icon.
            GestureRecognizers.Add(tap);
            _image.GestureRecognizers.Add(tap);

            // Spacing 0 puts the icon directly below the picture. The negative top margin set from
            // ImageSize is what makes the two overlap.
            var stackLayout = new StackLayout
            {
                Spacing = 0
            };

            stackLayout.Children.Add(_profile);
            stackLayout.Children.Add(_image);

            Content = stackLayout;
        }

        public ICommand EditCommand
        {
            get => (ICommand)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }

        public double ImageSize { get => (double)GetValue(ImageSizeProperty); set => SetValue(ImageSizeProperty, value); }

        public Xamarin.Forms.ImageSource ProfileImageSource { get => (Xamarin.Forms.ImageSource)GetValue(ProfileImageSourceProperty); set => SetValue(ProfileImageSourceProperty, value); }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == ProfileImageSourceProperty.PropertyName)
            {
                _profile.Source = ProfileImageSource;
            }
            else if (propertyName == ImageSizeProperty.PropertyName)
            {
                // With ImageSize 100, the picture is requested at 100x100, with its minimums set
                // to match.
                _profile.HeightRequest = ImageSize;
                _profile.WidthRequest = ImageSize;
                _profile.MinimumHeightRequest = ImageSize;
                _profile.MinimumWidthRequest = ImageSize;

                // The icon is half the size: 50x50 for ImageSize 100.
                _image.HeightRequest = ImageSize / 2;
                _image.WidthRequest = ImageSize / 2;
                _image.MinimumHeightRequest = ImageSize / 2;
                _image.MinimumWidthRequest = ImageSize / 2;

                // For ImageSize 100 the margin is (75, -50, 0, 0). This moves the icon right by
                // three quarters of the size and up by its own height, onto the bottom of the
                // picture.
                _image.Margin = new Thickness(ImageSize * 0.75, (-ImageSize / 2), 0, 0);
            }
            else if (propertyName == AspectProperty.PropertyName)
            {
                _profile.Aspect = Aspect;
            }
        }
    }
}
