namespace iService.Models
{
    /// <summary>
    /// Consts that are used by notify
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// The name of the Notification Hub where you will send notifications
        /// </summary>
        public static string NotificationHubName
        {
            get
            {
                // Must name the hub that both connection strings below point to.
                return "YOUR_NOTIFICATION_HUB_NAME";
            }
        }

        /// <summary>
        /// If you are the sender, then you should use the DefaultListenAccessSignature
        /// </summary>
        public static string ListenConnectionString
        {
            get
            {
                // Listen-only key: enough for a device to register for pushes, but not to send
                // them.
                return "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
            }
        }

        /// <summary>
        /// If you are the app backend, you should use the DefaultFullSharedAccessSignature instead.
        /// (As you can register devices, send pushes, etc.)
        /// </summary>
        public static string ManagingConnectionString
        {
            get
            {
                // Full-access key: also permits sending and managing registrations.
                return "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultFullSharedAccessSignature;SharedAccessKey=YOUR_FULL_ACCESS_KEY";
            }
        }

        /// <summary>
        /// Simple tag for usage on logging
        /// </summary>
        public static string DebugTag
        {
            get
            {
                // Tag written with log output.
                return "XamarinNotify";
            }
        }
    }
}
