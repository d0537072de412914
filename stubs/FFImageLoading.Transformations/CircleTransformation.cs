// Stands in for FFImageLoading's CircleTransformation (package Xamarin.FFImageLoading.Transformations):
// cuts a picture to a circle with a border.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Cuts a picture to a circle, drawn with a border of the given width and colour.
    /// </summary>
    public class CircleTransformation : ITransformation
    {
        /// <summary>
        /// A circle without border.
        /// </summary>
        public CircleTransformation()
        {
        }

        /// <summary>
        /// A circle with a border of the given width and colour ("#RRGGBB").
        /// </summary>
        public CircleTransformation(double borderSize, string borderHexColor)
        {
            BorderSize = borderSize;
            BorderHexColor = borderHexColor;
        }

        /// <summary>
        /// Width of the border.
        /// </summary>
        public double BorderSize { get; set; }

        /// <summary>
        /// Colour of the border, "#RRGGBB".
        /// </summary>
        public string BorderHexColor { get; set; }
    }
}
