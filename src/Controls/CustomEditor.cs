/*
 * Builds a labeled multi-line text box: a header row with a title and a tappable icon, above a
 * framed Editor. OnPropertyChanged pushes the view's bindable properties into the inner controls.
 * The editor's TextChanged event flows back out through OnContentViewTextChangedEvent and the Text
 * property. Tapping the header row runs HtmlCommand, raises OnHtmlButtonTapped and plays a short
 * pulse on the icon, which stays hidden until ShowHtml is true.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Svg.Forms;
using iService.Helpers;
using Xamarin.Forms;

namespace iService.Controls
{
    public class CustomEditor : ContentView
    {
        /// <summary>
        /// The inner controls are kept in fields so that OnPropertyChanged can forward values to
        /// them after construction.
        /// </summary>
        private readonly Editor _editor;
        private readonly CustomLabel _headerLabel;
        private readonly SvgCachedImage _htmlImage;
        private readonly Frame _frame;

        /// <summary>
        /// Creates every inner control and wires its events once. Each color comes from
        /// Application.Current.Resources, so those keys must exist when the view is created.
        /// </summary>
        public CustomEditor()
        {
            _headerLabel = new CustomLabel
            {
                CustomFontSize = Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            _headerLabel.SetAppThemeColor(Label.TextColorProperty, light: (Color)Application.Current.Resources["CustomLabelTextLight"],
                dark: (Color) Application.Current.Resources["CustomLabelTextDarkAlt1"]);

            // The icon is loaded from an embedded SVG resource and tinted per theme through
            // ImageColorProperty. The markup extension's ProvideValue then turns it into the
            // ImageSource.
            SvgImageResourceExtension svgImageResourceExtension = new SvgImageResourceExtension
            {
                Source = "Resources.Images.General.webview.svg"
            };
            svgImageResourceExtension.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, light: (Color)Application.Current.Resources["ImageColorLight"],
                dark: (Color)Application.Current.Resources["ImageColorDark"]);

            _htmlImage = new SvgCachedImage
            {
                Source = svgImageResourceExtension.ProvideValue() as ImageSource,
                HeightRequest = 30,
                WidthRequest = 30,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };

            StackLayout headerStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    _headerLabel,
                    _htmlImage
                }
            };

            // The recognizer is attached to the whole header row rather than the icon alone.
            // Tapping the title therefore triggers it too, even while the icon is hidden.
            TapGestureRecognizer htmlTapGestureRecognizer = new TapGestureRecognizer();
            htmlTapGestureRecognizer.Tapped += async (s, e) =>
            {
                // The command runs only when it is set and CanExecute returns true for the current
                // parameter. The event below is raised in either case.
                if (this.HtmlCommand != null && this.HtmlCommand.CanExecute(this.HtmlCommandParameter))
                {
                    this.HtmlCommand.Execute(this.HtmlCommandParameter);
                }

                this.OnHtmlButtonTapped?.Invoke(this, EventArgs.Empty);

                // Pulse: scale up to 1.2 and fade to half opacity together over 100 ms, then
                // return to scale 1 and full opacity over another 100 ms, about 200 ms in all.
                await Task.WhenAll(
                        _htmlImage.ScaleTo(1.2, 100),
                        _htmlImage.FadeTo(0.5, 100))
                    .ConfigureAwait(false);
                await Task.WhenAll(
                        _htmlImage.ScaleTo(1, 100),
                        _htmlImage.FadeTo(1, 100))
                    .ConfigureAwait(false);
            };
            headerStackLayout.GestureRecognizers.Add(htmlTapGestureRecognizer);

            // The margin of -4 on each side lets the editor extend into the frame's padding. The
            // visible gap becomes 11 horizontally and 6 vertically instead of 15 and 10.
            _editor = new Editor
            {
                FontSize = 12,
                FontFamily = "Roboto",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(-4),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            _editor.SetAppThemeColor(Editor.TextColorProperty, light: (Color) Application.Current.Resources["EditorTextLight"],
               dark: (Color) Application.Current.Resources["EditorTextDark"]);
            _editor.SetAppThemeColor(Editor.PlaceholderColorProperty, light: (Color) Application.Current.Resources["EditorPlaceHolderLight"],
                dark: (Color) Application.Current.Resources["EditorPlaceHolderDark"]);
            // Routes every change of the editor's text to OnTextChangedEvent, which keeps Text in
            // step with what the user types.
            _editor.TextChanged += this.OnTextChangedEvent;


            // The BorderColor given here is replaced by the theme-dependent border color set just
            // below.
            _frame = new Frame
            {
                CornerRadius = 5,
                Padding = new Thickness(15, 10, 15, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = _editor,
                BorderColor = (Color) Application.Current.Resources["CustomFrameBorderColorDark"],
                HasShadow = false
            };
            _frame.SetAppThemeColor(Frame.BackgroundColorProperty,
                light: (Color)Application.Current.Resources["ScreenBackgroundLight"],
                dark: (Color)Application.Current.Resources["ScreenBackgroundDark"]);
            _frame.SetAppThemeColor(Frame.BorderColorProperty, light: (Color)Application.Current.Resources["EditorBorderLight"],
                dark: (Color)Application.Current.Resources["EditorBorderDark"]);

            StackLayout stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    headerStackLayout,
                    _frame
                },
                Spacing = 10
            };

            this.Content = stackLayout;
        }

        /// <summary>
        /// Raised with the old and new text after each change in the inner editor, before Text is
        /// updated.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> OnContentViewTextChangedEvent;

        /// <summary>
        /// HeaderText, MaxLength, ShowHtml, Text and IsReadOnly default to two-way binding, so
        /// changes made on the view can flow back to a bound source. HtmlCommand, its parameter,
        /// PlaceHolder and BorderColor are one-way.
        /// </summary>
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(
            nameof(HeaderText),
            typeof(string),
            typeof(CustomEntry),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty HtmlCommandProperty = BindableProperty.Create(
            nameof(HtmlCommand),
            typeof(ICommand),
            typeof(CustomEditor),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty HtmlCommandParameterProperty = BindableProperty.Create(
            nameof(HtmlCommandParameter),
            typeof(object),
            typeof(CustomEditor),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(
            nameof(MaxLength),
            typeof(int),
            typeof(CustomEntry),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty ShowHtmlProperty = BindableProperty.Create(
            nameof(ShowHtml),
            typeof(bool),
            typeof(CustomEntry),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(CustomEntry),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create(
            nameof(PlaceHolder),
            typeof(string),
            typeof(CustomButton),
            null,
            BindingMode.OneWay);

        /// <summary>
        /// Defaults to LightGray, and its CLR setter is private. When the value changes,
        /// OnPropertyChanged copies it onto the frame border, replacing the theme-based border
        /// color.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            nameof(BorderColor),
            typeof(Color),
            typeof(CustomEntry),
            Color.LightGray,
            BindingMode.OneWay);

        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(
            nameof(IsReadOnly),
            typeof(bool),
            typeof(CustomEntry),
            null,
            BindingMode.TwoWay);

        public string HeaderText
        {
            get => base.GetValue(HeaderTextProperty) as string;
            set => base.SetValue(HeaderTextProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)base.GetValue(IsReadOnlyProperty);
            set => base.SetValue(IsReadOnlyProperty, value);
        }

        public ICommand HtmlCommand
        {
            get => (ICommand)base.GetValue(HtmlCommandProperty);
            set => base.SetValue(HtmlCommandProperty, value);
        }

        public object HtmlCommandParameter
        {
            get => base.GetValue(HtmlCommandParameterProperty);
            set => base.SetValue(HtmlCommandParameterProperty, value);
        }

        public int MaxLength
        {
            get => (int)base.GetValue(MaxLengthProperty);
            set => base.SetValue(MaxLengthProperty, value);
        }

        public bool ShowHtml
        {
            get => (bool)base.GetValue(ShowHtmlProperty);
            set => base.SetValue(ShowHtmlProperty, value);
        }

        public string Text
        {
            get => base.GetValue(TextProperty) as string;
            set => base.SetValue(TextProperty, value);
        }

        public string PlaceHolder
        {
            get => base.GetValue(PlaceHolderProperty) as string;
            set => base.SetValue(PlaceHolderProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)base.GetValue(BorderColorProperty);
            private set => base.SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// Each branch copies one bindable property into the matching inner control, so setting the
        /// view's property in code or through a binding updates what is shown. Property names not
        /// listed here are only passed to the base class.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == HeaderTextProperty.PropertyName)
            {
                _headerLabel.Text = this.HeaderText;
            }
            else if (propertyName == TextProperty.PropertyName)
            {
                // This also runs when OnTextChangedEvent sets Text. The editor then receives the
                // value it already holds, so no further TextChanged follows and the round trip
                // ends.
                _editor.Text = this.Text;
            }
            else if (propertyName == MaxLengthProperty.PropertyName)
            {
                _editor.MaxLength = this.MaxLength;
            }
            else if (propertyName == ShowHtmlProperty.PropertyName)
            {
                _htmlImage.IsVisible = this.ShowHtml;
            }
            else if (propertyName == BorderColorProperty.PropertyName)
            {
                _frame.BorderColor = this.BorderColor;
            }
            else if (propertyName == PlaceHolderProperty.PropertyName)
            {
                _editor.Placeholder = this.PlaceHolder;
            }
            else if (propertyName == IsReadOnlyProperty.PropertyName)
            {
                _editor.IsReadOnly = this.IsReadOnly;
            }
        }

        /// <summary>
        /// Starts with an empty handler attached, so invoking it does not depend on subscribers.
        /// </summary>
        public event EventHandler OnHtmlButtonTapped = delegate { };

        /// <summary>
        /// Re-raises the change with this view as sender and a new args object. It then stores the
        /// new text in Text, which two-way bindings pass back to the source.
        /// </summary>
        private void OnTextChangedEvent(object sender, TextChangedEventArgs args)
        {
            this.OnContentViewTextChangedEvent?.Invoke(this, new TextChangedEventArgs(args.OldTextValue, args.NewTextValue));
            this.Text = args.NewTextValue;
        }
    }
}
