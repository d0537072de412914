/*
 * Builds a bordered text entry with an optional header label and a password-visibility icon,
 * driven by bindable properties. OnPropertyChanged sends each property change to the inner Entry,
 * Frame or label, and on a Text change checks the text as an email address or phone number and
 * recolors the border. Typing enters through the Entry's TextChanged into OnTextChangedEvent,
 * which raises OnContentViewTextChangedEvent, writes the text back to Text and, for phone numbers,
 * inserts the literal characters of Mask. SetPositions rebuilds the map that this formatting reads
 * whenever Mask changes.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using System.Net.Mail;
using iService.Helpers;
using System.Threading.Tasks;
using iService.Enum;
using System.Runtime.CompilerServices;

namespace iService.Controls
{
    /// <summary>
    /// My Entry
    /// </summary>
    public class CustomEntry : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(propertyName: "HeaderText", returnType: typeof(string), declaringType: typeof(CustomEntry), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(propertyName: "BorderColor", returnType: typeof(Color), declaringType: typeof(CustomEntry), defaultValue: Color.LightGray, defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// Set only by the checks in OnPropertyChanged when Text changes and Type is Email or
        /// PhoneNumber; the setters are private, and TwoWay binding lets a bound view model read
        /// the result.
        /// </summary>
        public static readonly BindableProperty IsValidEmailProperty = BindableProperty.Create(propertyName: "IsValidEmail", returnType: typeof(bool), declaringType: typeof(CustomEntry), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty IsValidPhoneNumberProperty = BindableProperty.Create(propertyName: "IsValidPhoneNumber", returnType: typeof(bool), declaringType: typeof(CustomEntry), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(propertyName: "IsReadOnly", returnType: typeof(bool), declaringType: typeof(CustomEntry), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty HeaderVisibleProperty = BindableProperty.Create(propertyName: "HeaderVisible", returnType: typeof(bool), declaringType: typeof(CustomEntry), defaultValue: false, defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// Each uppercase X marks a typed position and every other character is a literal, e.g.
        /// "(XX) XXXX" gives literals at indexes 0, 3 and 4; the mask only shapes the text when
        /// Type is PhoneNumber.
        /// </summary>
        public static readonly BindableProperty MaskProperty = BindableProperty.Create(propertyName: "Mask", returnType: typeof(string), declaringType: typeof(CustomEntry), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create(propertyName: "PlaceHolder", returnType: typeof(string), declaringType: typeof(CustomButton), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(propertyName: "Text", returnType: typeof(string), declaringType: typeof(CustomEntry), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(propertyName: "Type", returnType: typeof(EntryType), declaringType: typeof(CustomEntry), defaultValue: EntryType.Default, defaultBindingMode: BindingMode.TwoWay);

        private readonly Entry _entry;
        private readonly Frame _frame;
        private readonly SvgCachedImage _password;
        private readonly CustomLabel _headerLabel;

        /// <summary>
        /// Maps a text index to the literal that Mask demands there; null while Mask is null or
        /// empty, which turns phone formatting off.
        /// </summary>
        private IDictionary<int, char> _positions;

        public event EventHandler<TextChangedEventArgs> OnContentViewTextChangedEvent;

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);

            private set => SetValue(BorderColorProperty, value);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);

            set => SetValue(HeaderTextProperty, value);
        }

        public bool IsValidEmail
        {
            get => (bool)GetValue(IsValidEmailProperty);

            private set => SetValue(IsValidEmailProperty, value);
        }

        public bool HeaderVisible
        {
            get => (bool)GetValue(HeaderVisibleProperty);

            set => SetValue(HeaderVisibleProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);

            set => SetValue(IsReadOnlyProperty, value);
        }

        public bool IsValidPhoneNumber
        {
            get => (bool)GetValue(IsValidPhoneNumberProperty);

            private set => SetValue(IsValidPhoneNumberProperty, value);
        }

        public string Mask
        {
            get => (string)GetValue(MaskProperty);

            set => SetValue(MaskProperty, value);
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

        public EntryType Type
        {
            get => (EntryType)GetValue(TypeProperty);

            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// Nests the views as a vertical stack of the header label over a 45-high frame, whose
        /// horizontal stack holds the entry and, at its end, the password icon.
        /// </summary>
        public CustomEntry()
        {
            _headerLabel = new CustomLabel
            {
                CustomFontSize = FontSize.Body,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };

            // Every resource key read in this constructor must exist in
            // Application.Current.Resources as a Color before a CustomEntry is built, or the
            // lookup or the cast throws.
            _headerLabel.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLight"], (Color)Application.Current.Resources["CustomLabelTextDarkAlt1"]);

            _entry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "Roboto",
                FontSize = 12
            };

            _entry.SetAppThemeColor(Entry.TextColorProperty, (Color)Application.Current.Resources["EntryTextLight"], (Color)Application.Current.Resources["EntryTextDark"]);
            _entry.SetAppThemeColor(Entry.PlaceholderColorProperty, (Color)Application.Current.Resources["EntryPlaceHolderLight"], (Color)Application.Current.Resources["EntryPlaceHolderDark"]);

            _password = new SvgCachedImage
            {
                Source = new SvgImageResourceExtension
                {
                    Source = "Resources.Images.General.password_visibility.svg",
                    ImageColor = (Color)Application.Current.Resources["ElementImage"]
                }.ProvideValue() as ImageSource,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };

            var stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { _entry, _password },
                Padding = new Thickness(10, 0, 10, 0)
            };

            _frame = new Frame
            {
                Padding = 0,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = stackLayout,
                CornerRadius = 5,
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                MinimumHeightRequest = 45
            };

            _frame.SetAppThemeColor(Frame.BorderColorProperty, (Color)Application.Current.Resources["EntryBorderLight"], (Color)Application.Current.Resources["EntryBorderDark"]);

            // Hooked here so that typing updates Text and raises OnContentViewTextChangedEvent
            // from the start, with or without a Mask.
            _entry.TextChanged += OnTextChangedEvent;

            var tap = new TapGestureRecognizer();
            // A tap on the view or on its frame moves focus into the entry.
            tap.Tapped += (s, e) => _entry.Focus();

            var tapPassword = new TapGestureRecognizer();
            // Both recognizers sit on the view itself, so with Type Password a tap there both
            // focuses the entry and shows or hides the text; for every other type this handler
            // does nothing.
            tapPassword.Tapped += async (s, e) =>
            {
                if (Type != EntryType.Password)
                    return;
                Device.BeginInvokeOnMainThread(() =>
                {
                    _entry.IsPassword = !_entry.IsPassword;

                    _password.Source = new SvgImageResourceExtension
                    {
                        Source = !_entry.IsPassword
                            ? "Resources.Images.General.password_visibility_off.svg"
                            : "Resources.Images.General.password_visibility.svg",
                        ImageColor = (Color)Application.Current.Resources["ElementImage"]
                    }.ProvideValue() as ImageSource;
                });
                // ConfigureAwait(false) lets the rest run off the main thread, which is why the
                // view changes below go through BeginInvokeOnMainThread. Each tap starts its own
                // wait, and whichever wait ends while the text is shown hides it again.
                await Task.Delay(5000).ConfigureAwait(false);
                if (_entry.IsPassword)
                    return;
                Device.BeginInvokeOnMainThread(() =>
                {
                    _password.Source = new SvgImageResourceExtension
                    {
                        Source = "Resources.Images.General.password_visibility.svg",
                        ImageColor = (Color)Application.Current.Resources["ElementImage"]
                    }.ProvideValue() as ImageSource;
                    _entry.IsPassword = true;
                });
            };

            GestureRecognizers.Add(tap);
            _frame.GestureRecognizers.Add(tap);

            // Focus turns the border to the Primary color; losing focus restores the border color
            // of the theme the app has chosen.
            _entry.Focused += (sender, args) => BorderColor = (Color)Application.Current.Resources["Primary"];
            // UserAppTheme is the theme set by the app, so with it left Unspecified the light
            // border is chosen even on a dark device.
            _entry.Unfocused += (sender, args) => BorderColor = Application.Current.UserAppTheme == OSAppTheme.Dark ? (Color)Application.Current.Resources["EntryBorderDark"] : (Color)Application.Current.Resources["EntryBorderLight"];
            _password.GestureRecognizers.Add(tapPassword);
            GestureRecognizers.Add(tapPassword);

            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                Children = { _headerLabel, _frame }
            };

            Content = stack;
        }

        /// <summary>
        /// Each branch handles one property by name and returns; Type values other than Password
        /// and PhoneNumber fall through the later checks without effect.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == TextProperty.PropertyName)
            {
                // When the change came from typing, the entry already holds this text, so setting
                // it again raises no second TextChanged.
                _entry.Text = Text;

                if (Type == EntryType.Email)
                {
                    try
                    {
                        if (new MailAddress(_entry.Text ?? "").Address == (_entry.Text ?? ""))
                        {
                            // A valid email returns the border to the theme color, not to Primary
                            // as a valid phone number does.
                            BorderColor = Application.Current.UserAppTheme == OSAppTheme.Dark ? (Color)Application.Current.Resources["EntryBorderDark"] : (Color)Application.Current.Resources["EntryBorderLight"];
                            IsValidEmail = true;
                            return;
                        }
                        BorderColor = Color.Red;
                        IsValidEmail = false;
                    }
                    catch
                    {
                        BorderColor = Color.Red;
                        IsValidEmail = false;
                    }
                }
                else if (Type == EntryType.PhoneNumber)
                {
                    try
                    {
                        // Valid from 8 to 20 characters, mask literals included: with Mask "(XX)
                        // XXXX" the full text "(12) 3456" has 9 and passes. A null Text throws
                        // here, and the catch marks it invalid.
                        if (Text.Length >= 8 && Text.Length <= 20)
                        {
                            BorderColor = (Color)Application.Current.Resources["Primary"];
                            IsValidPhoneNumber = true;
                            return;
                        }
                        BorderColor = Color.Red;
                        IsValidPhoneNumber = false;
                    }
                    catch
                    {
                        BorderColor = Color.Red;
                        IsValidPhoneNumber = false;
                    }
                }

                return;
            }
            if (propertyName == PlaceHolderProperty.PropertyName)
            {
                _entry.Placeholder = PlaceHolder;
                return;
            }
            if (propertyName == TypeProperty.PropertyName)
            {
                if (Type == EntryType.Password)
                {
                    _password.IsVisible = true;
                    _entry.IsPassword = true;
                    return;
                }
                if (Type == EntryType.PhoneNumber)
                {
                    _entry.Keyboard = Keyboard.Telephone;
                    return;
                }
            }

            if (propertyName == BorderColorProperty.PropertyName)
            {
                _frame.BorderColor = BorderColor;
                return;
            }
            if (propertyName == MaskProperty.PropertyName)
            {
                // Text already in the entry is not reformatted here; the new map applies from the
                // next change of the text.
                SetPositions();

                _entry.TextChanged -= OnTextChangedEvent;

                // The handler is attached again whatever the Mask, so typing keeps updating Text
                // and raising OnContentViewTextChangedEvent.
                _entry.TextChanged += OnTextChangedEvent;
                return;
            }
            if (propertyName == IsReadOnlyProperty.PropertyName)
            {
                _entry.IsReadOnly = IsReadOnly;
                return;
            }
            if (propertyName == HeaderTextProperty.PropertyName)
            {
                _headerLabel.Text = HeaderText;
                return;
            }
            if (propertyName == HeaderVisibleProperty.PropertyName)
            {
                _headerLabel.IsVisible = HeaderVisible;
            }
        }

        /// <summary>
        /// With Mask "(XX) XXXX", whose map is {0:'(', 3:')', 4:' '}: typing "1" into an empty
        /// entry gives "1"; index 0 is within the text and holds '1', not '(', so '(' is inserted
        /// to give "(1"; index 3 lies past the end and is skipped.
        /// </summary>
        private void OnTextChangedEvent(object sender, TextChangedEventArgs args)
        {
            // Raised with the raw text first; when a literal is then inserted, the write to
            // entry.Text below raises a second round with the formatted text.
            OnContentViewTextChangedEvent?.Invoke(this, new TextChangedEventArgs(args.OldTextValue, args.NewTextValue));

            Text = args.NewTextValue;

            if (Type != EntryType.PhoneNumber)
            {
                return;
            }

            var entry = sender as Entry;
            var value = entry?.Text;

            if (string.IsNullOrWhiteSpace(value) || _positions == null)
            {
                return;
            }

            // Text longer than the mask loses its last character, e.g. a tenth character with the
            // nine-character mask above; the write re-enters this handler with the shortened text.
            if (value.Length > Mask.Length)
            {
                entry.Text = value.Remove(value.Length - 1);
                return;
            }

            foreach (var position in _positions)
            {
                if (value.Length < position.Key + 1)
                    continue;
                var c = position.Value.ToString();
                // Inserts rather than replaces, and later indexes see the lengthened text, so
                // "(123" becomes "(12)3" at index 3 and then "(12) 3" at index 4.
                if (value.Substring(position.Key, 1) != c)
                {
                    value = value.Insert(position.Key, c);
                }
            }

            // Writes back only on a change; the write raises TextChanged again, and that second
            // pass finds every literal in place and stops.
            if (entry.Text != value)
            {
                entry.Text = value;
            }
        }

        /// <summary>
        /// Every character other than an uppercase X is a literal, lowercase x included: "XX-XX"
        /// gives {2:'-'}. A mask with no literals gives an empty map, which inserts nothing but
        /// still caps the text at the mask's length.
        /// </summary>
        private void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var dictionary = new Dictionary<int, char>();
            for (var index = 0; index < Mask.Length; index++)
            {
                if (Mask[index] != 'X')
                {
                    dictionary.Add(index, Mask[index]);
                }
            }

            _positions = dictionary;
        }
    }
}
