/*
 * Shows a person card: a title above a framed grid holding a round avatar, a full name and an
 * email, plus a VIP caption and value when the person is a customer. Bindable properties carry the
 * data, and OnPropertyChanged copies each changed value into the child view that shows it. The
 * child views are created once in the constructor, but the grid, frame and stack around them are
 * built only when IsCustomer changes. Until IsCustomer is set to a value other than its null
 * default, Content stays empty and nothing is shown. A tap on the card runs CustomerTappedCommand,
 * raises OnCustomerTapped and plays a short press animation on the frame.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace iService.Controls
{
    /// <summary>
    /// Colours come from Application.Current.Resources in the constructor and on every rebuild. The
    /// keys LineColor, CustomLabelTextLight, CustomLabelTextDarkAlt1, Body, ScreenBackgroundLight
    /// and ScreenBackgroundDark must therefore exist before the control is created, because the
    /// ResourceDictionary indexer throws on a missing key.
    /// </summary>
    public class PersonSelector : ContentView
    {
        /// <summary>
        /// Every property defaults to null. OnPropertyChanged fires only on a real change, so a
        /// property left at null never touches its child view. FullName and VIP default to OneWay
        /// binding and the rest to TwoWay.
        /// </summary>
        public static readonly BindableProperty AvatarProperty = BindableProperty.Create(propertyName: "Avatar", returnType: typeof(ImageSource), declaringType: typeof(PersonSelector), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty FullNameProperty = BindableProperty.Create(propertyName: "FullName", returnType: typeof(string), declaringType: typeof(PersonSelector), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(propertyName: "Title", returnType: typeof(string), declaringType: typeof(PersonSelector), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty EmailProperty = BindableProperty.Create(propertyName: "Email", returnType: typeof(string), declaringType: typeof(PersonSelector), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty VIPProperty = BindableProperty.Create(propertyName: "VIP", returnType: typeof(string), declaringType: typeof(PersonSelector), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty StatusProperty = BindableProperty.Create(propertyName: "Status", returnType: typeof(string), declaringType: typeof(PersonSelector), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty IsCustomerProperty = BindableProperty.Create(propertyName: "IsCustomer", returnType: typeof(string), declaringType: typeof(PersonSelector), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// Runs on every tap of the card, with a null parameter.
        /// </summary>
        public static readonly BindableProperty CustomerTappedCommandProperty = BindableProperty.Create(propertyName: "CustomerTappedCommand", returnType: typeof(System.Windows.Input.ICommand), declaringType: typeof(PersonSelector), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The avatar, name, email and title views live as long as the control and are moved into
        /// each new grid or stack. _vip, _tap, _mainGrid and _frame are replaced on every
        /// IsCustomer change.
        /// </summary>
        private readonly CachedImage _avatar;
        private readonly CustomLabel _fullName;
        private readonly CustomLabel _email;
        private CustomLabel _vip;
        private TapGestureRecognizer _tap;
        private Grid _mainGrid;
        private Frame _frame;
        private readonly CustomLabel _title;

        /// <summary>
        /// Starts with an empty delegate, so the event can be raised when nothing has subscribed.
        /// </summary>
        public event EventHandler OnCustomerTapped = delegate { };

        public PersonSelector()
        {
            // The heading-sized title sits above the frame in the stack that is built later.
            _title = new CustomLabel()
            {
                CustomFontSize = Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Picks the title colour by the current light or dark app theme.
            _title.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLight"], (Color)Application.Current.Resources["CustomLabelTextDarkAlt1"]);

            // CircleTransformation takes its border colour as a hex string, so the LineColor
            // resource is converted here for the avatar's 1-unit border.
            var s = ((Color)Application.Current.Resources["LineColor"]).ToHex();

            // The 50x50 avatar is filled with AspectFill and then cropped to a circle.
            _avatar = new CachedImage()
            {
                HeightRequest = 50,
                WidthRequest = 50,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Transformations = new List<ITransformation>
                {
                     new FFImageLoading.Transformations.CircleTransformation(borderSize: 1, borderHexColor: s)
                }
            };

            // The email label is placed on row 1 under the name.
            _email = new CustomLabel()
            {
                CustomFontSize = Enum.FontSize.Body,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            _fullName = new CustomLabel()
            {
                CustomFontSize = Enum.FontSize.Heading,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }

        public ICommand CustomerTappedCommand
        {
            get => (ICommand)GetValue(CustomerTappedCommandProperty);
            set => SetValue(CustomerTappedCommandProperty, value);
        }

        public ImageSource Avatar { get => (ImageSource)GetValue(AvatarProperty); set => SetValue(AvatarProperty, value); }

        public string FullName { get => (string)GetValue(FullNameProperty); set => SetValue(FullNameProperty, value); }

        public string Email { get => (string)GetValue(EmailProperty); set => SetValue(EmailProperty, value); }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        public string VIP { get => (string)GetValue(VIPProperty); set => SetValue(VIPProperty, value); }

        public string Status { get => (string)GetValue(StatusProperty); set => SetValue(StatusProperty, value); }

        public string IsCustomer { get => (string)GetValue(IsCustomerProperty); set => SetValue(IsCustomerProperty, value); }

        /// <summary>
        /// Each branch pushes one property's new value into its child view. Any other property
        /// name, including names raised by base classes, has no effect beyond the base call.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == AvatarProperty.PropertyName)
            {
                _avatar.Source = Avatar;
            }
            else if (propertyName == FullNameProperty.PropertyName)
            {
                _fullName.Text = FullName;
            }
            else if (propertyName == EmailProperty.PropertyName)
            {
                _email.Text = Email;
            }
            else if (propertyName == StatusProperty.PropertyName)
            {

            }
            else if (propertyName == TitleProperty.PropertyName)
            {
                _title.Text = Title;
            }
            else if (propertyName == VIPProperty.PropertyName)
            {
                // _vip exists only after IsCustomer was set to "true", so a VIP value arriving
                // earlier is applied when the label is created.
                if (_vip != null) _vip.Text = VIP;
            }
            else if (propertyName == IsCustomerProperty.PropertyName)
            {
                // Each change of IsCustomer rebuilds the grid, frame and stack and replaces the
                // tap recognizer on this view. The same avatar, name and email views are moved
                // into the new grid.
                _mainGrid = new Grid()
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Auto)
                        },
                        new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Auto)
                        }
                    },
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition
                        {
                            // 70 converts to an absolute GridLength: a fixed column wide enough
                            // for the 50-unit avatar, with the star column taking the rest.
                            Width =  70
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        }
                    },
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // Grid.Children.Add takes (view, column, row): the avatar goes to column 0, the
                // name to column 1 row 0, and the email to column 1 row 1. The avatar then spans
                // both rows.
                _mainGrid.Children.Add(_avatar, 0, 0);
                _mainGrid.Children.Add(_fullName, 1, 0);
                _mainGrid.Children.Add(_email, 1, 1);

                Grid.SetRowSpan(_avatar, 2);

                // Only a case-insensitive "true" counts as a customer. A null IsCustomer counts
                // as not a customer.
                if (IsCustomer?.ToLower() == "true")
                {
                    // For a customer, two fixed 30-unit columns are added. Column 2 holds a fixed
                    // "VIP" caption and column 3 holds the _vip label with the current VIP value,
                    // both on row 0.
                    _vip = new CustomLabel()
                    {
                        Text = VIP,
                        CustomFontSize = Enum.FontSize.Body,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };

                    ((ColumnDefinitionCollection)_mainGrid.ColumnDefinitions).Add(new ColumnDefinition { Width = 30 });
                    ((ColumnDefinitionCollection)_mainGrid.ColumnDefinitions).Add(new ColumnDefinition { Width = 30 });

                    _mainGrid.Children.Add(new CustomLabel()
                    {
                        TextColor = (Color)Application.Current.Resources["Body"],
                        CustomFontSize = Enum.FontSize.Body,
                        Text = "VIP",
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    }, 2, 0);
                    _mainGrid.Children.Add(_vip, 3, 0);

                    // Email is alone on row 1, so it spans columns 1 to 3 and can use the width
                    // taken by the VIP columns in row 0.
                    Grid.SetColumnSpan(_email, 3);
                }

                // The frame wraps the grid, and its background follows the light or dark theme.
                _frame = new EmbossedFrame
                {
                    Padding = 10,
                    CornerRadius = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = _mainGrid
                };

                _frame.SetAppThemeColor(BackgroundColorProperty, (Color)Application.Current.Resources["ScreenBackgroundLight"], (Color)Application.Current.Resources["ScreenBackgroundDark"]);

                // The title is placed above the frame, 10 units apart.
                var stackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { _title, _frame },
                    Spacing = 10
                };

                // A new recognizer is made for each rebuild, and its handler animates the frame
                // built in this same pass.
                var tap = new TapGestureRecognizer();

                tap.Tapped += async (s, e) =>
                {
                    // The command runs only when CanExecute(null) allows it, while the event is
                    // raised either way. Both happen before the animation starts.
                    if (CustomerTappedCommand != null && CustomerTappedCommand.CanExecute(null))
                    {
                        CustomerTappedCommand.Execute(null);
                    }

                    OnCustomerTapped?.Invoke(this, EventArgs.Empty);

                    // Press feedback: the frame shrinks to 95% and fades to half opacity over 150
                    // ms. It then returns to full size and opacity over another 150 ms, about 300
                    // ms in all.
                    await Task.WhenAll(
                            _frame.ScaleTo(0.95, 150),
                            _frame.FadeTo(0.5, 150)).ConfigureAwait(false);

                    await Task.WhenAll(
                            _frame.ScaleTo(1, 150),
                            _frame.FadeTo(1, 150)).ConfigureAwait(false);
                };

                // Removing the previous recognizer keeps this view at one tap handler however many
                // rebuilds happen. On the first build _tap is still null. The old frame is dropped
                // with its recognizer.
                GestureRecognizers.Remove(_tap);
                _tap = tap;
                GestureRecognizers.Add(tap);
                _frame.GestureRecognizers.Add(tap);

                // This is the only place Content is set, so the card appears only after an
                // IsCustomer change.
                Content = stackLayout;
            }
        }
    }
}
