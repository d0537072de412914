/*
 * Renders a card-like frame with a square image in a fixed 70-unit left column and a heading-size
 * status label filling the rest. Image and Status are bindable, and OnPropertyChanged pushes their
 * values into the CachedImage and label built in the constructor. A tap runs TappedCommand if it
 * allows execution, raises OnCustomerTapped, and then animates the frame down and back.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using iService.Enum;
using Xamarin.Forms;

namespace iService.Controls
{
    public class StatusSelector : ContentView
    {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(
        propertyName: "Image",
        returnType: typeof(ImageSource),
        declaringType: typeof(PersonSelector),
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty StatusProperty = BindableProperty.Create(
        propertyName: "Status",
        returnType: typeof(string),
        declaringType: typeof(PersonSelector),
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(
            propertyName: "TappedCommand",
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(PersonSelector),
            defaultBindingMode: BindingMode.OneWay);

        private readonly CachedImage _image;
        private readonly CustomLabel _status;

        public StatusSelector()
        {
            // AspectFill covers the whole 50 by 50 box and crops whatever does not fit.
            _image = new CachedImage
            {
                HeightRequest = 50,
                WidthRequest = 50,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            _status = new CustomLabel
            {
                CustomFontSize = FontSize.Heading,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)Application.Current.Resources["Primary"],
                VerticalTextAlignment = TextAlignment.Center
            };

            // The grid has one row of automatic height. Column 0 is fixed at 70, which leaves 20
            // units of slack around the 50-wide image. Column 1 takes all remaining width through
            // its star size.
            var grid = new Grid
            {
                RowDefinitions =
                {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions =
                {
                new ColumnDefinition { Width = 70 },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Children.Add takes the view, then the column, then the row. The image goes in column
            // 0 and the status in column 1, both in row 0.
            grid.Children.Add(_image, 0, 0);
            grid.Children.Add(_status, 1, 0);

            var frame = new EmbossedFrame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 10,
                CornerRadius = 5,
                Content = grid
            };

            var tapGesture = new TapGestureRecognizer();
            // The command and the event run before the animation, so listeners are told without
            // waiting for the 300 ms effect.
            tapGesture.Tapped += async (s, e) =>
            {
                if (TappedCommand != null && TappedCommand.CanExecute(null))
                {
                    TappedCommand.Execute(null);
                }

                OnCustomerTapped?.Invoke(this, EventArgs.Empty);

                // Scales to 95% and half opacity over 150 ms. The following line restores both
                // over another 150 ms.
                await Task.WhenAll(frame.ScaleTo(0.95, 150), frame.FadeTo(0.5, 150)).ConfigureAwait(false);
                await Task.WhenAll(frame.ScaleTo(1, 150), frame.FadeTo(1, 150)).ConfigureAwait(false);
            };
            GestureRecognizers.Add(tapGesture);
            frame.GestureRecognizers.Add(tapGesture);

            Content = frame;
        }

        /// <summary>
        /// The empty default delegate keeps the event non-null when there are no subscribers.
        /// </summary>
        public event EventHandler OnCustomerTapped = delegate { };

        public System.Windows.Input.ICommand TappedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public string Status
        {
            get => (string)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        /// <summary>
        /// Forwards only Image and Status changes to the children. Other property names go only to
        /// the base.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == ImageProperty.PropertyName)
            {
                _image.Source = Image;
            }
            else if (propertyName == StatusProperty.PropertyName)
            {
                _status.Text = Status;
            }
        }
    }
}
