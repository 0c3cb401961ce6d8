using System.ComponentModel;
using System.Runtime.InteropServices;
using AOT;
using System.Collections.Generic;
using UnityEngine;

namespace OnlineLibs
{
    //
    // > User Application > onlinelibs c# > OnlineLibs_Bridge c++
    // OnlineLibs_Bridge c++ : Wrapper that adapts a flat raw C API for Unity
    public class AdsManager
    {
        // ADS_PROVIDER //
        public enum AdProvider
        {
            /// <summary>
            /// Members carry no explicit values, so each one's position is the integer exchanged
            /// with the native library. Reordering or inserting members changes what the callbacks
            /// report.
            /// </summary>
            [Description("ADMOB")] ADMOB,
            [Description("FAN")] FAN,
            [Description("GLADS")] GLADS,
            [Description("UNITYADS")] UNITYADS,
            [Description("VUNGLE")] VUNGLE,
            [Description("MOPUB")] MOPUB

        }

        // ADS_TYPE //
        public enum AdType
        {
            /// <summary>
            /// The positions 0 to 3 are the integers that HideAd and CheckAdAvailable send and the
            /// callbacks receive. The HideAd doc comment lists the same values, so keep this order.
            /// </summary>
            [Description("BANNER")] BANNER,
            [Description("INTERSTITIAL")] INTERSTITIAL,
            [Description("NATIVE")] NATIVE,
            [Description("INCENTIVISED")] INCENTIVISED
        }

        // STATE //
        public enum AdsState
        {
            /// <summary>
            /// The values follow declaration order from 0. Keep the order if these values are ever
            /// exchanged as integers.
            /// </summary>
            IDLE,
            PRELOADING,
            LOADING,
            AD_LOADED,
            ON_SCREEN
        }

        // RESULT //
        public enum AdsResult
        {
            /// <summary>
            /// The native functions return plain ints, and the public methods cast them to this
            /// enum by position. SUCCESS must stay first so that it keeps the value 0.
            /// </summary>
            SUCCESS,
            LIB_NOT_INITIALIZED,
            LIB_ALREADY_INITIALIZED,
            TYPE_NOT_SUPPORTED,
            JSON_PARSE_FAIL,
            FAIL_TO_GET_INSTANCE,
            LIBRARY_IS_BUSY,
            MISSED_CONFIGURATION,
            EMPTY_LOCATION,
            EMPTY_PLACEMENT_ID,
            AD_IS_NOT_READY,
            AD_PROVIDER_PRIORITY_MAP_IS_EMPTY
        }

        // ERROR //
        public enum SdkResult
        {
            /// <summary>
            /// Zero means an unknown error and -1 means no error. Do not treat 0 as success when
            /// checking a code from OnAdError.
            /// </summary>
            ADS_UNKNOWN_ERROR = 0,

            /// <summary>
            /// Error codes arrive as raw ints and are cast without validation. A code not listed
            /// here still reaches listeners as an unnamed SdkResult value, so compare against named
            /// members rather than switching exhaustively.
            /// </summary>
            ADS_NO_ERROR = -1,
            ADS_UNKNOWN_EVENT_TYPE = -2,
            ADS_UNSUPORTED_MODULE = -4,
            ADS_MODULE_NOT_CONFIGURED = -5,

            ADS_HIDE_BEFORE_LOAD = 100,
            ADS_NATIVE_LAYOUT_FAIL = 101,

            // Facebook audience network error codes (defined in Constants.h)
            ADS_FAN_NETWORK_ERROR = 1000,
            ADS_FAN_NO_FILL = 1001,
            ADS_FAN_AD_LOAD_TOO_FREQ = 1002,
            ADS_FAN_SERVER_ERROR = 2000,
            ADS_FAN_INTERNAL_ERROR = 2001,
            /// <summary>
            /// This provider's codes are not all in the 1000 range. Range checks on provider codes
            /// must also include 606 and 1203.
            /// </summary>
            ADS_FAN_PLACEMENT_EXPIRED = 606,
            ADS_FAN_PLACEMENT_EXPIRED2 = 1203,

            // Admob error codes (defined in Constants.h)
            ADS_ADMOB_INTERNAL_ERROR = 5001,
            ADS_ADMOB_INVALID_REQUEST = 5002,
            ADS_ADMOB_NETWORK_ERROR = 5003,
            ADS_ADMOB_NO_FILL = 5004,


