// Stands in for the phone (Xamarin.Essentials): the network is online unless <device>/offline exists.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The device's network access, and a change event raised when the offline file appears or goes.
    /// </summary>
    public static class Connectivity
    {
        private static readonly object Gate = new object();
        private static EventHandler<ConnectivityChangedEventArgs> _changed;
        private static FileSystemWatcher _watcher;
        private static string _watchedFolder;

        /// <summary>
        /// None while the device folder holds a file named offline, else Internet.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            File.Exists(DeviceFolder.PathOf("offline")) ? NetworkAccess.None : NetworkAccess.Internet;

        /// <summary>
        /// Ethernet while online, none while offline.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.Internet ? new[] { ConnectionProfile.Ethernet } : new ConnectionProfile[0];

        /// <summary>
        /// Raised when the offline file of the device folder is created, deleted or renamed.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (Gate)
                {
                    _changed += value;
                    var folder = DeviceFolder.Root;
                    if (folder == _watchedFolder)
                        return;
                    _watcher?.Dispose();
                    _watchedFolder = folder;
                    _watcher = new FileSystemWatcher(folder, "offline");
                    _watcher.Created += OnOfflineChanged;
                    _watcher.Deleted += OnOfflineChanged;
                    _watcher.Renamed += OnOfflineChanged;
                    _watcher.EnableRaisingEvents = true;
                }
            }
            remove
            {
                lock (Gate)
                    _changed -= value;
            }
        }

        private static void OnOfflineChanged(object sender, FileSystemEventArgs e) =>
            _changed?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
    }

    /// <summary>
    /// What the device can reach.
    /// </summary>
    public enum NetworkAccess
    {
        None,
        Internet
    }

    /// <summary>
    /// The kind of connection.
    /// </summary>
    public enum ConnectionProfile
    {
        Ethernet
    }

    /// <summary>
    /// The state after a connectivity change.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the access and the connections in use.
        /// </summary>
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        /// <summary>
        /// The access after the change.
        /// </summary>
        public NetworkAccess NetworkAccess { get; }

        /// <summary>
        /// The connections in use after the change.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }
}
