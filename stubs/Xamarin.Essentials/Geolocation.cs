// Stands in for the phone (Xamarin.Essentials): the location is read from <device>/location.txt.
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The device's position: "lat,lon" from location.txt, else a fixed place (Utrecht).
    /// </summary>
    public static class Geolocation
    {
        /// <summary>
        /// The device's last known position.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Read());

        /// <summary>
        /// The device's current position.
        /// </summary>
        public static Task<Location> GetLocationAsync() => Task.FromResult(Read());

        private static Location Read()
        {
            var path = DeviceFolder.PathOf("location.txt");
            if (!File.Exists(path))
                return new Location(52.0907, 5.1214);
            var parts = File.ReadAllText(path).Split(',');
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// A position on earth.
    /// </summary>
    public class Location
    {
        /// <summary>
        /// An empty position (0, 0).
        /// </summary>
        public Location()
        {
        }

        /// <summary>
        /// A position from its coordinates in degrees.
        /// </summary>
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Latitude in degrees.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Longitude in degrees.
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Altitude in metres, null when unknown.
        /// </summary>
        public double? Altitude { get; set; }

        /// <summary>
        /// Accuracy in metres, null when unknown.
        /// </summary>
        public double? Accuracy { get; set; }

        /// <summary>
        /// When the position was taken.
        /// </summary>
        public System.DateTimeOffset Timestamp { get; set; } = System.DateTimeOffset.UtcNow;
    }
}
