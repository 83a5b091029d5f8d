using System;

namespace lanlaLor
{
    /// <summary>
    /// State that the platform's push-notification handlers hand to the shared code.
    /// </summary>
    public static class NotificationHelp
    {
        /// <summary>
        /// Set by the platform when the app is opened from a notification.
        /// </summary>
        public static bool LaunchFromNotification { get; set; }

        /// <summary>
        /// The notification handle the platform received, and when.
        /// </summary>
        public static string Token { get; set; }

        public static DateTime TokenGetTime { get; set; }
    }
}
