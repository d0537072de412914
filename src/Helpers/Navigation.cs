/*
 * Opens the device map app with driving directions, either to stored latitude and longitude
 * strings or to a Placemark address. StartNavigation is the entry point and requires location
 * permission to be granted already. When usable coordinates exist it asks the user whether to use
 * them. Otherwise, or on a NO answer, it falls back to the private AddressNavigation. Map launch
 * failures are shown through Display.DisplayMessage and are not rethrown.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iService.Helpers
{
    public class Navigation
    {
        /// <summary>
        /// The coordinates are kept as strings and are parsed only when navigation starts.
        /// </summary>
        private readonly string _longitude;
        private readonly string _latitude;
        private readonly Placemark _placeMark;

        public Navigation(string longitude,
                        string latitude, Placemark placeMark = null)
        {
            _longitude = longitude;
            _latitude = latitude;
            _placeMark = placeMark;
        }

        public async Task StartNavigation()
        {
            // This only checks the status and never prompts, so without an earlier grant the
            // method returns silently.
            var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();

            if (status != PermissionStatus.Granted)
            {
                return;
            }

            // The string "0" counts as missing, but "0.0" does not.
            if (!string.IsNullOrEmpty(_longitude) && _longitude != "0" &&
                  !string.IsNullOrEmpty(_latitude) && _latitude != "0")
            {
                if (await Application.Current.MainPage.DisplayAlert("Navigate to Coordinates", "Do you want to navigate to the stored GPS coordinates?", "YES", "NO"))
                {
                    try
                    {
                        // Parsing uses the invariant culture, so a dot is read as the decimal
                        // separator whatever the device locale. A string that cannot be parsed
                        // lands in the general catch below.
                        var location = new Location(Convert.ToDouble(_latitude, CultureInfo.InvariantCulture), Convert.ToDouble(_longitude, CultureInfo.InvariantCulture));
                        var options = new MapLaunchOptions
                        {
                            NavigationMode = NavigationMode.Driving,
                            Name = _placeMark?.Thoroughfare
                        };
                        await Map.OpenAsync(location, options);
                    }
                    catch (FeatureNotSupportedException)
                    {
                        Display.DisplayMessage("Attention!", "GPS Navigation not supported on this device.", "OK");
                    }
                    catch (Exception ex)
                    {
                        Display.DisplayMessage("Attention!", $"Navigation not support\nError:\n{ex.Message} ", "OK");
                    }
                }
                else
                {
                    await AddressNavigation(_placeMark);
                }
            }
            else
            {
                await AddressNavigation(_placeMark);
            }
        }

        /// <summary>
        /// The map name comes from the _placeMark field rather than from the parameter;
        /// StartNavigation always passes that same field, so the two agree.
        /// </summary>
        private async Task AddressNavigation(Placemark placeMark)
        {
            try
            {
                var options = new MapLaunchOptions { NavigationMode = NavigationMode.Driving, Name = _placeMark?.Thoroughfare };

                // On iOS the map launch is marshalled onto the main thread; other platforms call
                // it directly.
                if (Device.RuntimePlatform == Device.iOS)
                    await Device.InvokeOnMainThreadAsync(() => Map.OpenAsync(placeMark, options));
                else
                    await Map.OpenAsync(placeMark, options);
            }
            catch (FeatureNotSupportedException)
            {
                Display.DisplayMessage("Attention!", "Navigation not supported on this device.", "OK" );
            }
            catch (Exception)
            {
                Display.DisplayMessage("Attention!", "Navigation not support", "OK");
            }


        }
    }
}
