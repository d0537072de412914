// Stands in for FFImageLoading's TaskParameterPlatformExtensions (package Xamarin.FFImageLoading):
// runs a picture load and hands back the picture as JPEG, decoding, reducing and encoding with
// SkiaSharp.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading
{
    /// <summary>
    /// Runs picture loads.
    /// </summary>
    public static class TaskParameterPlatformExtensions
    {
        /// <summary>
        /// Decodes the picture, reduces it as asked and encodes it as JPEG of the given quality.
        /// </summary>
        public static async Task<Stream> AsJPGStreamAsync(this TaskParameter parameters, int quality)
        {
            using (var input = await parameters.Stream(CancellationToken.None).ConfigureAwait(false))
            using (var bitmap = SKBitmap.Decode(input))
            {
                var scale = Math.Min(Scale(parameters.DownSampleWidth, bitmap.Width), Scale(parameters.DownSampleHeight, bitmap.Height));
                var size = new SKImageInfo(Math.Max(1, (int)Math.Round(bitmap.Width * scale)), Math.Max(1, (int)Math.Round(bitmap.Height * scale)));
                using (var reduced = scale < 1 ? bitmap.Resize(size, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear)) : null)
                using (var image = SKImage.FromBitmap(reduced ?? bitmap))
                using (var jpeg = image.Encode(SKEncodedImageFormat.Jpeg, quality))
                {
                    return new MemoryStream(jpeg.ToArray());
                }
            }
        }

        /// <summary>
        /// The factor that brings one side within its limit; 1 when there is no limit or it already fits.
        /// </summary>
        private static double Scale(int limit, int side)
        {
            return limit > 0 && side > limit ? (double)limit / side : 1;
        }
    }
}
