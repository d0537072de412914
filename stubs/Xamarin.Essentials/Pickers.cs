// Stands in for the phone (Xamarin.Essentials): the camera and the file picker hand back files placed in the device folder.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The camera: a capture returns the newest file in &lt;device&gt;/Camera.
    /// </summary>
    public static class MediaPicker
    {
        /// <summary>
        /// The device has a camera.
        /// </summary>
        public static bool IsCaptureSupported => true;

        /// <summary>
        /// The photo taken, or null when none was (the Camera folder is empty).
        /// </summary>
        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult(Pick("MediaPicker", "Camera"));

        internal static FileResult Pick(string launcher, string folder, string[] extensions = null)
        {
            var path = DeviceFolder.NewestFile(folder, extensions);
            DeviceFolder.Launch(launcher, ("file", path));
            return path == null ? null : new FileResult(path);
        }
    }

    /// <summary>
    /// The file picker: a pick returns the newest file in &lt;device&gt;/Files that the options allow.
    /// </summary>
    public static class FilePicker
    {
        /// <summary>
        /// The file picked, or null when none was (no such file in the Files folder).
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult(MediaPicker.Pick("FilePicker", "Files", options?.Extensions));
    }

    /// <summary>
    /// Which files the picker offers.
    /// </summary>
    public class PickOptions
    {
        /// <summary>
        /// Pictures only.
        /// </summary>
        public static PickOptions Images { get; } = new PickOptions { Extensions = new[] { ".png", ".jpg", ".jpeg", ".gif", ".bmp" } };

        internal string[] Extensions { get; private set; }
    }
}
