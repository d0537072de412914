using System;
using System.Collections.Generic;
using System.Reflection;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Helpers
{
    /// <summary>
    /// Svg Image Resource Extension class to obtain an svg image from the resource
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class SvgImageResourceExtension : ImageSource, IMarkupExtension
    {
        /// <summary>
        /// Image color bindable property
        /// </summary>
        public static readonly BindableProperty ImageColorProperty = BindableProperty.Create(nameof(ImageColor),
            typeof(Color), typeof(SvgImageResourceExtension), default(Color), BindingMode.OneWay);

        /// <summary>
        /// Source sring value
        /// </summary>
        private string _source;

        /// <summary>
        /// Source string property
        /// </summary>
        public string Source
        {
            // Returns the already-prefixed name, so reassigning it would prefix it twice.
            get => _source;
            // Prefixes the executing assembly's name so that the value names an embedded resource.
            set => _source = $"{Assembly.GetExecutingAssembly().GetName().Name}.{value}";
        }

        /// <summary>
        /// Image color property
        /// </summary>
        [TypeConverter(typeof(ColorTypeConverter))]
        public Color ImageColor
        {
            // Backed by a bindable property, so unlike Width and Height this value can be set
            // through a binding.
            get => (Color) GetValue(ImageColorProperty);
            set => SetValue(ImageColorProperty, value);
        }

        /// <summary>
        /// Height property
        /// </summary>
        public int Height { get; set; }
        
        /// <summary>
        /// Width property
        /// </summary>
        public int Width { get; set; }
        
        /// <summary>
        /// Build an ImageSource object from a IServiceProvider object, not used 
        /// </summary>
        /// <param name="serviceProvider">IServiceProvider object</param>
        /// <returns>Build an ImageSource object</returns>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Null when Source was never set.
            if (_source == null)
                return null;

            // FILLCOLOR is replaced only when ImageColor is set; otherwise the SVG loads unchanged
            // and the size is ignored. WIDTH and HEIGHT are replaced only when both are non-zero.
            // The keys must match the placeholder text in the SVG resource.
            return Height != 0 && Width != 0 ? ImageColor.IsDefault ? SvgImageSource.FromResource(_source) : SvgImageSource.FromResource(Source, replaceStringMap: new Dictionary<string, string>
            {
                {"FILLCOLOR", ImageColor.ToHex()},
                {"WIDTH", Width.ToString()},
                {"HEIGHT", Height.ToString()}
            }) : ImageColor.IsDefault ? SvgImageSource.FromResource(_source) : SvgImageSource.FromResource(Source, replaceStringMap: new Dictionary<string, string>
            {
                {"FILLCOLOR", ImageColor.ToHex()}
            });
        }
        
        /// <summary>
        /// Build an SvgImageSource object
        /// </summary>
        /// <returns>SvgImageSource object</returns>
        public new SvgImageSource ProvideValue()
        {
            // Null when Source was never set.
            if (_source == null)
                return null;

            // Same cases as the service-provider overload, so both must be kept in step.
            return Height != 0 && Width != 0 ? ImageColor.IsDefault ? SvgImageSource.FromResource(_source) : SvgImageSource.FromResource(_source, replaceStringMap: new Dictionary<string, string>
            {
                {"FILLCOLOR", ImageColor.ToHex()},
                {"WIDTH", Width.ToString()},
                {"HEIGHT", Height.ToString()}
            }) : ImageColor.IsDefault ? SvgImageSource.FromResource(_source) : SvgImageSource.FromResource(_source, replaceStringMap: new Dictionary<string, string>
            {
                {"FILLCOLOR", ImageColor.ToHex()}
            });
        }
    }
}