            // Glads ad mediation platform error codes (defined in Constants.h)
            ADS_GLADS_FAIL_TO_GET_INSTANCE = 6001,
            ADS_GLADS_REASON_NONE = 6002,
            ADS_GLADS_REASON_INVALID_FORMAT = 6003,
            ADS_GLADS_REASON_TIMEOUT = 6004,
            ADS_GLADS_REASON_NETWORK_ERROR = 6005,
            ADS_GLADS_REASON_NO_AD_AVAILABLE = 6006,
            ADS_GLADS_REASON_ALREADY_SHOWING = 6007,
            ADS_GLADS_REASON_CANCELLED = 6008,


            //Unity ads error codes (defined in Constants.h)
            UNITY_ADS_NOT_INITIALIZED = 7001,
            UNITY_ADS_INITIALIZED_FAILED = 7002,
            UNITY_ADS_INVALID_ARG = 7003,
            UNITY_ADS_VIDEO_PLAYER_ERROR = 7004,
            UNITY_ADS_INIT_SANITY_CHECK_FAIL = 7005,
            UNITY_ADS_AD_BLOCKER_DETECTED = 7006,
            UNITY_ADS_FILE_IO_ERROR = 7007,
            UNITY_ADS_DEVICE_ID_ERROR = 7008,
            UNITY_ADS_SHOW_ERROR = 7009,
            UNITY_ADS_INTERNAL_ERROR = 7010,

            // vungle error codes
            VUNGLE_NOT_INITIALIZED = 8001,
            VUNGLE_SHOW_ERROR = 8002,

            //MOPUB error codes
            ADS_MOPUB_NO_FILL = 9000,
            ADS_MOPUB_WARMUP = 9001,
            ADS_MOPUB_SERVER_ERROR = 9002,
            ADS_MOPUB_INTERNAL_ERROR = 9003,
            ADS_MOPUB_CANCELLED = 9004,
            ADS_MOPUB_NO_CONNECTION = 9005,
            ADS_MOPUB_ADAPTER_NOT_FOUND = 9006,
            ADS_MOPUB_ADAPTER_CONFIGURATION_ERROR = 9007,
            ADS_MOPUB_NETWORK_TIMEOUT = 9008,
            ADS_MOPUB_NETWORK_NO_FILL = 9009,
            ADS_MOPUB_NETWORK_INVALID_STATE = 9010,
            ADS_MOPUB_MRAID_LOAD_ERROR = 9011,
            ADS_MOPUB_VIDEO_CACHE_ERROR = 9012,
            ADS_MOPUB_VIDEO_DOWNLOAD_ERROR = 9013,
            ADS_MOPUB_VIDEO_NOT_AVAILABLE = 9014,
            ADS_MOPUB_VIDEO_PLAYBACK_ERROR = 9015,
            ADS_MOPUB_UNSPECIFIED = 9016,
        }

        // GENDER //
        public enum Gender
        {
            /// <summary>
            /// UNKNOWN is 0, MALE is 1 and FEMALE is 2, matching the SetGender doc comment.
            /// SetGender sends the position as an int.
            /// </summary>
            UNKNOWN,
            MALE,
            FEMALE
        }

        // ASD_ALIGN //
        public enum AdsAlign
        {
            /// <summary>
            /// The positions 0 to 5 are the anchor values listed in the ShowBanner doc comment. Do
            /// not reorder these members.
            /// </summary>
            TOP_LEFT,
            TOP_RIGHT,
            TOP_CENTER,
            BOTTOM_CENTER,
            BOTTOM_LEFT,
            BOTTOM_RIGHT,
        }

        // AD_AVAILABILITY_STATUS //
        public enum AvailabilityStatus
        {
            /// <summary>
            /// OnAdCheckAdAvailable casts its raw status int by position, so NOT_AVAILABLE must
            /// stay 0.
            /// </summary>
            NOT_AVAILABLE,
            CAPPING_REACHED,
            AVAILABLE
        }

        // AD_CHECK_ERROR_STATUS //
        public enum AdsCheckResult
        {
            /// <summary>
            /// The values follow declaration order from 0, so reordering changes their meaning.
            /// </summary>
            AD_IS_READY,
            INVALID_AD,
            WAITING_FOR_CACHE,
            NO_FILL_RESPONSE,
            NETWORK_ERROR,
        }


        // CALLBACK //

