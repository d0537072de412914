// Stands in for FFImageLoading's SvgCachedImage (package Xamarin.FFImageLoading.Svg.Forms): the
// image view the app shows its SVG pictures in.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    /// <summary>
    /// An image view for SVG pictures.
    /// </summary>
    public class SvgCachedImage : CachedImage
    {
    }
}
