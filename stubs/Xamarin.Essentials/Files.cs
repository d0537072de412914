// Stands in for the phone (Xamarin.Essentials): files handed between the app and the device.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A file on the device.
    /// </summary>
    public class FileBase
    {
        /// <summary>
        /// The file at a full path.
        /// </summary>
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        internal string FullPath { get; }

        /// <summary>
        /// The file's name without its folder.
        /// </summary>
        public string FileName => Path.GetFileName(FullPath);

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    /// <summary>
    /// A file a picker handed back.
    /// </summary>
    public class FileResult : FileBase
    {
        /// <summary>
        /// The picked file at a full path.
        /// </summary>
        public FileResult(string fullPath)
            : base(fullPath)
        {
        }
    }

    /// <summary>
    /// A file the app hands to another app to show.
    /// </summary>
    public class ReadOnlyFile : FileBase
    {
        /// <summary>
        /// The file at a full path.
        /// </summary>
        public ReadOnlyFile(string fullPath)
            : base(fullPath)
        {
        }
    }
}
