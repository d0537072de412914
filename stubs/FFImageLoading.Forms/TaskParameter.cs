// Stands in for FFImageLoading's TaskParameter (package Xamarin.FFImageLoading): one picture load
// and its options.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FFImageLoading.Work
{
    /// <summary>
    /// One picture load: where the picture comes from and the size it is reduced to.
    /// </summary>
    public class TaskParameter
    {
        internal TaskParameter(Func<CancellationToken, Task<Stream>> stream)
        {
            Stream = stream;
        }

        internal Func<CancellationToken, Task<Stream>> Stream { get; }

        internal int DownSampleWidth { get; private set; }

        internal int DownSampleHeight { get; private set; }

        /// <summary>
        /// Reduces the picture, keeping its proportions, to fit in the given size; 0 leaves that
        /// side free.
        /// </summary>
        public TaskParameter DownSample(int width, int height)
        {
            DownSampleWidth = width;
            DownSampleHeight = height;
            return this;
        }
    }
}
