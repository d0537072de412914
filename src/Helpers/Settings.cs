/*
 * Exposes app settings as static properties over Xamarin.Essentials Preferences. Each property is
 * keyed by its own name through nameof and falls back to a default when absent. The two passwords
 * go through SecureStorage instead. GetSecureValue moves any value still held in plain Preferences
 * into SecureStorage on first read, and SetSecureValue always clears the plain copy.
 */
using Xamarin.Essentials;

namespace iService.Helpers
{
    public class Settings
    {
        /// <summary>
        /// Renaming any property here changes its storage key, so values saved under the old name
        /// are no longer read.
        /// </summary>
        public static string UserCompanyCode
        {
            get => Preferences.Get(nameof(UserCompanyCode), string.Empty);
            set => Preferences.Set(nameof(UserCompanyCode), value);
        }

        public static string CustomerCompanyCode
        {
            get => Preferences.Get(nameof(CustomerCompanyCode), string.Empty);
            set => Preferences.Set(nameof(CustomerCompanyCode), value);
        }

        public static string UserUserName
        {
            get => Preferences.Get(nameof(UserUserName), string.Empty);
            set => Preferences.Set(nameof(UserUserName), value);
        }

        public static string CustomerUserName
        {
            get => Preferences.Get(nameof(CustomerUserName), string.Empty);
            set => Preferences.Set(nameof(CustomerUserName), value);
        }

        public static string UserPassword
        {
            get => GetSecureValue(nameof(UserPassword));
            set => SetSecureValue(nameof(UserPassword), value);
        }

        public static string CustomerPassword
        {
            get => GetSecureValue(nameof(CustomerPassword));
            set => SetSecureValue(nameof(CustomerPassword), value);
        }

        /// <summary>
        /// This blocks on the asynchronous SecureStorage call so that it can serve a synchronous
        /// property getter.
        /// </summary>
        private static string GetSecureValue(string key)
        {
            var value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            if (value != null)
            {
                return value;
            }

            // When SecureStorage has nothing, Preferences is checked for a value saved there in
            // plain form.
            var stored = Preferences.Get(key, string.Empty);
            if (!string.IsNullOrEmpty(stored))
            {
                // Moves the value into SecureStorage and deletes the plain copy, so later reads
                // take the first branch. An empty result is returned as "" without migrating.
                SecureStorage.SetAsync(key, stored).GetAwaiter().GetResult();
                Preferences.Remove(key);
            }

            return stored;
        }

        private static void SetSecureValue(string key, string value)
        {
            // Null or empty clears the stored password instead of saving an empty one.
            if (string.IsNullOrEmpty(value))
            {
                SecureStorage.Remove(key);
            }
            else
            {
                SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
            }

            // This runs in both branches, so no plain Preferences copy outlives a write.
            Preferences.Remove(key);
        }

        public static bool AutoLogin
        {
            get => Preferences.Get(nameof(AutoLogin), false);
            set => Preferences.Set(nameof(AutoLogin), value);
        }

        public static bool UserRememberPassword
        {
            get => Preferences.Get(nameof(UserRememberPassword), false);
            set => Preferences.Set(nameof(UserRememberPassword), value);
        }

        public static bool CustomerRememberPassword
        {
            get => Preferences.Get(nameof(CustomerRememberPassword), false);
            set => Preferences.Set(nameof(CustomerRememberPassword), value);
        }

        public static bool SignUpCompleted
        {
            get => Preferences.Get(nameof(SignUpCompleted), false);
            set => Preferences.Set(nameof(SignUpCompleted), value);
        }

        public static string MobileDeviceRegistrationId
        {
            get => Preferences.Get(nameof(MobileDeviceRegistrationId), string.Empty);
            set => Preferences.Set(nameof(MobileDeviceRegistrationId), value);
        }

        public static string DeviceId
        {
            get => Preferences.Get(nameof(DeviceId), string.Empty);
            set => Preferences.Set(nameof(DeviceId), value);
        }

        public static string DbKey
        {
            // Stored in a separate preferences container named "DBKey", apart from the other
            // settings.
            get => Preferences.Get(nameof(DbKey), string.Empty, "DBKey");
            set => Preferences.Set(nameof(DbKey), value, "DBKey");
        }

        public static int WorkForceSelected
        {
            // Defaults to 0 when nothing has been stored.
            get => Preferences.Get(nameof(WorkForceSelected), 0);
            set => Preferences.Set(nameof(WorkForceSelected), value);
        }

        public static string SelectUserAppThem
        {
            // Defaults to "Light" when nothing has been stored.
            get => Preferences.Get(nameof(SelectUserAppThem), "Light");
            set => Preferences.Set(nameof(SelectUserAppThem), value);
        }
    }

   
}
