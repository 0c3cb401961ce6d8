/*
 * Bridges the native ad manager and the game, and also holds the wrapper's shared configuration,
 * version strings and state fields used by other parts of the class. Start_Ads registers the
 * wrapper as the ad listener and creates the location-status dictionary, the event queue and the
 * reward queue that the show, check and callback methods depend on. Native listener callbacks do
 * not call game code directly: they enqueue event objects on responseData, and AdsUpdate drains
 * that queue in arrival order whenever it runs. Incentivised-ad availability is tracked per
 * location string in ivAdsLocationsAvailable. TriggerIVPointcut accepts a new incentivised request
 * only while mCurrentRequest is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using UnityEngine;

using OnlineLibs;

namespace LoopFramework
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, OnlineLibs.AdsManager.IAdsListener
    {
        // ======================================================================================================= \\
        // Singleton Data
        // ======================================================================================================= \\
        #region Data.

        private GameConfig currentSetting;

        // ------------------------------------------------------------------------------------------------------- \\
        // Callbacks.
        // ------------------------------------------------------------------------------------------------------- \\
        #region Callbacks.

        private FullscreenAdOnScreenCallback fullscreenAdOnScreenHandlers = null;
        /// <summary>
        /// Like the other handler fields in this region, this is a multicast delegate that stays
        /// null until the first Register call adds a target with +=; removing the last target with
        /// -= sets it back to null.
        /// </summary>
        private FullscreenAdFinishCallback fullscreenAdFinishHandlers = null;

        private PauseUserMusicCallback pauseUserMusicHandlers = null;
        private ResumeUserMusicCallback resumeUserMusicHandlers = null;

        /// <summary>
        /// Listeners for incentivised-ad availability, combined and removed through
        /// RegisterIVAdsAvailableCallback and UnRegisterIVAdsAvailableCallback.
        /// </summary>
        private IVAdsAvailableCallback ivAdsAvailableHandlers = null;

        #endregion

        // ------------------------------------------------------------------------------------------------------- \\
        // Methods.
        // ------------------------------------------------------------------------------------------------------- \\
        #region Methods.


        private NativeAdsSize nativeAdsSize;
        /// <summary>
        /// Availability per incentivised-ad location string. GetIVPointcutStatus adds a missing key
        /// as NOT_AVAILABLE, while IsIVAdsAvailable only reads, so a query for an unknown location
        /// leaves the dictionary unchanged.
        /// </summary>
        private Dictionary<string, IV_AD_LOCATION_STATUS> ivAdsLocationsAvailable;

        /// <summary>
        /// First-in, first-out store of rewards: AddPendingReward appends at the back and
        /// GetPendingReward removes from the front, so rewards come out in the order they were
        /// added.
        /// </summary>
        private Queue<RewardInfo> mPendingRewardQueue;

        /// <summary>
        /// Read by IsAdsOnScreen; false until something sets it.
        /// </summary>
        private bool isAdsOnScreen;

        /// <summary>
        /// Holds every kind of ad event as a BaseCallback. Listener callbacks and the
        /// immediate-failure path of CheckIncentivesedAdsAvailable fill it, and only AdsUpdate
        /// empties it, so events reach game code one frame step after the native side reports them.
        /// </summary>
        private Queue<BaseCallback> responseData;
        /// <summary>
        /// A non-null value marks an incentivised request as in flight. While it is set,
        /// TriggerIVPointcut rejects any new request through that request's own onAdError.
        /// </summary>
        protected AdsIvPointcutRequest mCurrentRequest;
        /// <summary>
        /// When non-null, OnIncentivizedAdReward queues IvRewardDeliveryCheck instead of IvReward,
        /// so this field selects which reward event the game receives.
        /// </summary>
        private AdsIvWaitingDeliveryCheck mWaitingDeliveryCheck;

        /// <summary>
        /// Seconds left before a finished full-screen ad counts as really gone. OnAdFinished sets
        /// it to 0.5, and AdsUpdate subtracts frame time only while it is above zero, so it may end
        /// slightly below zero.
        /// </summary>
        private float adsFinishedCountdownTime;

        // ------------------------------------------------------------------------------------------------------- \\

        private static OnlineLibsOrientationHelper m_orientationHelper;

        #endregion
        #endregion
        // ======================================================================================================= \\

        private string gameCampaign = string.Empty;

        #region AYCE
        private const string AYCE_KEY = "AYCE_KEY_PLACEHOLDER";
        private const string AYCE_SUB_CLIENT_ID = "SUB-CLIENT-ID";
        private const string AYCE_IGP_CODE = "GAME-IGP-CODE";
        private const string AYCE_VERSION = "MIDlet-Version";
        private const string AYCE_PID = "GAME-PRODUCT-ID";
        private const string AYCE_GGI = "GAME-GGI";
        private const string AYCE_GAME_CLIENT_ID = "GAME-CLIENT-ID";
        private const string AYCE_GAME_OPERATOR = "GAME-OPERATOR";
        private const string FACEBOOK_PAGE = "FACEBOOK-PAGE";
        private const string DRM_TYPE = "DRM-TYPE";
        private AYCE_Data ayceData;

        private bool isUseAYCE;
        #endregion
        #region CRM
        private const float CHECK_INTERNET_INTERVAL_SEC = 30f;

        private Timer s_brideCheckInternetStatusTimer;
        private bool s_isNeedCallConnectToFedCallback = false;

        private int s_connectToFedStatus;

        private bool m_isCRMInitialized = false;

        private bool s_isConfigRefreshed;

        private bool m_isLoadedPointcuts = false;
        private LoopWrapper.PointcutsList m_pointcutsData = null;
        private List<string> m_pointcutStringList = null;

        private Queue<CRMEvent> m_CRMEventQueue = null;

#endregion

        private const string DC_CACHE_KEY = "Datacenter";

        /// <summary>
        /// The bridge status is stored as a plain int cast from the enum, and it starts at INITIAL.
        /// </summary>
        private int s_bridgeStatus = (int)BRIDGE_STATUS.INITIAL;

        private bool s_bridgeInitialized;

        private Timer s_brideInitRetryTimer;

        private bool s_isGaiaInit = false;
        private bool s_isIapInit = false;
        private bool s_isFacebookInit = false;
        private bool s_isHestiaInit = false;
        private bool s_isAnubisInit = false;
        private bool s_isSaveGameInit = false;
        private bool s_isSaveGameCloudInit = false;
        private bool s_isOnlineFrameworkInit = false;

        private string m_credential;
        private string m_accessToken;

        private INTERNET_STATUS internetStatus;

        private InternetStatusCallback internetStatusHandler;
        private InitLibsStatusCallback initLibsStatusHandler;
        private Action<int> m_connectToFedHandler;

        /// <summary>
        /// Starts at zero, so any time corrected by this offset equals the local time until a new
        /// offset is stored.
        /// </summary>
        private System.TimeSpan offsetServerTime = TimeSpan.Zero;

        private bool m_isRequestStoragePermission;

        private Action<bool> m_userMusicStatusHandler;
        /// <summary>
        /// Created at declaration instead of in a Start method, so events can be queued on it as
        /// soon as the wrapper exists.
        /// </summary>
        private Queue<UserMusicStatusChangedEvent> mUserMusicStatusChangedEventQueue = new Queue<UserMusicStatusChangedEvent>();

        #region Gaia
        private Action<string> gameConfigCallback;
        private Action<int, string> gameGetAssetURLCallback;
        private int gaiaResponseGetAssetURL;
        private bool hasResponseGetAssetURL;
        private string responseGetAssetURL = string.Empty;
        private ACTION_RESULT gameCampaignStatus = ACTION_RESULT.NOT_STARTED;
        private Action<bool, DateTime> m_serverTimeCallback;
        /// <summary>
        /// Also created at declaration, so Gaia init events can be queued before any start-up
        /// routine runs.
        /// </summary>
        private Queue<GaiaInitEvent> mGaiaEventQueue = new Queue<GaiaInitEvent>();
        private float timeWaitSendAgeToGaia = 30f;
        #endregion

        #region IAP
        private OnlineLibs.IAP.Item[] m_items;
        private OfflineItem[] m_offlineItemData;
        #endregion

        #region Leaderboard
        private const int MAX_ENTRY_AMOUNT = 100;
        private const int OFFSET = 0;
        private const bool CENTER_AROUND_USER = true;

        private static LeaderboardList s_leaderboards;
        private static IntPtr[] s_leaderboardCallbackPtr;
        private GetLeaderboardCallback m_getLeaderboardCallbackHandler;
        private string mLeaderboardName;
        private bool mIsAscendent;
        private Queue<LeaderboardResonseItem> mLeaderboardResonseQueue = new Queue<LeaderboardResonseItem>();
        private string mReplaceScoreIf = string.Empty;
        private string mExpirationDate = string.Empty;
        private string mExpirationDuration = string.Empty;
        #endregion

        #region Push notification
        private const string DID_ONLINE_PN_REGISTER_KEY = "didOnlinePNRegister";
        private const int REGISTERRED = 1;
        private const int UNREGISTERRED = 0;
        private const string DID_PN_ASK_PERMISSION = "didPNAskPermission";
        private const int PN_PERMISSION_ASKED = 1;
        private const int PN_PERMISSION_NOT_ASKED = 0;
        private string soundPath = "wgamepn";
        #endregion

        #region Social
        private FacebookUserInfo _facebookUserInfo;
        private bool isFacebookLoggedIn;
        private bool _shouldImportFriend;
        private Queue<SocialEvent> _queuedSocialEvents;
        private bool _isLoggingOut;
        private SocialEvent _pendingRequest;
        private FacebookPostContent m_postContent;

        private Action<bool, string> facebookLoginStatusHandler;
        private Action<bool> facebookPostToWallResultHandler;
        private Action<bool, string> facebookUserAvatarResultHandler;
        private Action<bool, string> facebookUserNameResultHandler;
        private Action<bool, string> facebookUserIdResultHandler;
        private Action<string> facebookAccessTokenResultHandler;
        private Action<bool> facebookLoginGaiaHandler;

        private telteno.SNS _supportedSNS;

        private Action<SocialResultCode, bool, string> gameServiceLogInHandler;
        private Action<SocialResultCode, string, string> gameServiceUserIdResultHandler;
        private Action<SocialResultCode, string> gameServiceGetAccessTokenResultHandler;
        private Action<SocialResultCode> gameServicePostLeaderboardScoreResultHandler;
        private Action<SocialResultCode> gameServiceShowLeaderboardResultHandler;
        private Action<SocialResultCode> gameServicePostAchievementResultHandler;
        private Action<SocialResultCode> gameServiceChangeAchievementResultHandler;
        private Action<SocialResultCode> gameServiceResetAchievementsResultHandler;
        private Action<SocialResultCode> gameServiceShowAllAchievementsResultHandler;
        #endregion

        #region Profile
        private Profile profile = default(Profile);
        /// <summary>
        /// The default file name for the saved profile; it can be reassigned because it is not
        /// const.
        /// </summary>
        private string profileFileName = "UserProfile.dat";
        #endregion

        #region public API
        public static string GetLoopFrameworkVersion()
        {
        // Returns a fixed literal that never depends on runtime state.
        return "5.0.0.7201";
        }

        public static string GetLibrariesRevision()
        {
        // Every entry is a "name:number" line ending in a newline, including the last one. A
        // caller that splits on '\n' therefore gets one empty string at the end, for example 29
        // entries plus one empty element.
        return "AndroidFramework:19274\n" +
        "OnlineFramework:56503\n" +
        "OnlineLibsUtils:56959\n" +
        "CELib:56459\n" +
        "GLSocialLib:58485\n" +
        "RapidJSON:47466\n" +
        "IGPLib:57311\n" +
        "Windows8CorePackage:2896\n" +
        "AdsManager:57378\n" +
        "iOSCorePackage:52074\n" +
        "IGBLib:57368\n" +
        "GLAdsV2:57333\n" +
        "Gaia:56497\n" +
        "CRM:56493\n" +
        "boost/boost:324\n" +
        "SaveGameLib:56068\n" +
        "Zlib:49234\n" +
        "Openssl:49263\n" +
        "Jsoncpp:47457\n" +
        "GLOTv3:60105\n" +
        "LiveLogger:56076\n" +
        "tvOSCorePackage:49290\n" +
        "IAP:57064\n" +
        "ChatLibv2:56888\n" +
        "PopupsLib:57218\n" +
        "OfflineItemsV2:56955\n" +
        "glwebtools:47451\n" +
        "AnubisLib:54153\n" +
        "Curl:52520\n";
        }

        /// <summary>
        /// Keeps a reference to the config passed in without copying it, so later changes to that
        /// object show through GetLoopConfig and GetJSONLoopConfig.
        /// </summary>
        [LoopDummyMethodInfoAttribute( IsHidden = true )]
        public void SetLoopSetting( GameConfig currentSetting )
        {
        this.currentSetting = currentSetting;
        }
        [LoopDummyMethodInfoAttribute( IsHidden = true )]
        public GameConfig GetLoopConfig()
        {
        // Returns null until SetLoopSetting has been called.
        return currentSetting;
        }
        [LoopDummyMethodInfoAttribute( IsHidden = true )]
        public string GetJSONLoopConfig()
        {
        // Serialises the current config with Unity's JsonUtility, which writes the fields that
        // Unity can serialise from the object stored by SetLoopSetting.
        return UnityEngine.JsonUtility.ToJson( currentSetting );
        }
        [LoopDummyMethodInfoAttribute( IsHidden = true )]
        public bool ShouldShowAgeGate()
        {
        // True when the COPPA flow is either SHOW_AGEGATE or BLOCKED, and false for any other
        // flow. GetCoppaFlow is called once for each comparison.
        return ( ( Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.SHOW_AGEGATE ) || ( Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.BLOCKED ) );
        }

       

        #endregion

        #region Ads API

        /// <summary>
        /// Must run before the show, check, reward and update methods, since they dereference the
        /// dictionary, the size object and the queues created here.
        /// </summary>
        private void Start_Ads()
        {
            // Registering AdsHelper to be notified by native code.
            Utility.Log("[LoopFramework.AdsHelper] Start, register listener");
            OnlineLibs.AdsManager.RegisterAdListener(this);

            ivAdsLocationsAvailable = new Dictionary<string, IV_AD_LOCATION_STATUS>();
            nativeAdsSize = new NativeAdsSize();
            // Default native-ad area in the same argument order that SetNativeAdsSize uses: origin
            // 0,0, width 50 and height 10, on a 100-by-100 percentage scale.
            nativeAdsSize.UpdateSize(0, 0, 50, 10, 100, 100);

            // A fresh queue discards any events left from an earlier call.
            this.responseData = new Queue<BaseCallback>();
            this.mPendingRewardQueue = new Queue<RewardInfo>();

            // Clears any countdown left from a previous ad.
            this.adsFinishedCountdownTime = 0;
        }

        /// <summary>
        /// Converts a pixel rectangle into whole percentages of the current screen, rounding up,
        /// and keeps the fixed 100-by-100 scale.
        /// </summary>
        public void SetNativeAdsSize(float x, float y, float width, float height)
        {
            // Before Start_Ads the size object is null, so the call does nothing.
            if (this.nativeAdsSize != null)
            {
                // For example, on a 1080-pixel-wide screen x = 540 becomes ceil(50.0) = 50, and
                // width = 100 becomes ceil(9.26) = 10, so a small width still keeps at least one
                // percent.
                uint iX = (uint)Mathf.CeilToInt(x / Screen.width * 100);
                uint iY = (uint)Mathf.CeilToInt(y / Screen.height * 100);
                uint iWidth = (uint)Mathf.CeilToInt(width / Screen.width * 100);
                uint iHeight = (uint)Mathf.CeilToInt(height / Screen.height * 100);

                this.nativeAdsSize.UpdateSize(iX, iY, iWidth, iHeight, 100, 100);
            }
        }

        [LoopDummyMethodInfoAttribute( DummyBody = "return false;" )]
        public bool IsAdsOnScreen()
        {
            return this.isAdsOnScreen;
        }

        // Show Ads.
        [LoopDummyMethodInfoAttribute( DummyArgs = "ref int size_x, ref int size_y" )]
        public void GetBannerSize(ref int size_x, ref int size_y)
        {
            // Passes the reference arguments straight through, so the sizes the ad manager writes
            // reach the caller.
            AdsManager.GetBannerSize(ref size_x, ref size_y);
        }

        [LoopDummyMethodInfoAttribute( DummyArgs = "ref int size_x, ref int size_y, int renderWidth, int renderHeight" )]
        public void GetGLAdsBannerSize(ref int size_x, ref int size_y, int renderWidth, int renderHeight)
        {
            // Same pass-through as GetBannerSize, but through GLAds with the caller's render width
            // and height.
            GLAds.GetBannerSize(ref size_x, ref size_y, renderWidth, renderHeight);
        }

        public void ShowBanner(string jsondata)
        {
            Utility.Log("[LoopFramework.AdsHelper] ShowBanner");

            // A null result means the JSON could not be parsed or had no location, and then no
            // banner is requested.
            string loc = GetAdsLocation(jsondata);
            if (loc != null)
            {
                // Showing banner at the bottom
                AdsManager.ShowBanner(loc, 0, 0, AdsManager.AdsAlign.BOTTOM_CENTER);
            }
        }

        public void ShowInterstitial(string jsondata)
        {
            Utility.Log("[LoopFramework.AdsHelper] ShowInterstitial");

            // Uses the same location parsing as ShowBanner, so bad JSON quietly skips the
            // interstitial.
            string loc = GetAdsLocation(jsondata);
            if (loc != null)
            {
                // Showing interstitial
                AdsManager.ShowInterstitial(loc);
            }
        }

        public void CheckIncentivesedAdsAvailable(string jsondata)
        {
            Utility.Log("[LoopFramework.AdsHelper] CheckIncentivesedAdsAvailable");

            string loc = GetAdsLocation(jsondata);
            if (loc != null)
            {
                // Blocks a second check for a location that already has one pending, so repeated
                // calls cannot send duplicate requests before OnAdCheckAdAvailable answers.
                if (this.GetIVPointcutStatus(loc) != IV_AD_LOCATION_STATUS.IS_CHECKING)
                {
                    //IAdsListener.OnAdCheckAdAvailable will response the result of the checking
                    this.UpdateIVPointcutStatus(loc, IV_AD_LOCATION_STATUS.IS_CHECKING);
                    // On success the answer comes later through OnAdCheckAdAvailable, which sets
                    // the status and queues the event.
                    OnlineLibs.AdsManager.AdsResult ret = AdsManager.CheckAdAvailable(AdsManager.AdType.INCENTIVISED, loc);
                    // When the request cannot even start, no callback will follow, so this branch
                    // resets the status and queues a NOT_AVAILABLE event itself. The caller still
                    // gets exactly one answer and the location stops being marked as checking.
                    if (ret != AdsManager.AdsResult.SUCCESS)
                    {
                        this.UpdateIVPointcutStatus(loc, IV_AD_LOCATION_STATUS.NOT_AVAILABLE);
                        responseData.Enqueue(new AdsIvAvailableEvent(AdsManager.AvailabilityStatus.NOT_AVAILABLE, loc));
                    }
                }
            }
        }

        private LoopWrapper.IV_AD_LOCATION_STATUS GetIVPointcutStatus(string location)
        {
            // A location seen for the first time is registered as NOT_AVAILABLE, so the caller
            // always gets a defined value instead of a missing-key exception.
            if (!this.ivAdsLocationsAvailable.ContainsKey(location))
            {
                this.ivAdsLocationsAvailable.Add(location, IV_AD_LOCATION_STATUS.NOT_AVAILABLE);
            }

            return this.ivAdsLocationsAvailable[location];
        }

        private void UpdateIVPointcutStatus(string location, IV_AD_LOCATION_STATUS status)
        {
            Utility.Log("[LoopFramework.AdsHelper] Update location : " + location + " with status : " + status);
            // Inserts or overwrites the entry, so status updates work for locations that were
            // never checked, such as those reported by OnAdError.
            if (this.ivAdsLocationsAvailable.ContainsKey(location))
            {
                this.ivAdsLocationsAvailable[location] = status;
            }
            else
            {
                this.ivAdsLocationsAvailable.Add(location, status);
            }
        }

        [LoopDummyMethodInfoAttribute( DummyBody = "return false;" )]
        public bool IsIVAdsAvailable(string location)
        {
            // An unknown location reads as unavailable without being added to the dictionary.
            bool retVal = false;
            if (this.ivAdsLocationsAvailable.ContainsKey(location))
            {
                // Only AVAILABLE counts. IS_CHECKING and NOT_AVAILABLE both return false.
                retVal = (this.ivAdsLocationsAvailable[location] == IV_AD_LOCATION_STATUS.AVAILABLE);
            }

            return retVal;
        }

        /// <summary>
        /// Shows one incentivised ad for the request's pointcut. Each failure path reports through
        /// the request's onAdError, which is skipped when that handler is null.
        /// </summary>
        [LoopDummyMethodInfoAttribute( DummyBody = "if (req.onAdError != null) req.onAdError();", DummyArgs = "AdsIvPointcutRequest req" )]
        public void TriggerIVPointcut(AdsIvPointcutRequest request)
        {
            string loc = request.pointcutName;
            bool isWaitingDelivery = request.waitingForDelivery;

            Utility.Log("[LoopFramework.AdsHelper] ShowIncentivized location=" + loc);
            // Only one request can be active at a time; a request arriving while another is stored
            // goes to the else branch.
            if (this.mCurrentRequest == null)
            {
                // The request is stored before the ad is shown, so callbacks raised during
                // ShowIncentivized already see it. This method does not clear it on success.
                this.mCurrentRequest = request;

                // Show incentivised ad
                AdsManager.AdsResult ret = AdsManager.ShowIncentivized(loc, isWaitingDelivery);
                // A failed start means no ad callbacks will follow, so the error is reported right
                // away.
                if (ret != AdsManager.AdsResult.SUCCESS)
                {
                    Utility.Log("[LoopFramework.AdsHelper] ShowIncentivized Invoked Error=" + ret);
                    if (this.mCurrentRequest.onAdError != null)
                        this.mCurrentRequest.onAdError();

                    // Hands the failed request to OnIvAdsRequestDone after the error handler has
                    // run.
                    this.OnIvAdsRequestDone();
                }
            }
            else
            {
                // The rejected request is never stored, so the one already in flight is left
                // untouched.
                if (request.onAdError != null)
                    request.onAdError();
            }
        }

        public void ShowNativeAds(string jsondata)
        {
            Utility.Log("[LoopFramework.AdsHelper] ShowNativeAds");

            // The stored size object supplies position and dimensions, either the Start_Ads
            // default or the last SetNativeAdsSize values.
            string loc = GetAdsLocation(jsondata);
            if (loc != null)
            {
                // Showing native ad
                AdsManager.ShowNativeAds(loc, this.nativeAdsSize.X, this.nativeAdsSize.Y, this.nativeAdsSize.Size_X, this.nativeAdsSize.Size_Y,
                    this.nativeAdsSize.Width, this.nativeAdsSize.Height, "ignored");
            }
        }

        public void HandleBackPressed()
        {
            // Forwards the back-button press to GLAds.
            GLAds.OnBackPressed();
        }

        #region private methods
        /// <summary>
        /// Returns the ads_location field of the JSON, or null when parsing throws, the result is
        /// null, or the field is null or empty.
        /// </summary>
        private string GetAdsLocation(string jsondata)
        {
            CrmJsonAdsData crmData;
            try
            {
                // For example, {"ads_location":"menu"} yields "menu", while {"other":1} parses but
                // leaves the field empty, so the method returns null.
                crmData = JsonUtility.FromJson<CrmJsonAdsData>(jsondata);
            }
            catch (Exception e)
            {
                Utility.Log("[LoopFramework.AdsHelper] GetAdsLocation can't parse jsondata");
                Utility.Log("[LoopFramework.AdsHelper] GetAdsLocation Exception = " + e.ToString());
                // Parse errors are logged and turned into null instead of being thrown, so callers
                // only need the null check.
                return null;
            }

            string loc = crmData != null ? crmData.ads_location : null;
            if (!String.IsNullOrEmpty(loc))
            {
                Utility.Log("[LoopFramework.AdsHelper] GetAdsLocation " + loc);
                return loc;
            }
            Utility.Log("[LoopFramework.AdsHelper] GetAdsLocation parse ads location failed");
            return null;
        }
        #endregion


        // Hide Ads.
        public void HideBanner()
        {
            Utility.Log("[LoopFramework.AdsHelper] HideBanner");
            // Each hide call names one ad type; HideAllAds below issues one call for each of the
            // four types.
            AdsManager.HideAd(AdsManager.AdType.BANNER);
        }

        public void HideNative()
        {
            AdsManager.HideAd(AdsManager.AdType.NATIVE);
        }

        public void HideInterstitial()
        {
            AdsManager.HideAd(AdsManager.AdType.INTERSTITIAL);
        }

        public void HideAllAds()
        {
            Utility.Log("[LoopFramework.AdsHelper] HideAllAds");
            AdsManager.HideAd(AdsManager.AdType.BANNER);
            AdsManager.HideAd(AdsManager.AdType.NATIVE);
            AdsManager.HideAd(AdsManager.AdType.INCENTIVISED);
            AdsManager.HideAd(AdsManager.AdType.INTERSTITIAL);
        }

        // Callback
        // full screen ad on screen
        public void RegisterFullScreenAdOnScreenCallback(FullscreenAdOnScreenCallback callback)
        {
            // Adding the same callback twice registers it twice, so it runs twice per event until
            // it is removed twice.
            this.fullscreenAdOnScreenHandlers += callback;
        }

        public void UnRegisterFullScreenAdOnScreenCallback(FullscreenAdOnScreenCallback callback)
        {
            // Removing a callback that was never added leaves the handler list unchanged.
            this.fullscreenAdOnScreenHandlers -= callback;
        }

        // full screen ad finish
        public void RegisterFullScreenAdFinishCallback(FullscreenAdFinishCallback callback)
        {
            this.fullscreenAdFinishHandlers += callback;
        }

        public void UnRegisterFullScreenAdFinishCallback(FullscreenAdFinishCallback callback)
        {
            this.fullscreenAdFinishHandlers -= callback;
        }

        // pause user music
        public void RegisterPauseUserMusicCallback(PauseUserMusicCallback callback)
        {
            this.pauseUserMusicHandlers += callback;
        }

        public void UnRegisterPauseUserMusicCallback(PauseUserMusicCallback callback)
        {
            this.pauseUserMusicHandlers -= callback;
        }

        // resume user music
        public void RegisterResumeUserMusicCallback(ResumeUserMusicCallback callback)
        {
            this.resumeUserMusicHandlers += callback;
        }

        public void UnRegisterResumeUserMusicCallback(ResumeUserMusicCallback callback)
        {
            this.resumeUserMusicHandlers -= callback;
        }

        // IV Ads Available notification
        public void RegisterIVAdsAvailableCallback(IVAdsAvailableCallback callback)
        {
            this.ivAdsAvailableHandlers += callback;
        }

        public void UnRegisterIVAdsAvailableCallback(IVAdsAvailableCallback callback)
        {
            this.ivAdsAvailableHandlers -= callback;
        }

        // implement IAdsListener
        public void OnAdLoaded(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdLoaded adType:" + adType + " adProvider:" + adProvider + "  location:" + location);

            // Every loaded ad raises AdsLoaded. An incentivised ad also raises IvLoaded after it,
            // so listeners for that type see two events in that order.
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsLoaded, false));
            if (adType == AdsManager.AdType.INCENTIVISED)
            {
                responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.IvLoaded, false));
            }
        }

        public void OnAdView(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdView adType:" + adType + " adProvider:" + adProvider + "  location:" + location);

            // Every type other than banner and native counts as full screen, so interstitial and
            // incentivised views both raise AdsFullScreenShow.
            if ((adType != AdsManager.AdType.BANNER) && (adType != AdsManager.AdType.NATIVE))
            {
                responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsFullScreenShow, false));
            }

            // For an incentivised view, IvView is queued after AdsFullScreenShow.
            if (adType == AdsManager.AdType.INCENTIVISED)
            {
                responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.IvView, false));
            }
        }

        public void OnAdError(AdsManager.AdType adType, AdsManager.AdProvider adProvider, AdsManager.SdkResult errorCode, string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdError adType:" + adType + " adProvider:" + adProvider + " errorCode:" + errorCode + "  location:" + location);

            // Errors from other ad types are only logged and queue nothing.
            if (adType == AdsManager.AdType.INCENTIVISED)
            {
                // Marking the location NOT_AVAILABLE keeps IsIVAdsAvailable from reporting a
                // location whose ad just failed.
                this.UpdateIVPointcutStatus(location, IV_AD_LOCATION_STATUS.NOT_AVAILABLE);
                responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.IvError, false));
            }
        }

        public void OnAdClicked(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdClicked adType:" + adType + " adProvider:" + adProvider + "  location:" + location);
            // Every click is queued, whatever the ad type.
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsClick, false));
        }

        public void OnAdFinished(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdFinished adType:" + adType + " adProvider:" + adProvider + "  location:" + location);

            // start count down for ads real screen finish
            bool isNeedWaitingFrame = adProvider != AdsManager.AdProvider.GLADS;

            // Only interstitial and incentivised finishes queue events and start the countdown;
            // banner and native finishes are only logged.
            if ((adType == AdsManager.AdType.INCENTIVISED) || (adType == AdsManager.AdType.INTERSTITIAL))
            {
                // The waiting-frame flag is true for any provider except GLADS, so the hide event
                // tells the handler whether to wait for the screen to close.
                responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsFullScreenHide, isNeedWaitingFrame));
                if (adType == AdsManager.AdType.INCENTIVISED)
                {
                    // A finished incentivised ad is used up, so its location is reset to
                    // NOT_AVAILABLE until a new check succeeds, and IvFinish follows the hide
                    // event.
                    this.UpdateIVPointcutStatus(location, IV_AD_LOCATION_STATUS.NOT_AVAILABLE);
                    responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.IvFinish, false));
                }

                // for ads behind the splash screen, glads will send fullscreen hide after 0.15s,
                // but ads screen cannot finish right away, it will take really window event occur for finishing screen.
                // for waiting really screen finish, we will check countdown time which will be set by ads event after 0.5s.
                this.adsFinishedCountdownTime = 0.5f;
            }
        }

        public void OnAdRequest(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdRequest adType:" + adType + " adProvider:" + adProvider + "  location:" + location);
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsRequest, false));
        }

        public void OnAdChangeProvider(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdChangeProvider adType:" + adType + " adProvider:" + adProvider + "  location:" + location);
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsChangeProvider, false));
        }

        public void OnAdCheckAdAvailable(AdsManager.AdType adType, AdsManager.AvailabilityStatus status, string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdCheckAdAvailable adType:" + adType + " status:" + status + "  location:" + location);
            if (adType == AdsManager.AdType.INCENTIVISED)
            {
                // The cast maps the status by its underlying integer value, so each
                // AvailabilityStatus value becomes the IV_AD_LOCATION_STATUS value with the same
                // number.
                this.UpdateIVPointcutStatus(location, (LoopWrapper.IV_AD_LOCATION_STATUS)status);
                // Only incentivised checks update the status and queue a result; other ad types
                // are only logged.
                responseData.Enqueue(new AdsIvAvailableEvent(status, location));
            }
        }

        public void OnIncentivizedAdReward(AdsManager.AdType adType, AdsManager.AdProvider adProvider, bool rewardDelivered, uint rewardAmount, string rewardName, string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnIncentivizedAdReward adType:" + adType + " adProvider:" + adProvider + " rewardDelivered:" +
                rewardDelivered + " rewardAmount:" + rewardAmount + " rewardName:" + rewardName + " location:" + location);
            {
                // The reward amount is cast from uint to int when the event is built, and the
                // event type depends on whether a delivery check is pending.
                if (this.mWaitingDeliveryCheck != null)
                    responseData.Enqueue(new AdsIvRewardEvent(LoopWrapper.EAdsEventType.IvRewardDeliveryCheck, rewardDelivered, rewardName, (int)rewardAmount));
                else
                    responseData.Enqueue(new AdsIvRewardEvent(LoopWrapper.EAdsEventType.IvReward, rewardDelivered, rewardName, (int)rewardAmount));
            }

        }

        public void OnAdInGameRedirectTo(AdsManager.AdType adType, string destination)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdInGameRedirectTo adType:" + adType + " destination:" + destination);
            // Only the event kind is queued; the redirect destination is just logged.
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsRedirect, false));
        }

        public void OnAdHasResumedUserMusic()
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdHasResumedUserMusic");
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.ResumeMusic, false));
        }

        public void OnMRAIDBannerWillExpand(string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnMRAIDBannerWillExpand location:" + location);
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsMRAIDShow, false));
        }

        public void OnAdWillPauseUserMusic()
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdWillPauseUserMusic");
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.PauseMusic, false));
        }

        public void OnMRAIDBannerWasClosed(string location)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnMRAIDBannerWasClosed location:" + location);
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsMRAIDHide, false));
        }

        public void OnAdSendTraking(uint eventId, string jsonString)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdSendTraking eventId:" + eventId + " jsonString:" + jsonString);
            responseData.Enqueue(new AdsEvent(LoopWrapper.EAdsEventType.AdsSendTracking, false));
        }

        public void OnAdOrientaionLock(OnlineLibsOrientationHelper.Orientation orientationValue)
        {
            Utility.Log("[LoopFramework.AdsHelper] OnAdOrientaionLock orientationValue:" + orientationValue);
            // Queues an orientation event that carries the requested orientation, unlike the plain
            // AdsEvent entries.
            responseData.Enqueue(new AdsOrientationEvent(orientationValue));
        }

        [LoopDummyMethodInfoAttribute( DummyBody = "return null;" )]
        public RewardInfo GetPendingReward()
        {
            // Returns null when the queue is empty instead of throwing, so callers can poll until
            // they get null.
            if (this.mPendingRewardQueue.Count > 0)
            {
                return this.mPendingRewardQueue.Dequeue();
            }

            return null;
        }

        [LoopDummyMethodInfoAttribute( DummyBody = "Debug.Log(\"[LoopWrapper.AdsHelper] Add pending reward : \" + rewardName + \"x\" + amount);" )]
        public void AddPendingReward(string rewardName, int amount)
        {
            // Duplicate names are kept as separate entries, for example two "gem" x5 rewards come
            // out as two items.
            this.mPendingRewardQueue.Enqueue(new RewardInfo(rewardName, amount));
        }

        private void AdsUpdate()
        {
            // Drains everything queued so far in one call, in first-in, first-out order.
            while (this.responseData.Count > 0)
            {
                BaseCallback data = this.responseData.Dequeue();
                // Each dequeued entry is converted with as AdsEvent before it is handed to the
                // dispatcher.
                this._AdsEventCallbackUpdate(data as AdsEvent);
            }

            // Counts down only while positive. For example, at 60 frames per second a 0.5 second
            // countdown reaches zero or below after about 30 calls.
            if (this.adsFinishedCountdownTime > 0)
            {
                this.adsFinishedCountdownTime -= Time.deltaTime;
            }
        }
        #endregion

    }
}
