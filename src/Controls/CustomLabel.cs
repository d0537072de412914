/*
 * Extends the Xamarin.Forms Label with two bindable presets, a size and a weight, which
 * OnPropertyChanged turns into concrete FontSize and FontFamily values whenever either one
 * changes. The constructor sets the starting family and a text colour that follows the light or
 * dark app theme. Because the conversion happens only on change, a FontSize or FontFamily set
 * directly afterwards stays until the matching preset changes again.
 */
using iService.Enum;
using System;
using Xamarin.Forms;

namespace iService.Controls
{
    /// <summary>
    /// My Label
    /// </summary>
    public class CustomLabel : Label
    {
        public static readonly BindableProperty CustomFontSizeProperty = BindableProperty.Create(propertyName: "CustomFontSize", returnType: typeof(FontSize), declaringType: typeof(CustomLabel), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty CustomFontAttributesProperty = BindableProperty.Create(propertyName: "CustomFontAttributes", returnType: typeof(iService.Enum.FontAttributes), declaringType: typeof(CustomLabel), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public FontSize CustomFontSize
        {
            get => (FontSize)GetValue(CustomFontSizeProperty);

            set => SetValue(CustomFontSizeProperty, value);
        }

        public iService.Enum.FontAttributes CustomFontAttributes
        {
            get => (iService.Enum.FontAttributes)GetValue(CustomFontAttributesProperty);

            set => SetValue(CustomFontAttributesProperty, value);
        }

        public CustomLabel()
        {
            // This family is the base that CustomFontAttributes replaces for bold, italic or
            // black.
            FontFamily = "Roboto";

            // Both colour keys are read from Application.Current.Resources during construction, so
            // they must already exist in the application resources when any label is created.
            this.SetAppThemeColor(TextColorProperty, (Color)Application.Current.Resources["CustomLabelTextLight"], (Color)Application.Current.Resources["CustomLabelTextDark"]);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // The base call runs first, so Label's own change handling still happens for every
            // property, including the two presets.
            base.OnPropertyChanged(propertyName);

            // Each preset maps to a fixed size: XXLarge 36, XLarge 24, Large 20, Heading 16, Body
            // 12, Small 10. Any other value leaves FontSize unchanged.
            if (propertyName == CustomFontSizeProperty.PropertyName)
            {
                // For example, binding CustomFontSize to Heading raises a change for
                // "CustomFontSize", reaches the Heading branch, sets FontSize to 16 and returns
                // before the weight check.
                if (CustomFontSize == iService.Enum.FontSize.XXLarge)
                {
                    FontSize = 36;
                    return;
                }
                if (CustomFontSize == iService.Enum.FontSize.XLarge)
                {
                    FontSize = 24;
                    return;
                }
                if (CustomFontSize == iService.Enum.FontSize.Large)
                {
                    FontSize = 20;
                    return;
                }
                if (CustomFontSize == iService.Enum.FontSize.Heading)
                {
                    FontSize = 16;
                    return;
                }
                if (CustomFontSize == iService.Enum.FontSize.Body)
                {
                    FontSize = 12;
                    return;
                }
                if (CustomFontSize == iService.Enum.FontSize.Small)
                {
                    // Small is the last preset, so it falls through to the shared return below
                    // instead of returning on its own.
                    FontSize = 10;
                }

                return;
            }

            // The weight is chosen by swapping the font family, not through Label.FontAttributes.
            // Any other value keeps the current family, which starts as "Roboto".
            if (propertyName == CustomFontAttributesProperty.PropertyName)
            {
                // FontFamily holds a single name, so only one weight family applies at a time and
                // bold and italic cannot combine through this property.
                if (CustomFontAttributes == iService.Enum.FontAttributes.Bold)
                {
                    FontFamily = "Robotobold";
                    return;
                }
                if (CustomFontAttributes == iService.Enum.FontAttributes.Italic)
                {
                    FontFamily = "Robotoitalic";
                    return;
                }
                if (CustomFontAttributes == iService.Enum.FontAttributes.Black)
                {
                    FontFamily = "Robotoblack";
                }
            }
        }
    }
}
