/*
 * Wraps a Xamarin.Essentials permission check so that the user is prompted only when the
 * permission is not already granted.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace iService.Helpers
{
    public static class Permissions
    {
        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
            where T : BasePermission
        {
            // Granted returns at once without a prompt; any other status leads to a request, and
            // that request's result is returned unchanged.
            var status = await permission.CheckStatusAsync().ConfigureAwait(false);
            if (status == PermissionStatus.Granted)
            {
                return status;
            }

            status = await permission.RequestAsync().ConfigureAwait(false);

            return status;
        }
    }
}
