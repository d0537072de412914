// Stands in for FFImageLoading's CachedImage (package Xamarin.FFImageLoading.Forms): an image view
// with the loading options the app sets.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// An image view that also carries the transformations and loading options of its picture.
    /// </summary>
    public class CachedImage : Image
    {
        /// <summary>
        /// Transformations applied to the picture, in order.
        /// </summary>
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();

        /// <summary>
        /// Whether the picture is decoded at the size of the view.
        /// </summary>
        public bool DownsampleToViewSize { get; set; }

        /// <summary>
        /// Whether the picture may be decoded with fewer bits per pixel.
        /// </summary>
        public bool? BitmapOptimizations { get; set; }
    }
}