        public interface IAdsListener
        {
            /// <summary>
            /// Every method here is invoked while AdsManager.s_lock is held. An implementation must
            /// not call RegisterAdListener or UnregisterAdListener from inside a callback. The lock
            /// is re-entrant, but changing s_listeners during the foreach throws
            /// InvalidOperationException.
            /// </summary>
            void OnAdLoaded(AdType adType, AdProvider adProvider, string location);
            void OnAdView(AdType adType, AdProvider adProvider, string location);
            void OnAdError(AdType adType, AdProvider adProvider, SdkResult errorCode, string location);
            void OnAdClicked(AdType adType, AdProvider adProvider, string location);
            void OnAdFinished(AdType adType, AdProvider adProvider, string location);
            void OnAdRequest(AdType adType, AdProvider adProvider, string location);
            void OnAdChangeProvider(AdType adType, AdProvider adProvider, string location);
            /// <summary>
            /// Unlike the other events, this one receives an availability status in place of a
            /// provider.
            /// </summary>
            void OnAdCheckAdAvailable(AdType adType, AvailabilityStatus status, string location);
            /// <summary>
            /// rewardAmount comes from a native int cast to uint. A negative native value wraps in
            /// an unchecked context, for example -1 becomes 4294967295.
            /// </summary>
            void OnIncentivizedAdReward(AdType adType, AdProvider adProvider, bool rewardDelivered, uint rewardAmount,
                string rewardName, string location);
            void OnAdInGameRedirectTo(AdType adType, string destination);
            void OnAdHasResumedUserMusic();
            void OnMRAIDBannerWillExpand(string location);
            void OnAdWillPauseUserMusic();
            void OnMRAIDBannerWasClosed(string location);
            void OnAdSendTraking(uint eventId, string jsonString);
            void OnAdOrientaionLock(OnlineLibsOrientationHelper.Orientation orientationValue);

        }


        // PROTOTYPES //
        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_AdsManager_ShowBanner(string location,
            int pos_x, int pos_y, int anchor);

        [DllImport("OnlineLibsCBridge")]
        private static extern int TELTENO_AdsManager_ChangeBannerPosition(int pos_x, int pos_y, int anchor);

        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_AdsManager_ShowNativeAds(string location,
            uint pos_x, uint pos_y, uint size_x, uint size_y, int renderWidth, int renderHeight, string layoutName);

        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_AdsManager_ChangeNativePosition(uint pos_x,
            uint pos_y, uint size_x, uint size_y, int renderWidth, int renderHeight);

        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_AdsManager_ShowInterstitial(string location);

        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_AdsManager_ShowIncentivized(string location,
            bool waitForDelivery);

        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_AdsManager_HideAd(int adType);

        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_AdsManager_CheckAdAvailable(int adType,
            string location);

        [DllImport("OnlineLibsCBridge")] private static extern void TELTENO_AdsManager_SetGender(int gender);
        [DllImport("OnlineLibsCBridge")] private static extern void TELTENO_AdsManager_SetBirthday(int yearOfBirth, int monthOfBirth, int dayOfBirth);
        [DllImport("OnlineLibsCBridge")] private static extern void TELTENO_AdsManager_SetCoppa(int isCoppa);

        /// <summary>
        /// The conversion depends on the device's current screen density, so cache the result only
        /// for the current screen.
        /// </summary>
        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_AdsManager_DipToPx(int dp);

        /// <summary>
        /// The native side writes both sizes through the ref parameters. The values are meaningful
        /// only when the return value casts to SUCCESS.
        /// </summary>
        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_AdsManager_GetBannerSize(ref int size_x,
            ref int size_y);


