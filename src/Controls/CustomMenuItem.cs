/*
 * Builds a tappable menu row: a 30-unit icon in a narrow left column and a wrapping heading label
 * in the wide right column of a one-row grid. Bindable properties hold the label text and colour,
 * the icon source and rotation, and a command. OnPropertyChanged copies each changed value onto
 * the inner image or label, so the children change only when a property is actually set. A tap
 * runs the command if it can execute, raises the tap event, then plays a brief shrink-and-fade
 * animation and restores the grid.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Svg.Forms;
using iService.Enum;
using Xamarin.Forms;

namespace iService.Controls
{

    public class CustomMenuItem : ContentView
    {

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(propertyName: nameof(Label), returnType: typeof(string), declaringType: typeof(TaskBarItem), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);

        /// <summary>
        /// The default is read from the application's resource dictionary when the static field is
        /// first initialised, so Application.Current and its "Primary" key must exist before this
        /// type is first touched. Because a default value raises no property change, the inner
        /// label keeps its own colour until LabelColor is set explicitly.
        /// </summary>
        public static readonly BindableProperty LabelColorProperty = BindableProperty.Create(propertyName: nameof(LabelColor), returnType: typeof(Color), declaringType: typeof(CustomMenuItem), defaultValue: Application.Current.Resources["Primary"], defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(propertyName: nameof(Source), returnType: typeof(SvgImageSource), declaringType: typeof(TaskBarItem), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(CustomMenuItem), null, BindingMode.OneWay);

        public static readonly BindableProperty ImageRotationProperty = BindableProperty.Create(nameof(ImageRotation), typeof(double), typeof(CustomMenuItem), null, BindingMode.OneWay);

        /// <summary>
        /// Initialised with an empty delegate so the event has a handler list even when nobody
        /// subscribes.
        /// </summary>
        public event EventHandler OnItemTapped = delegate { };
        
        /// <summary>
        /// The icon and label are created once in the constructor and are afterwards changed only
        /// from OnPropertyChanged.
        /// </summary>
        private readonly FFImageLoading.Forms.CachedImage _icon;
        private readonly CustomLabel _label;

        public CustomMenuItem()
        {
            _icon = new FFImageLoading.Forms.CachedImage
            {
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            _label = new CustomLabel {
                CustomFontSize = FontSize.Heading,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
            };

            // Star widths 0.2 and 0.8 split the row one fifth to four fifths, so a 300-unit-wide
            // row gives the icon 60 and the label 240. The single Auto row grows to the taller of
            // the 30-unit icon or the wrapped label.
            Grid grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition{Width = new GridLength(0.2,GridUnitType.Star)},
                    new ColumnDefinition{Width = new GridLength(0.8,GridUnitType.Star)}
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{ Height = GridLength.Auto},
                }
            };

            grid.Children.Add(_icon, 0, 0);
            grid.Children.Add(_label, 1, 0);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

            // The command and the event both fire before the animation starts, so the animation
            // never delays the action.
            tapGestureRecognizer.Tapped += async (s, e) =>
             {
                 // The tap event arguments are passed as the parameter to both CanExecute and
                 // Execute.
                 if (TapCommand != null && TapCommand.CanExecute(e))
                    TapCommand.Execute(e);

                 OnItemTapped?.Invoke(this, EventArgs.Empty);

                 // Scale and fade run together, so each phase takes 100 ms and the whole press
                 // effect about 200 ms.
                 await Task.WhenAll(grid.ScaleTo(0.95, 100), grid.FadeTo(0.5, 100)).ConfigureAwait(false);

                 await Task.WhenAll(grid.ScaleTo(1, 100), grid.FadeTo(1, 100)).ConfigureAwait(false);
             };

            // The same recognizer instance is attached to both the view and its grid, so both
            // share this single handler.
            GestureRecognizers.Add(tapGestureRecognizer);
            grid.GestureRecognizers.Add(tapGestureRecognizer);

            Content = grid;
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public Color LabelColor
        {
            get => (Color)GetValue(LabelColorProperty);
            set => SetValue(LabelColorProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public double ImageRotation
        {
            get => (double)GetValue(ImageRotationProperty);
            set => SetValue(ImageRotationProperty, value);
        }

        /// <summary>
        /// Dispatches on the changed property name and mirrors the new value into the matching
        /// child view. TapCommand has no branch because the tap handler reads it at the moment of
        /// each tap.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                _icon.Source = Source;
            else if (propertyName == LabelProperty.PropertyName)
                _label.Text = Label;
            else if (propertyName == ImageRotationProperty.PropertyName)
                _icon.Rotation = ImageRotation;
            else if (propertyName == LabelColorProperty.PropertyName)
                _label.TextColor = LabelColor;
        }
    }
}
