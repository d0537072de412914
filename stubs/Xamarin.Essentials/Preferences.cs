// Stands in for the phone (Xamarin.Essentials): preferences kept in <device>/preferences.json.
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Plain settings in one JSON dictionary. A value of a shared container is kept under the key
    /// "sharedName/key".
    /// </summary>
    public static class Preferences
    {
        private const string File = "preferences.json";

        /// <summary>
        /// The stored string, or the default when the key is missing.
        /// </summary>
        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue, null);

        /// <summary>
        /// The stored string of a shared container, or the default when the key is missing.
        /// </summary>
        public static string Get(string key, string defaultValue, string sharedName) => Get<string>(key, defaultValue, sharedName);

        /// <summary>
        /// The stored flag, or the default when the key is missing.
        /// </summary>
        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue, null);

        /// <summary>
        /// The stored number, or the default when the key is missing.
        /// </summary>
        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue, null);

        /// <summary>
        /// Stores a string.
        /// </summary>
        public static void Set(string key, string value) => Set<string>(key, value, null);

        /// <summary>
        /// Stores a string in a shared container.
        /// </summary>
        public static void Set(string key, string value, string sharedName) => Set<string>(key, value, sharedName);

        /// <summary>
        /// Stores a flag.
        /// </summary>
        public static void Set(string key, bool value) => Set<bool>(key, value, null);

        /// <summary>
        /// Stores a number.
        /// </summary>
        public static void Set(string key, int value) => Set<int>(key, value, null);

        /// <summary>
        /// Deletes the key.
        /// </summary>
        public static void Remove(string key) => DeviceFolder.Change<JToken>(File, values => values.Remove(key));

        private static T Get<T>(string key, T defaultValue, string sharedName) =>
            DeviceFolder.Load<JToken>(File).TryGetValue(Key(key, sharedName), out var value)
                ? value.ToObject<T>()
                : defaultValue;

        private static void Set<T>(string key, T value, string sharedName) =>
            DeviceFolder.Change<JToken>(File, values =>
            {
                // As on the phone, storing null deletes the key.
                if (value == null)
                    values.Remove(Key(key, sharedName));
                else
                    values[Key(key, sharedName)] = JToken.FromObject(value);
            });

        private static string Key(string key, string sharedName) => sharedName == null ? key : sharedName + "/" + key;
    }
}
