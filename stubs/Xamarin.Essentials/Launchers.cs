// Stands in for the phone (Xamarin.Essentials): the launchers of a phone without a screen record what they
// were asked, one line each in <device>/launches.txt.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The maps app.
    /// </summary>
    public static class Map
    {
        /// <summary>
        /// Opens the map at a position.
        /// </summary>
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            DeviceFolder.Launch("Map", ("lat", location.Latitude), ("lon", location.Longitude), ("name", options.Name), ("mode", options.NavigationMode));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the map at an address.
        /// </summary>
        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            DeviceFolder.Launch("Map", ("thoroughfare", placemark.Thoroughfare), ("subThoroughfare", placemark.SubThoroughfare),
                ("locality", placemark.Locality), ("subAdminArea", placemark.SubAdminArea), ("country", placemark.CountryName),
                ("name", options.Name), ("mode", options.NavigationMode));
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// How the map opens.
    /// </summary>
    public class MapLaunchOptions
    {
        /// <summary>
        /// The label of the place.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The route to plan to the place.
        /// </summary>
        public NavigationMode NavigationMode { get; set; }
    }

    /// <summary>
    /// The kind of route.
    /// </summary>
    public enum NavigationMode
    {
        None,
        Driving
    }

    /// <summary>
    /// An address.
    /// </summary>
    public class Placemark
    {
        /// <summary>Country.</summary>
        public string CountryName { get; set; }

        /// <summary>City.</summary>
        public string Locality { get; set; }

        /// <summary>Province or state.</summary>
        public string SubAdminArea { get; set; }

        /// <summary>Street.</summary>
        public string Thoroughfare { get; set; }

        /// <summary>Second address line.</summary>
        public string SubThoroughfare { get; set; }
    }

    /// <summary>
    /// The phone app.
    /// </summary>
    public static class PhoneDialer
    {
        /// <summary>
        /// Opens the dialer with the number.
        /// </summary>
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            DeviceFolder.Launch("PhoneDialer", ("number", number));
        }
    }

    /// <summary>
    /// The mail app.
    /// </summary>
    public static class Email
    {
        /// <summary>
        /// Opens a new mail with the message filled in.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            DeviceFolder.Launch("Email", ("to", string.Join(",", message.To)), ("subject", message.Subject), ("body", message.Body));
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A mail to compose.
    /// </summary>
    public class EmailMessage
    {
        /// <summary>Subject line.</summary>
        public string Subject { get; set; }

        /// <summary>Text of the mail.</summary>
        public string Body { get; set; }

        /// <summary>Addressees.</summary>
        public List<string> To { get; set; } = new List<string>();
    }

    /// <summary>
    /// Hands files to the app that shows them.
    /// </summary>
    public static class Launcher
    {
        /// <summary>
        /// Opens the file in its viewer.
        /// </summary>
        public static Task OpenAsync(OpenFileRequest request)
        {
            DeviceFolder.Launch("Launcher", ("file", request.File.FullPath));
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A file to open.
    /// </summary>
    public class OpenFileRequest
    {
        /// <summary>The file.</summary>
        public ReadOnlyFile File { get; set; }
    }
}
