// Stands in for the phone (Xamarin.Essentials): secure storage kept in <device>/securestorage.json.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Secrets in one JSON dictionary of strings.
    /// </summary>
    public static class SecureStorage
    {
        private const string File = "securestorage.json";

        /// <summary>
        /// The stored value, or null when the key is missing.
        /// </summary>
        public static Task<string> GetAsync(string key) =>
            Task.FromResult(DeviceFolder.Load<string>(File).TryGetValue(key, out var value) ? value : null);

        /// <summary>
        /// Stores the value.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            DeviceFolder.Change<string>(File, values => values[key] = value);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Deletes the key; true when it was there.
        /// </summary>
        public static bool Remove(string key)
        {
            var removed = false;
            DeviceFolder.Change<string>(File, values => removed = values.Remove(key));
            return removed;
        }
    }
}
