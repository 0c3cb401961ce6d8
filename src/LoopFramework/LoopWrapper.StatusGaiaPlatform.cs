using System;
using System.Runtime.InteropServices;
using System.Text;
using AOT;
using UnityEngine;

namespace LoopFramework
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, OnlineLibs.AdsManager.IAdsListener
    {
        #region Connectivity
        /// <summary>
        /// True once UpdateLibStatus has seen every module of the bridge initialized.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return true;")]
        public bool IsAllLibsInitialized
        {
            get
            {
                return s_isGaiaInit && s_isIapInit && s_isFacebookInit && s_isHestiaInit && s_isAnubisInit && s_isSaveGameCloudInit && s_isOnlineFrameworkInit;
            }
        }

        // These handlers are single-assigned: a later registration replaces the earlier one.
        public void RegisterInternetStatusCallback(LoopWrapper.InternetStatusCallback callback)
        {
            this.internetStatusHandler = callback;
        }

        public void RegisterInitLibsStatusCallback(LoopWrapper.InitLibsStatusCallback callback)
        {
            this.initLibsStatusHandler = callback;
        }

        [LoopDummyMethodInfo(DummyArgs = "Action<int> callback")]
        public void RegisterConnectToFedCallback(Action<int> callback)
        {
            this.m_connectToFedHandler = callback;
        }

        //cb
        [MonoPInvokeCallback(typeof(OnlineLibs.OnlineLibsCBridge.CallbackDelegate_BridgeInit))]
        public static void OnOnlineLibsCBridgeInitialized()
        {
            // Only logged. Each module's state is read from the bridge status by UpdateLibStatus,
            // and the federation result comes with the Gaia init event (GaiaUpdate).
            Utility.Log("[LoopFramework.LoopWrapper] OnOnlineLibsCBridgeInitialized");
        }

        [LoopDummyMethodInfo(DummyBody = "return true;")]
        public bool IsHestiaInit()
        {
            return s_isHestiaInit;
        }

        [LoopDummyMethodInfo(DummyBody = "return true;")]
        public bool IsSaveGameInit()
        {
            return s_isSaveGameInit;
        }
        #endregion

        #region User music
        [LoopDummyMethodInfo(DummyArgs = "Action<bool> callback")]
        public void RegisterUserMusicStatusCallback(Action<bool> callback)
        {
            this.m_userMusicStatusHandler = callback;
        }

        //cb
        [MonoPInvokeCallback(typeof(OnlineLibs.OnlineLibsCBridge.CallbackDelegate_UserMusicStatusChanged))]
        public static void OnUserMusicStatusChanged(bool isPlaying)
        {
            // Queued; Update hands it to the game on the main thread.
            UserMusicStatusChangedEvent ev = new UserMusicStatusChangedEvent();
            ev.isPlaying = isPlaying;
            LoopWrapper.Instance.mUserMusicStatusChangedEventQueue.Enqueue(ev);
        }

        private void UserMusicStatusChangedUpdate(UserMusicStatusChangedEvent ev)
        {
            Utility.Log("[LoopFramework.LoopWrapper] UserMusicStatusChanged isPlaying = " + ev.isPlaying);
            if (m_userMusicStatusHandler != null)
                m_userMusicStatusHandler(ev.isPlaying);
        }
        #endregion

        #region Gaia
        // Kept here for as long as native code may call it: a function pointer does not keep its
        // delegate alive.
        private static readonly OnlineLibs.Gaia.CallbackDelegate_GetAssetURL s_getAssetURLCallback = OnGetAssetURL;

        [System.Serializable]
        private class DatacenterList
        {
            public string[] Data = null;
        }

        //cb
        [MonoPInvokeCallback(typeof(OnlineLibs.Gaia.CallbackDelegate_GaiaInit))]
        public static void OnGaiaInit(OnlineLibs.Gaia.GaiaOperationCode operationCode, OnlineLibs.Gaia.GaiaErrorCode errorCode, string response)
        {
            GaiaInitEvent ev = new GaiaInitEvent();
            ev.gaiaOperationCode = operationCode;
            ev.gaiaErrorCode = errorCode;
            ev.response = response;
            LoopWrapper.Instance.mGaiaEventQueue.Enqueue(ev);
        }

        //cb
        [MonoPInvokeCallback(typeof(OnlineLibs.Gaia.CallbackDelegate_ListDatacenters))]
        public static void GaiaListDatacentersCallback(int errorCode, string response)
        {
            // Queued with the Gaia events, so the data center is stored from the main thread.
            GaiaInitEvent ev = new GaiaInitEvent();
            ev.gaiaOperationCode = OnlineLibs.Gaia.GaiaOperationCode.LIST_DATACENTERS;
            ev.gaiaErrorCode = (OnlineLibs.Gaia.GaiaErrorCode)errorCode;
            ev.response = response;
            LoopWrapper.Instance.mGaiaEventQueue.Enqueue(ev);
        }

        //cb
        [MonoPInvokeCallback(typeof(OnlineLibs.Gaia.CallbackDelegate_GetConfig))]
        public static void GetConfigCallback(int errorCode, string config)
        {
            // GaiaUpdate hands the config to the game on the main thread. The status is written
            // after the text, so GaiaUpdate never sees CALLBACK before the text is stored.
            LoopWrapper.Instance.gameCampaign = config;
            LoopWrapper.Instance.gameCampaignStatus = (errorCode == 0) ? ACTION_RESULT.CALLBACK : ACTION_RESULT.UNKNOWN_ERROR;
        }

        [MonoPInvokeCallback(typeof(OnlineLibs.Gaia.CallbackDelegate_GetAssetURL))]
        private static void OnGetAssetURL(int gaiaResponse, string response)
        {
            LoopWrapper.Instance.gaiaResponseGetAssetURL = gaiaResponse;
            LoopWrapper.Instance.responseGetAssetURL = response;
            LoopWrapper.Instance.hasResponseGetAssetURL = true;
        }

        /// <summary>
        /// Handles at most one queued Gaia event per update, as CRMUpdate does, then delivers a
        /// received game-campaign config and a received asset URL.
        /// </summary>
        private void GaiaUpdate()
        {
            if (mGaiaEventQueue.Count > 0)
            {
                GaiaInitEvent ev = mGaiaEventQueue.Dequeue();
                Utility.Log("[LoopFramework.GaiaHelper] " + ev.gaiaOperationCode + " errorCode:" + ev.gaiaErrorCode + " response:" + ev.response);
                switch (ev.gaiaOperationCode)
                {
                case OnlineLibs.Gaia.GaiaOperationCode.INIT:
                    // Gaia init is the connection to the federation services. Its error code is
                    // the status the init-libs handler gets, 0 meaning connected.
                    if (ev.gaiaErrorCode == OnlineLibs.Gaia.GaiaErrorCode.SUCCESS)
                    {
                        RequestCredential();
                        RequestAccessToken();
                    }
                    if (initLibsStatusHandler != null)
                        initLibsStatusHandler((int)ev.gaiaErrorCode);
                    break;

                case OnlineLibs.Gaia.GaiaOperationCode.LIST_DATACENTERS:
                    // The first data center listed is the current one. It is cached, so the last
                    // known one is still shown on a later offline run.
                    if (ev.gaiaErrorCode == OnlineLibs.Gaia.GaiaErrorCode.SUCCESS && !string.IsNullOrEmpty(ev.response))
                    {
                        // JsonUtility cannot parse a top-level array, so it is wrapped as a field,
                        // as ProcessLeaderboard does.
                        DatacenterList list = JsonUtility.FromJson<DatacenterList>("{\"Data\":" + ev.response + "}");
                        if (list.Data != null && list.Data.Length > 0)
                            PlayerPrefs.SetString(DC_CACHE_KEY, list.Data[0]);
                    }
                    break;
                }
            }

            // A request made before Gaia was up (the one at boot) is sent once Gaia is.
            if (gameCampaignStatus == ACTION_RESULT.GAIA_NOT_INIT_ERROR && IsGaiaInit())
                GetGameCampaignConfig();

            if (gameCampaignStatus == ACTION_RESULT.CALLBACK)
            {
                // READ (SUCCESSFUL) while the game reads the config.
                gameCampaignStatus = ACTION_RESULT.SUCCESSFUL;
                if (gameConfigCallback != null)
                    gameConfigCallback(gameCampaign);
            }

            if (hasResponseGetAssetURL)
            {
                hasResponseGetAssetURL = false;
                if (gameGetAssetURLCallback != null)
                    gameGetAssetURLCallback(gaiaResponseGetAssetURL, responseGetAssetURL);
            }
        }

        [LoopDummyMethodInfo(DummyArgs = "Action<string> callback")]
        public void SetConfigCallbackAction(Action<string> callback)
        {
            this.gameConfigCallback = callback;
        }

        /// <summary>
        /// Asks Gaia for the game-campaign config; the answer reaches the callback set with
        /// SetConfigCallbackAction. Before Gaia is up the request waits (GAIA_NOT_INIT_ERROR) and
        /// GaiaUpdate sends it once Gaia is.
        /// </summary>
        public void GetGameCampaignConfig()
        {
            if (!IsGaiaInit())
            {
                Utility.Log("[LoopFramework.GaiaHelper] GetGameCampaignConfig GAIA_NOT_INIT_ERROR");
                gameCampaignStatus = ACTION_RESULT.GAIA_NOT_INIT_ERROR;
                return;
            }
            gameCampaignStatus = ACTION_RESULT.IS_RUNNING;
            OnlineLibs.Gaia.TELTENO_GetCrmConfig();
        }

        public GameCampaignStatus GetGameCampaignStatus()
        {
            return (GameCampaignStatus)gameCampaignStatus;
        }

        /// <summary>
        /// Now on the server's clock: offsetServerTime is local time minus server time, measured
        /// on each successful federation check. Until the first one it is zero.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return DateTime.Now;")]
        public DateTime GetDateTimeNowSync()
        {
            return DateTime.Now - offsetServerTime;
        }

        /// <summary>
        /// The current data center as Gaia last listed it; empty before the first list.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return string.Empty;")]
        public string GetDataCenter()
        {
            return PlayerPrefs.GetString(DC_CACHE_KEY);
        }

        /// <summary>
        /// 0 no new version, 1 optional update, 2 required update.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return 0;")]
        public int GetVersionUpdateStatus()
        {
            return OnlineLibs.Gaia.TELTENO_GetVersionUpdateStatus();
        }

        /// <summary>
        /// The callback gets the Gaia response code (0 success) and the asset's URL, from
        /// GaiaUpdate. Only the latest request's callback is kept.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "string assetName, Action<int, string> callback")]
        public void GetAssetURL(string assetName, Action<int, string> callback)
        {
            this.gameGetAssetURLCallback = callback;
            this.hasResponseGetAssetURL = false;
            OnlineLibs.Gaia.TELTENO_GetAssetURL(assetName, Marshal.GetFunctionPointerForDelegate(s_getAssetURLCallback));
        }

        /// <summary>
        /// Downloads the asset at url (as GetAssetURL gives it) and hands back its text, or an
        /// empty text when the download fails.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "string url, Action<string> callback")]
        public void GetIrisAsset(string url, Action<string> callback)
        {
            HTTPUtils.SendHttpGet(url, (HTTPUtils.HTTPResponse response) => {
                callback(response.isSuccess ? response.data : string.Empty);
            }, 10);
        }
        #endregion

        #region Leaderboard
        // The delegates behind s_leaderboardCallbackPtr, kept alive for native code.
        private static OnlineLibs.Gaia.CallbackDelegate_GetLeaderboard[] s_leaderboardCallbacks;

        private void Start_LB()
        {
            Utility.Log("[LoopFramework.LeaderboardHelper] Start");
            mLeaderboardName = LeaderboardID;
            mIsAscendent = false;

            // Index i serves board kind i + 1 (top, around me, friends, location), as the Get*Leaderboard
            // methods use them.
            s_leaderboardCallbacks = new OnlineLibs.Gaia.CallbackDelegate_GetLeaderboard[] {
                OnGetTopLeaderboard, OnGetAroundMeLeaderboard, OnGetFriendsLeaderboard, OnGetLocationLeaderboard };
            s_leaderboardCallbackPtr = new IntPtr[s_leaderboardCallbacks.Length];
            for (int i = 0; i < s_leaderboardCallbacks.Length; i++)
            {
                s_leaderboardCallbackPtr[i] = Marshal.GetFunctionPointerForDelegate(s_leaderboardCallbacks[i]);
            }
        }
        #endregion

        #region IAP
        /// <summary>
        /// The game sells nothing through IAP (nothing calls IAPManager.TELTENO_IAPBuy), so no
        /// transaction callback is registered.
        /// </summary>
        private void Start_IAP()
        {
            Utility.Log("[LoopFramework.IAPHelper] Start");
        }
        #endregion

        #region Social
        [LoopDummyMethodInfo(DummyBody = "return string.Empty;")]
        public string GetCredential()
        {
            return m_credential;
        }

        [LoopDummyMethodInfo(DummyBody = "return string.Empty;")]
        public string GetAccessToken()
        {
            return m_accessToken;
        }

        /// <summary>
        /// Reads the Gaia credential again, e.g. after a login change. Same two-step read as
        /// GetFacebookUserID: a size of 0 means there is none, and it becomes empty.
        /// </summary>
        private void RequestCredential()
        {
            int size = OnlineLibs.Gaia.TELTENO_GetCredentialBufferSize();
            if (size == 0)
            {
                m_credential = string.Empty;
                return;
            }
            StringBuilder sb = new StringBuilder(size);
            OnlineLibs.Gaia.TELTENO_GetCredential(sb, size);
            m_credential = sb.ToString();
        }

        private void RequestAccessToken()
        {
            int size = OnlineLibs.Gaia.TELTENO_GetAccessTokenBufferSize();
            if (size == 0)
            {
                m_accessToken = string.Empty;
                return;
            }
            StringBuilder sb = new StringBuilder(size);
            OnlineLibs.Gaia.TELTENO_GetAccessToken(sb, size);
            m_accessToken = sb.ToString();
        }

        /// <summary>
        /// The name posted with a leaderboard score: the player's profile name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return Username;
            }
        }
        #endregion

        #region Platform
        [LoopDummyMethodInfo(DummyBody = "return false;")]
        public bool CanUseSystemRateGameFunction()
        {
            return OnlineLibs.OnlineLibsCBridge.TELTENO_CanUseSystemRateGameFunction();
        }

        [LoopDummyMethodInfo(DummyArgs = "bool useExternalBrowser")]
        public void ShowGameReview(bool useExternalBrowser)
        {
            OnlineLibs.InGameBrowser.TELTENO_ShowGameReview(useExternalBrowser);
        }

        [LoopDummyMethodInfo(DummyArgs = "bool useExternalBrowser")]
        public void ShowGameUpdateVersion(bool useExternalBrowser)
        {
            OnlineLibs.InGameBrowser.TELTENO_ShowGameUpdateVersion(useExternalBrowser);
        }

        public void ShowCustomerCare()
        {
            OnlineLibs.InGameBrowser.TELTENO_ShowCustomerCare();
        }

        public void ShowIGP()
        {
            OnlineLibs.IGP.TELTENO_LaunchIGP();
        }
        #endregion
    }
}
