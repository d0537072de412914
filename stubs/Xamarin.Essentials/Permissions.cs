// Stands in for the phone (Xamarin.Essentials): every permission the app asks for is granted.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The permissions the app checks and requests.
    /// </summary>
    public static class Permissions
    {
        /// <summary>
        /// The status of permission T.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<T>()
            where T : BasePermission, new() => new T().CheckStatusAsync();

        /// <summary>
        /// A permission of the device; this device grants it.
        /// </summary>
        public abstract class BasePermission
        {
            /// <summary>
            /// The current status.
            /// </summary>
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            /// <summary>
            /// Asks for the permission and returns the resulting status.
            /// </summary>
            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        /// <summary>Taking pictures.</summary>
        public class Camera : BasePermission
        {
        }

        /// <summary>Using the torch.</summary>
        public class Flashlight : BasePermission
        {
        }

        /// <summary>The position while the app is in use.</summary>
        public class LocationWhenInUse : BasePermission
        {
        }

        /// <summary>Reading shared storage.</summary>
        public class StorageRead : BasePermission
        {
        }

        /// <summary>Writing shared storage.</summary>
        public class StorageWrite : BasePermission
        {
        }
    }

    /// <summary>
    /// Whether a permission is held.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}
