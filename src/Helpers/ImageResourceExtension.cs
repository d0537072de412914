using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Helpers
{
    /// <summary>
    /// Image Resource Extension class to obtain an image from the resource
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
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
            // Returns the already-prefixed name, so reassigning it would prefix it twice.
            get => _source;
            // Prefixes the executing assembly's name so that the value names an embedded resource.
            set => _source = $"{Assembly.GetExecutingAssembly().GetName().Name}.{value}";
        }

        /// <summary>
        /// Build an ImageSource object from a IServiceProvider object, not used 
        /// </summary>
        /// <param name="serviceProvider">IServiceProvider object</param>
        /// <returns>Build an ImageSource object</returns>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Null when Source was never set.
            return _source == null ? null : ImageSource.FromResource(_source);
        }
        
        /// <summary>
        /// Build an ImageResource object
        /// </summary>
        /// <returns>ImageResource object</returns>
        public ImageSource ProvideValue()
        {
            // Same result as the service-provider overload.
            return _source == null ? null : ImageSource.FromResource(_source);
        }
    }
}
