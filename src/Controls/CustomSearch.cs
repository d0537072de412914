/*
 * Builds a search box from an Entry and a search icon inside a bordered Frame, with colors taken
 * from application resources for light and dark themes. Bindable properties are copied onto the
 * inner controls by OnPropertyChanged, while typing flows the other way: the entry's TextChanged
 * re-raises OnContentViewTextChangedEvent and writes Text, which binds two-way by default. Tapping
 * the icon runs SearchCommand, raises SearchButtonTapped and plays a short press animation, and
 * tapping the frame focuses the entry. Focus changes swap BorderColor, which is then pushed onto
 * the frame.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using iService.Helpers;
using Xamarin.Forms;

namespace iService.Controls
{
    public class CustomSearch : ContentView
    {
        /// <summary>
        /// The editable field; its Placeholder and Text are set from the bindable properties in
        /// OnPropertyChanged.
        /// </summary>
        private readonly Entry _entry;
        /// <summary>
        /// Outer bordered container whose border follows the BorderColor property once focus has
        /// changed.
        /// </summary>
        private readonly Frame _frame;

        public event EventHandler<TextChangedEventArgs> OnContentViewTextChangedEvent;

        public System.Windows.Input.ICommand SearchCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

        /// <summary>
        /// Settable only inside the class; the focus handlers set it and OnPropertyChanged copies
        /// it onto the frame.
        /// </summary>
        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            private set => SetValue(BorderColorProperty, value);
        }

        public string PlaceHolder
        {
            get => (string)GetValue(PlaceHolderProperty);
            set => SetValue(PlaceHolderProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public event EventHandler SearchButtonTapped = (e, p) => { };

        public CustomSearch()
        {
            _entry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "Roboto",
                FontSize = 12
            };

            // Each resource lookup uses the dictionary indexer, so a key missing from
            // Application.Current.Resources throws while the control is being constructed.
            _entry.SetAppThemeColor(Entry.TextColorProperty,(Color) Application.Current.Resources["EntryTextLight"],
                (Color) Application.Current.Resources["EntryTextDark"]);

            _entry.SetAppThemeColor(Entry.PlaceholderColorProperty,(Color) Application.Current.Resources["EntryPlaceHolderLight"],
                (Color) Application.Current.Resources["EntryPlaceHolderDark"]);

            // The markup extension is used in code only to produce a theme-tinted ImageSource for
            // the icon through ProvideValue.
            var x = new SvgImageResourceExtension
            {
                Source = "Resources.Images.General.search.svg"
            };

            x.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty,(Color) Application.Current.Resources["ImageColorLight"],
                (Color) Application.Current.Resources["ImageColorDark"]);
            

            var search = new SvgCachedImage
            {
                Source = (ImageSource)x.ProvideValue(),
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Rotation = -15
            };

          

            var stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { _entry, search },
                Padding = new Thickness(10, 0, 10, 0)
            };

            _frame = new Frame
            {
                CornerRadius = 5,
                Padding = 0,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = stackLayout,
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                MinimumHeightRequest=45
            };

            // The theme border color applies until the first focus change, when the focus handlers
            // overwrite the frame's border color.
            _frame.SetAppThemeColor(Frame.BorderColorProperty,
                (Color) Application.Current.Resources["EntryBorderLight"],
                (Color) Application.Current.Resources["EntryBorderDark"]);

            // Subscribed once here, so each keystroke both notifies listeners and updates Text.
            _entry.TextChanged += OnTextChangedEvent;

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += async (_, __) =>
            {
                if (SearchCommand != null && SearchCommand.CanExecute(null))
                {
                    SearchCommand.Execute(null);
                }

                SearchButtonTapped?.Invoke(this, EventArgs.Empty);

                // The icon shrinks to 95% and fades to half opacity together over 100 ms, then
                // both return to 1 over another 100 ms, giving a pulse of about 200 ms that starts
                // only after the command and event have run.
                await Task.WhenAll(
                    search.ScaleTo(0.95, 100),
                    search.FadeTo(0.5, 100)
                ).ConfigureAwait(false);

                await Task.WhenAll(
                    search.ScaleTo(1, 100),
                    search.FadeTo(1, 100)
                ).ConfigureAwait(false);
            };

            GestureRecognizers.Add(tapGesture);
            search.GestureRecognizers.Add(tapGesture);

            // Tapping the frame moves focus into the entry, so the whole box acts as the input
            // target.
            var tapSearch = new TapGestureRecognizer();
            tapSearch.Tapped += (s, e) => { _entry.Focus(); };
            GestureRecognizers.Add(tapSearch);
            _frame.GestureRecognizers.Add(tapSearch);

            // Focus and unfocus go through BorderColor so that OnPropertyChanged updates the
            // frame.
            _entry.Focused += (sender, args) => { BorderColor = (Color)Application.Current.Resources["Primary"]; };

            _entry.Unfocused += (sender, args) => { BorderColor = (Color)Application.Current.Resources["ElementBorder"]; };

            Content = _frame;
        }

        private void OnTextChangedEvent(object sender, TextChangedEventArgs args)
        {
            // A new args object carries the same old and new text, with this view as the sender.
            OnContentViewTextChangedEvent?.Invoke(this, new TextChangedEventArgs(args.OldTextValue, args.NewTextValue));
            // Writing Text triggers OnPropertyChanged, which assigns the same string back to the
            // entry; because the value is unchanged, no further TextChanged follows, so the round
            // trip ends here.
            Text = args.NewTextValue;
        }

        public static readonly BindableProperty SearchCommandProperty =
            BindableProperty.Create(nameof(SearchCommand), typeof(System.Windows.Input.ICommand),
                typeof(ProfileImage));

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomButton));

        public static readonly BindableProperty PlaceHolderProperty =
            BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(CustomButton));

        /// <summary>
        /// TwoWay by default, so text typed in the entry reaches a bound property without an
        /// explicit mode.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomEntry),
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Runs for every property change on this view, including inherited ones; only the three
        /// matched names are forwarded. SearchCommand needs no forwarding because the tap handler
        /// reads it at tap time.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == PlaceHolderProperty.PropertyName)
                _entry.Placeholder = PlaceHolder;

            if (propertyName == BorderColorProperty.PropertyName)
                _frame.BorderColor = BorderColor;

            if (propertyName == TextProperty.PropertyName)
                _entry.Text = Text;
        }
    }
}
