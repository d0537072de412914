// Stands in for the push service's registration types (package Microsoft.Azure.NotificationHubs):
// a device's registration with a hub, for Firebase (Android) or Apple push.
using System.Collections.Generic;

namespace Microsoft.Azure.NotificationHubs
{
    /// <summary>
    /// A device's registration with a hub.
    /// </summary>
    public abstract class RegistrationDescription
    {
        /// <summary>
        /// The id the hub keeps the registration under.
        /// </summary>
        public string RegistrationId { get; set; }

        /// <summary>
        /// The tags the registration can be found by.
        /// </summary>
        public ISet<string> Tags { get; set; }
    }

    /// <summary>
    /// A registration of an Android device by its Firebase token.
    /// </summary>
    public class FcmRegistrationDescription : RegistrationDescription
    {
        /// <summary>
        /// A registration for the Firebase token.
        /// </summary>
        public FcmRegistrationDescription(string fcmRegistrationId)
        {
            FcmRegistrationId = fcmRegistrationId;
        }

        /// <summary>
        /// The device's Firebase token.
        /// </summary>
        public string FcmRegistrationId { get; }
    }

    /// <summary>
    /// A registration of an Apple device by its push token.
    /// </summary>
    public class AppleRegistrationDescription : RegistrationDescription
    {
        /// <summary>
        /// A registration for the Apple push token.
        /// </summary>
        public AppleRegistrationDescription(string deviceToken)
        {
            DeviceToken = deviceToken;
        }

        /// <summary>
        /// The device's Apple push token.
        /// </summary>
        public string DeviceToken { get; }
    }
}
