using System;
using System.Collections.Generic;
using System.Reflection;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Helpers
{
    /// <summary>
    /// Gradient Svg Image Resource Extension class to obtain an svg image from the resource with a gradient pattern
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class GradientSvgImageResourceExtension : IMarkupExtension
    {
        /// <summary>
        /// Source sring value
        /// </summary>
        private string _source;
        
        /// <summary>
        /// Source string property
        /// </summary>
        public string Source
        {
            // Returns the value already prefixed by the setter, so assigning it back would prefix
            // it a second time.
            get => _source;
            // Builds an embedded resource name from the executing assembly's name. For example, in
            // an assembly named iService, "Images.a.svg" becomes "iService.Images.a.svg".
            set => _source = $"{Assembly.GetExecutingAssembly().GetName().Name}.{value}";
        }
        
        /// <summary>
        /// Fill color 1 property
        /// </summary>
        [TypeConverter(typeof(ColorTypeConverter))]
        public Color FillColor1 { get; set;}
        
        /// <summary>
        /// Fill color 2 property
        /// </summary>
        [TypeConverter(typeof(ColorTypeConverter))]
        public Color FillColor2 { get; set;}
        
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

            // Colours are replaced only when both FillColor1 and FillColor2 are set; if either is
            // default, the SVG loads unchanged and the size is ignored. WIDTH and HEIGHT are
            // replaced only when both are non-zero. The keys must match the placeholder text
            // inside the SVG resource. Source and _source hold the same prefixed value.
            return Height != 0 && Width != 0 ? FillColor1.IsDefault || FillColor2.IsDefault ? SvgImageSource.FromResource(_source) : SvgImageSource.FromResource(Source, replaceStringMap: new Dictionary<string, string>
            {
                {"FillColor1", FillColor1.ToHex()},
                {"FillColor2", FillColor2.ToHex()},
                {"WIDTH", Width.ToString()},
                {"HEIGHT", Height.ToString()}
            }) : FillColor1.IsDefault || FillColor2.IsDefault ? SvgImageSource.FromResource(_source) : SvgImageSource.FromResource(Source, replaceStringMap: new Dictionary<string, string>
            {
                {"FillColor1", FillColor1.ToHex()},
                {"FillColor2", FillColor2.ToHex()},
            });
        }
        
        /// <summary>
        /// Build an SvgImageSource object
        /// </summary>
        /// <returns>SvgImageSource object</returns>
        public SvgImageSource ProvideValue()
        {
            // Null when Source was never set.
            if (_source == null)
                return null;

            // Same four cases as the service-provider overload, so both overloads must be changed
            // together.
            return Height != 0 && Width != 0 ? FillColor1.IsDefault || FillColor2.IsDefault ? SvgImageSource.FromResource(_source) : SvgImageSource.FromResource(_source, replaceStringMap: new Dictionary<string, string>
            {
                {"FillColor1", FillColor1.ToHex()},
                {"FillColor2", FillColor2.ToHex()},
                {"WIDTH", Width.ToString()},
                {"HEIGHT", Height.ToString()}
            }) : FillColor1.IsDefault || FillColor2.IsDefault ? SvgImageSource.FromResource(_source) : SvgImageSource.FromResource(_source, replaceStringMap: new Dictionary<string, string>
            {
                {"FillColor1", FillColor1.ToHex()},
                {"FillColor2", FillColor2.ToHex()},
            });
        }
    }
}
