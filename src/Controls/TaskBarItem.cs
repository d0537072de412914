/*
 * Draws a compact 100 by 70 task bar button: a 25 by 25 cached image stacked over a body-size
 * label that wraps. Label, Source and ImageRotation are bindable. OnPropertyChanged copies each
 * change into the image or the label built in the constructor, and ImageRotation becomes the
 * image's Rotation. A tap executes TapCommand if CanExecute allows it, raises OnItemTapped, and
 * then plays a quick shrink-and-fade that it afterwards reverses.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using iService.Enum;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace iService.Controls
{
    public class TaskBarItem : ContentView
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(propertyName: "Label",
                                                                                         returnType: typeof(string),
                                                                                         declaringType: typeof(TaskBarItem),
                                                                                         defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(propertyName: "Source",
                                                                                          returnType: typeof(ImageSource),
                                                                                          declaringType: typeof(TaskBarItem),
                                                                                          defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(propertyName: "TapCommand",
                                                                                              returnType: typeof(System.Windows.Input.ICommand),
                                                                                              declaringType: typeof(TaskBarItem),
                                                                                              defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// This double property is created without a default value, so it starts at 0 and the icon
        /// is unrotated until it is set.
        /// </summary>
        public static readonly BindableProperty ImageRotationProperty = BindableProperty.Create(propertyName: "ImageRotation",
                                                                                              returnType: typeof(double),
                                                                                              declaringType: typeof(TaskBarItem),
                                                                                              defaultBindingMode: BindingMode.OneWay);


        private readonly CachedImage _icon;
        private readonly Label _label;

        public TaskBarItem()
        {
            _icon = new CachedImage
            {
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // WordWrap lets a long label break onto more lines instead of running past the
            // 100-wide container.
            _label = new CustomLabel
            {
                CustomFontSize = FontSize.Body,
                TextColor = (Color)Application.Current.Resources["ScreenBackground"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap
            };

            // Zero spacing keeps the label directly under the icon. Centering places the pair in
            // the middle of the outer 100 by 70 stack.
            var mainStack = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { _icon, _label }
            };

            var tapGesture = new TapGestureRecognizer();
            // The command and the event fire first, so callers are not held up by the animation.
            // The animation takes 200 ms in total, as two 100 ms phases.
            tapGesture.Tapped += async (s, e) =>
            {
                if (TapCommand != null && TapCommand.CanExecute(null))
                {
                    TapCommand.Execute(null);
                }

                OnItemTapped?.Invoke(this, EventArgs.Empty);


                // Scales to 95% and half opacity in 100 ms, which is shorter than the 150 ms
                // phases of the other tappable controls. The next line restores both.
                await Task.WhenAll(mainStack.ScaleTo(0.95, 100), mainStack.FadeTo(0.5, 100)).ConfigureAwait(false);
                await Task.WhenAll(mainStack.ScaleTo(1, 100), mainStack.FadeTo(1, 100)).ConfigureAwait(false);
            };

            GestureRecognizers.Add(tapGesture);
            mainStack.GestureRecognizers.Add(tapGesture);

            // The outer stack requests 100 wide by 70 high, so every item asks for the same room
            // however long its label is.
            var content = new StackLayout
            {
                HeightRequest = 70,
                WidthRequest = 100,
                Children = { mainStack }
            };

            Content = content;
        }

        /// <summary>
        /// The empty default delegate means the event is never null before anyone subscribes.
        /// </summary>
        public event EventHandler OnItemTapped = delegate { };

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public System.Windows.Input.ICommand TapCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public double ImageRotation
        {
            get => (double)GetValue(ImageRotationProperty);
            set => SetValue(ImageRotationProperty, value);
        }

        /// <summary>
        /// Dispatches by property name: Source goes to the image, Label to the label text and
        /// ImageRotation to the image's Rotation. Any other name reaches only the base.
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
            else if (propertyName == ImageRotationProperty.PropertyName)
            {
                // Any exception is written to the console and then rethrown, so the caller still
                // receives it.
                try
                {
                    _icon.Rotation = ImageRotation;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }
        }
    }
}
