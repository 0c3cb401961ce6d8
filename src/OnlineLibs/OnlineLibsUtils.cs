using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using LoopFramework;

namespace OnlineLibs
{
    /// <summary>
    /// Holds only static entry points into the OnlineLibsCBridge native library plus the nested
    /// DeviceInfo class, so an instance carries no state.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveDefaultConstructors")] // Unity uses this as a namespace, so this is correct
    public class OnlineLibsUtils
    {
        /// <summary>Send a local (offline) notification to the user.</summary>
        /// <param name="subject">The subject of the notification.</param>
        /// <param name="body">The body of the notification.</param>
        /// <param name="type">The type of the notification, defined by the developer.</param>
        /// <param name="delay">The notification will be sent to the user after this delay (in seconds).</param>
        /// <param name="soundPath">The path of the custom sound to be played with the notification. If empty or null, default sound will be selected.</param>
        [DllImport("OnlineLibsCBridge")]
        public static extern void TELTENO_SendLocalNotification(string subject, string body, string type, uint delay, string soundPath);

        /// <summary>Registers device to received remote/push notification. Should be called after app started (not in Awake()).</summary>
        [DllImport("OnlineLibsCBridge")]
        public static extern void TELTENO_RegisterForPushNotifications();

        /// <summary>Cancels all pending and sent local notifications.</summary>
        [DllImport("OnlineLibsCBridge")]
        public static extern void TELTENO_CancelAllLocalNotifications();
        
        // Android only: after Android 6 M we need to ask the user for permissiont to play sounds
        [DllImport("OnlineLibsCBridge")]
        public static extern void TELTENO_AskForNotificationPermission();

        // --- CLASS --- //

        public class DeviceInfo
        {
            /// <summary>Retrieves the device network status.</summary>
            /// <returns>ConnectivityType</returns>
            [DllImport("OnlineLibsCBridge")]
            private static extern int TELTENO_GetConnectivityType();

            /// <summary>Retrieves the current country code.</summary>
            /// <returns>ISO 3166-1 country code.</returns>
            [DllImport("OnlineLibsCBridge")]
            public static extern string TELTENO_GetCountryCode();

            /// <summary>Retrieves device language buffer size for external usage.</summary>
            /// <returns>Language buffer size.</returns>
            [DllImport("OnlineLibsCBridge")]
            public static extern int TELTENO_GetDeviceLanguageBufferSize();

            /// <summary>Retrieves the current device language.</summary>
            /// <param name="buffer">Buffer containing the language code. 
            /// Function assumes buffer is allocated already. 
            /// External function should call TELTENO_GetDeviceLanguageBufferSize to check how many chars to allocate in the buffer.
            /// </param>
            /// <param name="size">Buffer size.</param>
            /// <returns>ISO-639-1 language code + ISO-3166-1 country code. Example: en_US.</returns>
            [DllImport("OnlineLibsCBridge")]
            public static extern bool TELTENO_GetDeviceLanguage(StringBuilder buffer, int size);

            /// <summary>Enum for network connection type</summary>
            public enum ConnectivityType
            {
                /// <summary>
                /// The members are numbered 0 to 10 in this order, and GetConnectivityType casts
                /// the native integer straight to this enum, so reordering or inserting members
                /// changes what each native value means.
                /// </summary>
                _NOT_IMPLEMENTED,
                _NO_CONNECTIVITY,
                _UNKNOWN_CONNECTIVITY,
                _2G_CONNECTIVITY,
                _3G_CONNECTIVITY,
                _4G_CONNECTIVITY,
                _BLUETOOTH_CONNECTIVITY,
                _ETHERNET_CONNECTIVITY,
                _MOBILE_CONNECTIVITY,
                _WIFI_CONNECTIVITY,
                _WIMAX_CONNECTIVITY,
            }

            /// <summary>
            /// The cast is unchecked: a native value outside 0 to 10 comes back as an unnamed
            /// ConnectivityType rather than an error, and 0 maps to _NOT_IMPLEMENTED.
            /// </summary>
            public static ConnectivityType GetConnectivityType()
            {
                // Logs on every call, so polling this often also fills the log.
                LoopFramework.Utility.Log("OLU: In function GetConnectivityType from OLU api.");
                return (ConnectivityType)TELTENO_GetConnectivityType();
            }
        }

    };
};
