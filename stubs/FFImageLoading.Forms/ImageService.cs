// Stands in for FFImageLoading's ImageService (package Xamarin.FFImageLoading): starts the loading
// of a picture.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Work;

namespace FFImageLoading
{
    /// <summary>
    /// Starts picture loads.
    /// </summary>
    public class ImageService
    {
        /// <summary>
        /// The app's image service.
        /// </summary>
        public static ImageService Instance { get; } = new ImageService();

        /// <summary>
        /// Starts a load of the picture that the given function opens.
        /// </summary>
        public TaskParameter LoadStream(Func<CancellationToken, Task<Stream>> stream)
        {
            return new TaskParameter(stream);
        }
    }
}
