/*
 * Presents a picker-style field: an optional header label above a rounded, bordered frame that
 * holds an optional small image, a single-line text and a rotated chevron. Bindable properties
 * store text, placeholder, header and image settings, and OnPropertyChanged pushes each changed
 * value into the inner views, choosing the text colour from the current theme. Tapping runs the
 * command without a parameter if it can execute, raises the tap event, then fades the frame out
 * and back. The control shows no list of choices itself, so what happens on a tap is left entirely
 * to the command or the event subscribers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace iService.Controls
{
    public class CustomPicker : ContentView
    {
        /// <summary>
        /// The default Body matches the font size the header label is constructed with, so the two
        /// agree even though a default value raises no property change.
        /// </summary>
        public static readonly BindableProperty HeaderSizeProperty = BindableProperty.Create(propertyName: nameof(HeaderSize), returnType: typeof(Enum.FontSize), declaringType: typeof(CustomLabel), defaultValue: Enum.FontSize.Body, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(propertyName: nameof(Command), returnType: typeof(ICommand), declaringType: typeof(CustomPicker), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// The setter is private, so code outside this class can only read the value. Until it is
        /// assigned, the frame keeps the theme border colour set in the constructor.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(propertyName: nameof(BorderColor), returnType: typeof(Color), declaringType: typeof(CustomPicker), defaultValue: new Color(), defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(propertyName: nameof(Text), returnType: typeof(string), declaringType: typeof(CustomPicker), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create(propertyName: nameof(PlaceHolder), returnType: typeof(string), declaringType: typeof(CustomPicker), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty PickerImageSourceProperty = BindableProperty.Create(propertyName: nameof(PickerImageSource), returnType: typeof(ImageSource), declaringType: typeof(CustomPicker), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// The false default matches the image's initial IsVisible, so the picture stays hidden
        /// until this is set to true.
        /// </summary>
        public static readonly BindableProperty PickerImageVisibleProperty = BindableProperty.Create(propertyName: nameof(PickerImageVisible), returnType: typeof(bool), declaringType: typeof(CustomPicker), defaultValue: default, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty RoundImageProperty = BindableProperty.Create(propertyName: nameof(RoundImage), returnType: typeof(bool), declaringType: typeof(CustomPicker), defaultValue: default, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(propertyName: nameof(HeaderText), returnType: typeof(string), declaringType: typeof(CustomEntry), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty HeaderVisibleProperty = BindableProperty.Create(propertyName: nameof(HeaderVisible), returnType: typeof(bool), declaringType: typeof(CustomEntry), defaultValue: false, defaultBindingMode: BindingMode.OneWay);
        

        /// <summary>
        /// Initialised with an empty delegate so the event has a handler list even with no
        /// subscribers.
        /// </summary>
        public event EventHandler OnPickerTapped = delegate { };
       
        /// <summary>
        /// The inner views are built once in the constructor and later changed only from
        /// OnPropertyChanged.
        /// </summary>
        private readonly Label _label;
        private readonly Frame _frame;
        private readonly FFImageLoading.Forms.CachedImage _image;
        private readonly CustomLabel _headerLabel;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string PlaceHolder
        {
            get => (string)GetValue(PlaceHolderProperty);
            set => SetValue(PlaceHolderProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            private set => SetValue(BorderColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public ImageSource PickerImageSource
        {
            get => (ImageSource)GetValue(PickerImageSourceProperty);
            set => SetValue(PickerImageSourceProperty, value);
        }

        public bool PickerImageVisible
        {
            get => (bool)GetValue(PickerImageVisibleProperty);
            set => SetValue(PickerImageVisibleProperty, value);
        }

        public bool RoundImage
        {
            get => (bool)GetValue(RoundImageProperty);
            set => SetValue(RoundImageProperty, value);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public bool HeaderVisible
        {
            get => (bool)GetValue(HeaderVisibleProperty);
            set => SetValue(HeaderVisibleProperty, value);
        }

        public Enum.FontSize HeaderSize
        {
            get => (Enum.FontSize)GetValue(HeaderSizeProperty);
            set => SetValue(HeaderSizeProperty, value);
        }

        public CustomPicker()
        {
            _headerLabel = new CustomLabel
            {
                CustomFontSize = Enum.FontSize.Body,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            // SetAppThemeColor switches the header colour between the light and dark resources
            // whenever the app theme changes. Each resource key must exist, or the indexer lookup
            // throws during construction.
            _headerLabel.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLight"], (Color)Application.Current.Resources["CustomLabelTextDarkAlt1"]);

            // Tail truncation keeps the value on one line and cuts off the end of long text. The
            // 5-unit left margin separates it from the image.
            _label = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "Roboto",
                FontSize = 12,
                Margin = new Thickness(5, 0, 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            _label.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["CustomPickerTextLight"], (Color)Application.Current.Resources["CustomPickerTextDark"]);


            // The chevron comes from an embedded SVG resource path through the helper, and its
            // tint follows the app theme. ProvideValue is called once here to turn the helper into
            // the ImageSource used below.
            Helpers.SvgImageResourceExtension chevron = new Helpers.SvgImageResourceExtension
            {
                Source = "Resources.Images.General.chevron.svg"
            };
            chevron.SetAppThemeColor(Helpers.SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDark"]);

            // Rotated by 90 degrees and kept only as a local, because nothing changes the chevron
            // after construction.
            FFImageLoading.Svg.Forms.SvgCachedImage image = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                Source = (ImageSource)chevron.ProvideValue(),
                Rotation = 90,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = true
            };

            // AspectFill fills the whole 30 by 30 square and crops whatever overflows. The image
            // starts hidden, and only PickerImageVisible can show it.
            _image = new FFImageLoading.Forms.CachedImage
            {
                HeightRequest = 30,
                WidthRequest = 30,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(5, 0, 5, 0)
            };

            // The row is ordered image, text, chevron. The label's FillAndExpand takes the
            // leftover width, which pushes the chevron to the right end, and 10 units of padding
            // sit on each side.
            StackLayout entryLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { _image, _label, image},
                Spacing = 0,
                Padding = new Thickness(10, 0, 10, 0)
            };

            // The background is transparent, so only the themed border outlines the 45-unit-high
            // field.
            _frame = new Frame
            {
                CornerRadius = 5,
                Padding = 0,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = entryLayout,
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                MinimumHeightRequest = 45
            };
            // The frame border follows the app theme until BorderColor is assigned.
            _frame.SetAppThemeColor(Frame.BorderColorProperty, (Color)Application.Current.Resources["EntryBorderLight"], (Color)Application.Current.Resources["EntryBorderDark"]);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

            // The command receives null as both the CanExecute and the Execute parameter, and it
            // runs before the event and the animation.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                if (Command != null && Command.CanExecute(null))
                    Command.Execute(null);

                OnPickerTapped?.Invoke(this, EventArgs.Empty);

                // Task.WhenAll over a single fade simply awaits it. The two 150 ms fades give a
                // dip of about 300 ms in total.
                await Task.WhenAll(_frame.FadeTo(0.5, 150)).ConfigureAwait(false);

                await Task.WhenAll(_frame.FadeTo(1, 150)).ConfigureAwait(false);
            };

            // One recognizer is shared by the view, the label and the frame, so taps on any of
            // them go through the same handler.
            GestureRecognizers.Add(tapGestureRecognizer);
            _label.GestureRecognizers.Add(tapGestureRecognizer);
            _frame.GestureRecognizers.Add(tapGestureRecognizer);

            // The header sits 5 units above the frame. Because it starts hidden, only the frame
            // shows until HeaderVisible is set.
            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { _headerLabel, _frame },
                Spacing = 5
            };

            Content = layout;
        }

        /// <summary>
        /// Dispatches on the changed property name and copies the new value into the matching
        /// child. Setting a property to the value it already holds raises no change, so nothing is
        /// copied in that case.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == BorderColorProperty.PropertyName)
                _frame.BorderColor = BorderColor;
            else if (propertyName == TextProperty.PropertyName)
            {
                // Null or empty Text falls back to PlaceHolder, so Text "" with PlaceHolder
                // "Select" shows "Select", and setting Text to "A" then shows "A". The colour
                // below is assigned directly and replaces the theme colour set in the constructor.
                _label.Text = !string.IsNullOrEmpty(Text) ? Text : PlaceHolder;
                // Colour is chosen from RequestedTheme at the moment Text changes, placeholder
                // colour for empty text; a later theme switch leaves it unchanged until Text
                // changes again.
                if (string.IsNullOrEmpty(Text))
                    _label.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? (Color)Application.Current.Resources["CustomPickerTitleDark"] : (Color)Application.Current.Resources["CustomPickerTitleLight"];
                else
                    _label.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? (Color)Application.Current.Resources["CustomPickerTextDark"] : (Color)Application.Current.Resources["CustomPickerTextLight"];
            }
            else if (propertyName == PlaceHolderProperty.PropertyName)
                _label.Text = !string.IsNullOrEmpty(Text) ? Text : PlaceHolder;
            else if (propertyName == PickerImageSourceProperty.PropertyName)
            {
                // A null source is ignored, so setting PickerImageSource back to null keeps the
                // previous image on screen.
                if (PickerImageSource != null)
                    _image.Source = PickerImageSource;
            }
            else if (propertyName == PickerImageVisibleProperty.PropertyName)
            {
                // Visibility is applied only if a source exists at that moment, and the source
                // branch never touches IsVisible. Therefore PickerImageSource must be set before
                // PickerImageVisible: if the order is reversed, the image stays hidden.
                if (PickerImageSource != null)
                    _image.IsVisible = PickerImageVisible;
            }
            else if (propertyName == RoundImageProperty.PropertyName)
            {
                // The stroke colour comes from the "LineColor" resource and is converted to a hex
                // string, which is the form CircleTransformation takes.
                string strokeColor = ((Color)Application.Current.Resources["LineColor"]).ToHex();
                // The transformation list is replaced as a whole, and the circle uses a border
                // width of 1.
                _image.Transformations = new List<ITransformation> { new CircleTransformation(1, strokeColor) };
            }
            else if (propertyName == HeaderTextProperty.PropertyName)
            {
                // Setting the text does not reveal the header. Visibility is controlled separately
                // by HeaderVisible.
                _headerLabel.Text = HeaderText;
            }
            else if (propertyName == HeaderVisibleProperty.PropertyName)
                _headerLabel.IsVisible = HeaderVisible;
            else if (propertyName == HeaderSizeProperty.PropertyName)
                _headerLabel.CustomFontSize = HeaderSize;
        }
    }
}
