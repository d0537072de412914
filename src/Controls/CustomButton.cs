/*
 * Defines a Button subclass with a fixed app-wide look and an optional ButtonType that switches it
 * to a filled style. The constructor applies size, font, border and light/dark colors from
 * application resources. OnPropertyChanged watches ButtonType, so that Dark or Orange overwrite
 * the background, text color, border and padding.
 */
using iService.Enum;
using Xamarin.Forms;

namespace iService.Controls
{
    public class CustomButton : Button
    {
        public static readonly BindableProperty ButtonTypeProperty = BindableProperty.Create(
            nameof(ButtonType),
            typeof(ButtonType),
            typeof(CustomButton),
            null,
            BindingMode.OneWay);

        public ButtonType ButtonType
        {
            get => (ButtonType)base.GetValue(ButtonTypeProperty);
            set => base.SetValue(ButtonTypeProperty, value);
        }

        /// <summary>
        /// Reads its colors from Application.Current.Resources, so the application and each listed
        /// key must exist before any CustomButton is created. The background and text colors follow
        /// the system light or dark theme.
        /// </summary>
        public CustomButton()
        {
            this.CornerRadius = 3;
            this.BorderColor = (Color)Application.Current.Resources["LineColor"];
            this.BorderWidth = 1;
            this.FontFamily = "Roboto";
            this.FontSize = 16;
            this.Padding = new Thickness(10, 0);
            this.HeightRequest = 45;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.TextTransform = TextTransform.Uppercase;
            this.MinimumHeightRequest = 45;
            this.SetAppThemeColor(Button.BackgroundColorProperty,
                light: (Color)Application.Current.Resources["ElementBackgroundLight"],
                dark: (Color)Application.Current.Resources["ElementBackgroundDark"]);
            this.SetAppThemeColor(Button.TextColorProperty,
                light: (Color)Application.Current.Resources["CustomButtonTextLight"],
                dark: (Color)Application.Current.Resources["CustomButtonTextDark"]);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only ButtonType changes are handled here. The base call runs first, so every other
            // property notification still reaches Button unchanged.
            if (propertyName == ButtonTypeProperty.PropertyName)
            {
                switch (this.ButtonType)
                {
                    // Dark fills with the Primary resource and Orange with Highlighted. Both
                    // remove the border and reset padding to 10 horizontally, and any other value
                    // leaves the constructor's styling in place.
                    case Enum.ButtonType.Dark:
                        this.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                        this.TextColor = (Color)Application.Current.Resources["ElementBackground"];
                        this.BorderWidth = 0;
                        this.Padding = new Thickness(10, 0);
                        break;
                    case Enum.ButtonType.Orange:
                        this.BackgroundColor = (Color)Application.Current.Resources["Highlighted"];
                        this.TextColor = (Color)Application.Current.Resources["ElementBackground"];
                        this.BorderWidth = 0;
                        this.Padding = new Thickness(10, 0);
                        break;
                }
            }
        }
    }
}
