// Stands in for the phone (Xamarin.Essentials): the one folder that holds the device's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The device folder: named by ISERVICE_DEVICE_FOLDER (read on every use), else iService-device
    /// in the temp folder; created on first use.
    /// </summary>
    internal static class DeviceFolder
    {
        private static readonly object Gate = new object();

        /// <summary>
        /// Full path of the device folder, created if missing.
        /// </summary>
        public static string Root
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("ISERVICE_DEVICE_FOLDER");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "iService-device");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// Path of a file or folder inside the device folder.
        /// </summary>
        public static string PathOf(string name) => Path.Combine(Root, name);

        /// <summary>
        /// The JSON dictionary kept in a file of the device folder (empty when the file is missing).
        /// </summary>
        public static Dictionary<string, T> Load<T>(string file)
        {
            lock (Gate)
            {
                var path = PathOf(file);
                return File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, T>>(File.ReadAllText(path)) ?? new Dictionary<string, T>()
                    : new Dictionary<string, T>();
            }
        }

        /// <summary>
        /// Reads the JSON dictionary file, changes it and writes it back, under one lock.
        /// </summary>
        public static void Change<T>(string file, Action<Dictionary<string, T>> change)
        {
            lock (Gate)
            {
                var values = Load<T>(file);
                change(values);
                File.WriteAllText(PathOf(file), JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        /// <summary>
        /// Appends one line to launches.txt: the launcher's name, then name=value fields, tab separated.
        /// </summary>
        public static void Launch(string launcher, params (string Name, object Value)[] fields)
        {
            var line = launcher + string.Concat(fields.Select(f => "\t" + f.Name + "=" + Escape(Convert.ToString(f.Value, System.Globalization.CultureInfo.InvariantCulture))));
            lock (Gate)
                File.AppendAllText(PathOf("launches.txt"), line + "\n");
        }

        /// <summary>
        /// The most recently written file in a folder of the device (created if missing), of the given
        /// extensions when they are given, or null.
        /// </summary>
        public static string NewestFile(string folder, string[] extensions = null)
        {
            var dir = Directory.CreateDirectory(PathOf(folder));
            return dir.GetFiles().Where(f => extensions == null || extensions.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault()?.FullName;
        }

        private static string Escape(string value) =>
            (value ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
    }
}
