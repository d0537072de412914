// Stands in for the phone (Xamarin.Essentials): the installed app's version is the entry assembly's.
using System.Reflection;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The version of the running app.
    /// </summary>
    public static class VersionTracking
    {
        private static readonly System.Version Version = Assembly.GetEntryAssembly()?.GetName().Version;

        /// <summary>
        /// Major.minor.build of the entry assembly, or "1.0".
        /// </summary>
        public static string CurrentVersion => Version?.ToString(3) ?? "1.0";

        /// <summary>
        /// Revision of the entry assembly, or "1".
        /// </summary>
        public static string CurrentBuild => Version?.Revision.ToString() ?? "1";
    }
}