        //callbacks
        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdLoaded(CB_AdsManager_int_int_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdView(CB_AdsManager_int_int_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdError(CB_AdsManager_int_int_int_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdClicked(CB_AdsManager_int_int_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdFinished(CB_AdsManager_int_int_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdRequest(CB_AdsManager_int_int_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdChangeProvider(CB_AdsManager_int_int_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdCheckAdAvailable(CB_AdsManager_int_int_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnIncentivizedAdReward(
            CB_AdsManager_int_int_int_int_string_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdInGameRedirectTo(CB_AdsManager_int_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdHasResumedUserMusic(CB_AdsManager_void callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnMRAIDBannerWillExpand(CB_AdsManager_string callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnAdWillPauseUserMusic(CB_AdsManager_void callback);

        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_AdsManager_Register_OnMRAIDBannerWasClosed(CB_AdsManager_string callback);

        // CALLBACK ENGINE
        public static HashSet<IAdsListener> s_listeners = new HashSet<IAdsListener>();
        public static object s_lock = new object();

        /// <summary>
        /// A static method marked with MonoPInvokeCallback is needed so that ahead-of-time builds
        /// can hand the method to native code as a function pointer. Instance methods or lambdas
        /// cannot be used here.
        /// </summary>
        [MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
        static void OnAdLoaded(int adType, int adProvider, string location)
        {
            // The lock keeps the set from changing while it is enumerated. Registration takes the
            // same lock, and listeners run while it is held.
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdLoaded((AdType) adType, (AdProvider)adProvider, location);
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
        static void OnAdView(int adType, int adProvider, string location)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdView((AdType) adType, (AdProvider)adProvider, location);
                }
            }
        }

        /// <summary>
        /// The native error int is cast straight to SdkResult, so codes without a named member pass
        /// through unchanged.
        /// </summary>
        [MonoPInvokeCallback(typeof(CB_AdsManager_int_int_int_string))]
        static void OnAdError(int adType, int adProvider, int errorCode, string location)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdError((AdType) adType, (AdProvider)adProvider, (SdkResult) errorCode, location);
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
        static void OnAdClicked(int adType, int adProvider, string location)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdClicked((AdType)adType, (AdProvider)adProvider, location);
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
        static void OnAdFinished(int adType, int adProvider, string location)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdFinished((AdType)adType, (AdProvider)adProvider, location);
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
        static void OnAdRequest(int adType, int adProvider, string location)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdRequest((AdType)adType, (AdProvider)adProvider, location);
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
        static void OnAdChangeProvider(int adType, int adProvider, string location)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdChangeProvider((AdType)adType, (AdProvider)adProvider, location);
                }
            }
        }

        /// <summary>
        /// This handler shares the int, int, string delegate type with the provider events. Here
        /// the second int is an AvailabilityStatus, not an AdProvider.
        /// </summary>
        [MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
        static void OnAdCheckAdAvailable(int adType, int status, string location)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdCheckAdAvailable((AdType) adType, (AvailabilityStatus) status, location);
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_int_int_int_int_string_string))]
        static void OnIncentivizedAdReward(int adType, int adProvider, int rewardDelivered, int rewardAmount, string rewardName, string location)
        {
            // Any nonzero native value counts as delivered, so both 1 and -1 give true.
            var rewardDeliveredB = rewardDelivered != 0;

            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    // The cast to uint is unchecked by default, so a negative amount wraps to a
                    // large value instead of throwing.
                    listener.OnIncentivizedAdReward((AdType)adType, (AdProvider)adProvider, rewardDeliveredB, (uint)rewardAmount, rewardName, location);
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_int_string))]
        static void OnAdInGameRedirectTo(int adType, string destination)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdInGameRedirectTo((AdType) adType, destination);
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_void))]
        static void OnAdHasResumedUserMusic()
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdHasResumedUserMusic();
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_string))]
        static void OnMRAIDBannerWillExpand(string location)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnMRAIDBannerWillExpand(location);
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_void))]
        static void OnAdWillPauseUserMusic()
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnAdWillPauseUserMusic();
                }
            }
        }

        [MonoPInvokeCallback(typeof(CB_AdsManager_string))]
        static void OnMRAIDBannerWasClosed(string location)
        {
            lock (s_lock)
            {
                foreach (var listener in s_listeners)
                {
                    listener.OnMRAIDBannerWasClosed(location);
                }
            }
        }

        /// <summary>
        /// This call wires all native events to the static handlers in this class. Events raised
        /// before it runs are not relayed to listeners.
        /// </summary>
        internal static void RegisterCallbacks()
        {
            TELTENO_AdsManager_Register_OnAdLoaded(OnAdLoaded);
            TELTENO_AdsManager_Register_OnAdView(OnAdView);
            TELTENO_AdsManager_Register_OnAdError(OnAdError);
            TELTENO_AdsManager_Register_OnAdClicked(OnAdClicked);
            TELTENO_AdsManager_Register_OnAdFinished(OnAdFinished);
            TELTENO_AdsManager_Register_OnAdRequest(OnAdRequest);
            TELTENO_AdsManager_Register_OnAdChangeProvider(OnAdChangeProvider);
            TELTENO_AdsManager_Register_OnAdCheckAdAvailable(OnAdCheckAdAvailable);
            TELTENO_AdsManager_Register_OnIncentivizedAdReward(OnIncentivizedAdReward);
            TELTENO_AdsManager_Register_OnAdInGameRedirectTo(OnAdInGameRedirectTo);
            TELTENO_AdsManager_Register_OnAdHasResumedUserMusic(OnAdHasResumedUserMusic);
            TELTENO_AdsManager_Register_OnMRAIDBannerWillExpand(OnMRAIDBannerWillExpand);
            TELTENO_AdsManager_Register_OnAdWillPauseUserMusic(OnAdWillPauseUserMusic);
            TELTENO_AdsManager_Register_OnMRAIDBannerWasClosed(OnMRAIDBannerWasClosed);
        }

        /// <summary>
        /// These signatures must match the native callback typedefs exactly in parameter order and
        /// types. p0 is always the raw AdType int where an ad type is passed.
        /// </summary>
        private delegate void CB_AdsManager_int_int_string(int p0, int p1, string p2);
        private delegate void CB_AdsManager_int_int_int_string(int p0, int p1, int p2, string p3);
        private delegate void CB_AdsManager_int_int_int_int_string_string(int p0, int p1, int p2, int p3, string p4, string p5);
        private delegate void CB_AdsManager_int_string(int p0, string p1);
        private delegate void CB_AdsManager_void();
        private delegate void CB_AdsManager_string(string p0);

        // >> Ads Methods
        /** show banner ad (supported by AdMob, FAN) with specify location and position, anchor point
      * <p>
      * when location is not empty & there are no suitable location in some provider it will request banner ad from default location
      * <p>
      * anchor point list
      * <p>
      * TOP_LEFT = 0
      * <p>
      * TOP_RIGHT = 1
      * <p>
      * TOP_CENTER = 2
      * <p>
      * BOTTOM_CENTER = 3
      * <p>
      * BOTTOM_LEFT = 4
      * <p>
      * BOTTOM_RIGHT = 5
      * <p>
      * default value: TOP_LEFT
      * <p>
      * @param location the location of ad (AdMob, Fan)
      * @param pos_x the x-axis of position (AdMob, Fan)
      * @param pos_y the y-axis of position (AdMob, Fan)
      * @param ANCHOR_POINT the anchor point of ad (AdMob, Fan)
      * <p>
      * @return status of the request : SUCCESS, LIB_NOT_INITIALIZED, LIB_ALREADY_INITIALIZED, TYPE_NOT_SUPPORTED, JSON_PARSE_FAIL, FAIL_TO_GET_INSTANCE, LIBRARY_IS_BUSY, MISSED_CONFIGURATION, EMPTY_LOCATION, EMPTY_PLACEMENT_ID
      */
        public static AdsResult ShowBanner(string location, int pos_x, int pos_y, AdsAlign anchor)
        {
            // The anchor value is the AdsAlign position, for example BOTTOM_CENTER is sent as 3.
            return (AdsResult) TELTENO_AdsManager_ShowBanner(location, pos_x, pos_y, (int) anchor);
        }

        /** change position and anchor of Banner ad (supported by AdMob, FAN) without location
      * <p>
      * anchor point list
      * <p>
      * TOP_LEFT = 0
      * <p>
      * TOP_RIGHT = 1
      * <p>
      * TOP_CENTER = 2
      * <p>
      * BOTTOM_CENTER = 3
      * <p>
      * BOTTOM_LEFT = 4
      * <p>
      * BOTTOM_RIGHT = 5
      * <p>
      * default value: TOP_LEFT
      * <p>
      * @param pos_x the x-axis of position (AdMob, Fan)
      * @param pos_y the y-axis of position (AdMob, Fan)
      * @param ANCHOR_POINT the anchor point of ad (AdMob, Fan)
      * <p>
      * @return status of the request : SUCCESS, LIB_NOT_INITIALIZED, TYPE_NOT_SUPPORTED, FAIL_TO_GET_INSTANCE, EMPTY_LOCATION, EMPTY_PLACEMENT_ID
      */
        public static AdsResult ChangeBannerPosition(int pos_x, int pos_y, AdsAlign anchor)
        {
            return (AdsResult) TELTENO_AdsManager_ChangeBannerPosition(pos_x, pos_y, (int) anchor);
        }

        /** show native ad (supported by FAN) with specify location and size, anchor point
      * <p>
      * when location is not empty and there are no suitable location it will request native ad from default location
      * <p>
      * @param location the location of ads
      * @param pos_x the x-axis of position
      * @param pos_y the y-axis of position
      * @param size_x the width of ad
      * @param size_y the height of ad
      * @param renderWidth the width of layout
      * @param renderHeight the height of layout
      * <p>
      * @return status of the request : SUCCESS, LIB_NOT_INITIALIZED, LIB_ALREADY_INITIALIZED, TYPE_NOT_SUPPORTED, JSON_PARSE_FAIL, FAIL_TO_GET_INSTANCE, LIBRARY_IS_BUSY, MISSED_CONFIGURATION, EMPTY_LOCATION, EMPTY_PLACEMENT_ID
      */

        public static AdsResult ShowNativeAds(string location, uint pos_x, uint pos_y, uint size_x,
            uint size_y, int renderWidth, int renderHeight, string layoutName)
        {
            // The position and size are unsigned, while the render size is signed, to match the
            // native prototype. Changing either type breaks the marshalled call.
            return (AdsResult) TELTENO_AdsManager_ShowNativeAds(location, pos_x, pos_y, size_x, size_y, renderWidth,
                renderHeight, layoutName);
        }

        /** change position (supported by FAN) and anchor of Native ad without location
      * <p>
      * @param pos_x the x-axis of position
      * @param pos_y the y-axis of position
      * @param size_x the width of ad
      * @param size_y the height of ad
      * @param renderWidth the width of layout
      * @param renderHeight the height of layout
      * <p>
      * @return status of the request : SUCCESS, LIB_NOT_INITIALIZED, TYPE_NOT_SUPPORTED, FAIL_TO_GET_INSTANCE, EMPTY_LOCATION, EMPTY_PLACEMENT_ID
      */
        public static AdsResult ChangeNativePosition(uint pos_x, uint pos_y, uint size_x, uint size_y, int renderWidth,
            int renderHeight)
        {
            return (AdsResult) TELTENO_AdsManager_ChangeNativePosition(pos_x, pos_y, size_x, size_y, renderWidth,
                renderHeight);
        }

        /** show Interstitial ad (supported by AdMob, FAN) with specify location
      * <p>
      * when location is not empty and there are no suitable location in some provider it will request interstitial ad from default location
      * <p>
      * @param location the location of ads (AdMob, FAN)
      * <p>
      * @return status of the request : SUCCESS, LIB_NOT_INITIALIZED, LIB_ALREADY_INITIALIZED, TYPE_NOT_SUPPORTED, JSON_PARSE_FAIL, FAIL_TO_GET_INSTANCE, LIBRARY_IS_BUSY, MISSED_CONFIGURATION, EMPTY_LOCATION, EMPTY_PLACEMENT_ID
      */
        public static AdsResult ShowInterstitial(string location)
        {
            return (AdsResult) TELTENO_AdsManager_ShowInterstitial(location);
        }

        /** show incentivized ad (supported by AdMob, FAN, Glads Ad Mediation Platform, UnityAds) with specify location
      * <p>
      * when location is not empty and there are no suitable location in some provider it will request incentivized ad from default location
      * <p>
      * when waitForDelivery is false : then the ad will display and close immediately, config on server-side reward WILL be sent to User immediately
      * <p>
      * when waitForDelivery is true : then the ad will only close when userclose it, config on server-side reward WILL NOT be sent to User if user close ad in the middle
      * <p>
      * @param location the location of ads (AdMob, FAN, Glads Ad Mediation Platform, Unity Ads)
      * @param waitForDelivery to check waiting for delivery reward (AdBreaks)
      * <p>
      * @return status of the request : SUCCESS, LIB_NOT_INITIALIZED, LIB_ALREADY_INITIALIZED, TYPE_NOT_SUPPORTED, JSON_PARSE_FAIL, FAIL_TO_GET_INSTANCE, LIBRARY_IS_BUSY, MISSED_CONFIGURATION, EMPTY_LOCATION, EMPTY_PLACEMENT_ID
      */
        public static AdsResult ShowIncentivized(string location, bool waitForDelivery)
        {
            // The bool is marshalled with the default bool rules for this prototype. Keep the
            // native parameter type in step with those rules.
            return (AdsResult) TELTENO_AdsManager_ShowIncentivized(location, waitForDelivery);
        }

        /** hide manually ad by ad type (AdMob, FAN)
          * <p>
          * ad type list
          * <p>
          * BANNER = 0
          * <p>
          * INTERSTITIAL = 1
          * <p>
          * NATIVE = 2
          * <p>
          * INCENTIVISED = 3
          * <p>
          * @param adType adType (AdMob, FAN, etc..)
          * <p>
          * @return status of the request : SUCCESS, LIB_NOT_INITIALIZED, TYPE_NOT_SUPPORTED, FAIL_TO_GET_INSTANCE, EMPTY_LOCATION, EMPTY_PLACEMENT_ID
          */
        public static AdsResult HideAd(AdType adType)
        {
            // The ad type is sent by enum position, for example INTERSTITIAL is sent as 1.
            return (AdsResult) TELTENO_AdsManager_HideAd((int) adType);
        }

        /** can check yourself that ad is ready or not
     * <p>
     * ad type list
     * <p>
     * BANNER = 0
     * <p>
     * INTERSTITIAL = 1
     * <p>
     * NATIVE = 2
     * <p>
     * INCENTIVISED = 3
     * <p>
     * @param adType the type of ads (AdMob, FAN, Unity, etc..)
     * <p>
     * @param location the location of ads (AdMob, FAN, Unity, etc..)
     * <p>
     * @return status of the request
     */
        public static AdsResult CheckAdAvailable(AdType adType, string location)
        {
            // The return value only reports whether the request was accepted. The availability
            // result arrives later through OnAdCheckAdAvailable.
            return (AdsResult) TELTENO_AdsManager_CheckAdAvailable((int) adType, location);
        }

        /** Set birthday (AdMob, FAN)
      * <p>
      * @param yearOfBirth the year of user birth (1901 - 2099)
      * @param monthOfBirth the month of user birth (1 - 12)
      * @param dayOfBirth the day of user birth (according to month)
      */
        public static void SetBirthday(int yearOfBirth, int monthOfBirth, int dayOfBirth)
        {
            // The values are passed through without validation. Keep the year, month and day
            // within the documented ranges.
            TELTENO_AdsManager_SetBirthday(yearOfBirth, monthOfBirth, dayOfBirth);
        }

        /** Set gender (AdMob, FAN)
      * <p>
      * anchor point list
      * <p>
      * UNKNOWN = 0
      * <p>
      * MALE = 1
      * <p>
      * FEMALE = 2
      * <p>
      * @param gender the gender
      */
        public static void SetGender(Gender gender)
        {
            TELTENO_AdsManager_SetGender((int) gender);
        }


        /** Set coppa (AdMob, FAN)
      * <p>
      * @param isCoppa true or false
      */
        public static void SetCoppa(bool isCoppa)
        {
            // The native side expects an int flag, so true is sent as 1 and false as 0.
            TELTENO_AdsManager_SetCoppa(isCoppa ? 1 : 0);
        }

        /** convert value of dp to variation of current resolution
      * <p>
      * @param dp the value want to convert
      * <p>
      * @return value of current resolution
      */
        public static int DipToPx(int dp)
        {
            return TELTENO_AdsManager_DipToPx(dp);
        }

        /**
     * return the size of ad banner
     * @param size_x addr of return value
     * @param size_y addr of return value
     *
     * @return status of the request : SUCCESS, LIB_NOT_INITIALIZED, TYPE_NOT_SUPPORTED, FAIL_TO_GET_INSTANCE
     */
        public static AdsResult GetBannerSize(ref int size_x, ref int size_y)
        {
            return (AdsResult) TELTENO_AdsManager_GetBannerSize(ref size_x, ref size_y);
        }

        /** register a listener to listen the callback event for ad life cycle */
        public static void RegisterAdListener(IAdsListener listener)
        {
            // The listener must not be null. HashSet accepts null, but dispatching any event would
            // then throw NullReferenceException while the lock is held.
            lock (s_lock)
            {
                s_listeners.Add(listener);
            }
        }

        /** unregister a listener to listen the callback event for ad life cycle */
        public static void UnregisterAdListener(IAdsListener listener)
        {
            lock (s_lock)
            {
                // Removing a listener that was never registered does nothing and raises no error.
                s_listeners.Remove(listener);
            }
        }
    }
}
