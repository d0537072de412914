using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace iService.Helpers
{
    /// <summary>
    /// Class to display a stream image
    /// </summary>
    public class ImageStream
    {
        /// <summary>
        /// FileResult property
        /// </summary>
        public FileResult FileResult { get; set; }
       
        /// <summary>
        /// Stream
        /// </summary>
        /// <param name="arg">CancelationToken</param>
        /// <returns>Stream</returns>
        public async Task<Stream> Stream(CancellationToken arg)
        {
            // Null when no file has been picked.
            if (FileResult == null)
                return null;
            
            // Each call opens a new read stream, and disposing it is left to the caller.
            return await FileResult.OpenReadAsync();
        }
    }
}
