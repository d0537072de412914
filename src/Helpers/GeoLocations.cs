using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using iService.Connector.Model;
using iService.Models;
using Device = Xamarin.Forms.Device;

namespace iService.Helpers
{
    /// <summary>
    /// Class relating to the GEO location obtain from the device
    /// </summary>
    public class GeoLocations
    {
        /// <summary>
        /// Update a ReadResponse with the GEO co-ordinates
        /// </summary>
        /// <param name="readResponse">Read response</param>
        /// <returns>Read response with GEO co-ordinates</returns>
        public static async Task<ReadResponse> Update(ReadResponse readResponse)
        {
            //Check if we are able to get geo location from the device, else return the readResponse
            if (await new Xamarin.Essentials.Permissions.LocationWhenInUse().CheckStatusAsync() != PermissionStatus.Granted)
                return readResponse;

            //Get the GEO co-ordinates from the device
            var location = await GetGeoLocation(true).ConfigureAwait(false);
            //Set the Longitude on the readResponse
            readResponse.SetFieldInformation( location.Longitude.ToString(CultureInfo.InvariantCulture), "Longitude", false);
            //Set the Latitude on the readResponse
            readResponse.SetFieldInformation( location.Latitude.ToString(CultureInfo.InvariantCulture), "Latitude", false);
            //Return a ReadResponse
            return readResponse;
        }

        /// <summary>
        /// Update a BusinessObjectUploadModel with the GEO co-ordinates
        /// </summary>
        /// <param name="businessObjectUploadModel">BusinessObjectUploadModel to be updated</param>
        /// <returns>BusinessObjectUploadModel with GEO co-ordinates</returns>
        public static async Task<BusinessObjectUploadModel> Update(BusinessObjectUploadModel businessObjectUploadModel)
        {
            //Check if we are able to get geo location from the device, else return the businessObjectUploadModel
            if (await new Xamarin.Essentials.Permissions.LocationWhenInUse().CheckStatusAsync() != PermissionStatus.Granted)
                return businessObjectUploadModel;

            //Get the GEO co-ordinates from the device
            var location = await GetGeoLocation(true).ConfigureAwait(false);
            //Set the Longitude on the businessObjectUploadModel
            businessObjectUploadModel.SetFieldInformation( location.Longitude.ToString(CultureInfo.InvariantCulture), "Longitude", false);
            //Set the Latitude on the businessObjectUploadModel
            businessObjectUploadModel.SetFieldInformation( location.Latitude.ToString(CultureInfo.InvariantCulture), "Latitude", false);
            //Return a BusinessObjectUploadModel
            return businessObjectUploadModel;
        }

        /// <summary>
        /// Update a RelatedBusinessObjectUploadModel with the GEO co-ordinates
        /// </summary>
        /// <param name="relatedBusinessObjectUploadModel">RelatedBusinessObjectUploadModel to be updated</param>
        /// <returns>RelatedBusinessObjectUploadModel with GEO co-ordinates</returns>
        public static async Task<BusinessObjectUploadModel> Update(RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
        {
            //Check if we are able to get geo location from the device, else return the relatedBusinessObjectUploadModel
            if (await new Xamarin.Essentials.Permissions.LocationWhenInUse().CheckStatusAsync() != PermissionStatus.Granted)
                return relatedBusinessObjectUploadModel;

            //Get the GEO co-ordinates from the device
            var location = await GetGeoLocation(true).ConfigureAwait(false);
            //Set the Longitude on the relatedBusinessObjectUploadModel
            relatedBusinessObjectUploadModel.SetFieldInformation( location.Longitude.ToString(CultureInfo.InvariantCulture), "Longitude", false);
            //Set the Latitude on the relatedBusinessObjectUploadModel
            relatedBusinessObjectUploadModel.SetFieldInformation( location.Latitude.ToString(CultureInfo.InvariantCulture), "Latitude", false);
            //Return a RelatedBusinessObjectUploadModel
            return relatedBusinessObjectUploadModel;
        }
        
        /// <summary>
        /// Get GEO co-ordinats
        /// </summary>
        /// <param name="showMessage">Should we show a message</param>
        /// <returns>GEO locations</returns>
        public static async Task<Location> GetGeoLocation(bool showMessage = true)
        {
            // Only the cached last known location is read and no new fix is requested. Every path
            // returns a Location and never null, so the Update methods can read Latitude and
            // Longitude without a null check. Those Update methods check the when-in-use
            // permission first, yet a PermissionException is still handled here.
            try
            {
                // Get cached location, or if there is no cached location, return an empty location.
                var location = await Geolocation.GetLastKnownLocationAsync().ConfigureAwait(false) ?? new Location();
                // A missing cached location comes back as a default-constructed Location, so
                // callers receive its default coordinates rather than null.
                return location;
            }
            catch (FeatureNotSupportedException)
            {
                // The message is optional, but the fallback Location is returned either way.
                if (showMessage)
                    Display.DisplayMessage("GEO Location unsupported", "Obtaining a geolocation on this device is not available.", "Ok");
                return new Location();
            }
            catch (FeatureNotEnabledException)
            {
                // Location services are switched off on the device; same fallback as the other
                // catches.
                if (showMessage)
                    Display.DisplayMessage("GEO Location not enable", "Obtaining a geolocation on this device is not enabled.", "Ok");
                return new Location();
            }
            catch (PermissionException)
            {
                // Permission was refused at read time; same fallback as the other catches.
                if (showMessage)
                    Display.DisplayMessage("GEO Location not permitted", "Obtaining a geolocation on this device is not permitted.", "Ok");
                return new Location();
            }
            catch (Exception)
            {
                // The general catch must stay after the specific ones, because C# rejects a
                // specific catch placed after a general one.
                if (showMessage)
                    Display.DisplayMessage("GEO Location unknown error", "An unknown error has occured with obtaining your geolocation.", "Ok");
                return new Location();
            }
        }
   }
}
