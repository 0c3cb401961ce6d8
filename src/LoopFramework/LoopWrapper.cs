/*
 * Connects a Unity game to a native online-library bridge and drives it from the game's own tick.
 * Start registers native callbacks, loads per-platform config assets, overrides Android settings
 * from an encrypted streaming asset, and starts each subsystem and then the bridge. Update then
 * retries bridge initialization until an HTTP check succeeds, polls the bridge status bitmask, and
 * runs periodic connectivity checks. It also drains queued CRM and music events and forwards ads
 * events. Native CRM trigger callbacks are only queued and are handled later inside Update. Ads
 * reward events that find no listener are kept in a pending queue so the reward is not lost.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Runtime.InteropServices;
using AOT;
using LoopFramework.LinkedBus;
using LoopFramework.Social;
using OnlineLibs.Social;
using OnlineLibs.LinkedBus;
using static OnlineLibs.AdsManager;
using static OnlineLibs.Gaia;
using static OnlineLibs.CRM;
using OnlineLibs;

namespace LoopFramework
{
	public partial class LoopWrapper : Singleton<LoopWrapper>, IAdsListener
	{
        /// <summary>
        /// Routes one ads event to the multicast handlers or to the active request in
        /// mCurrentRequest; a null event is ignored. Request-specific events are dropped when no
        /// request is active, except reward events, which fall back to mPendingRewardQueue.
        /// </summary>
        private void _AdsEventCallbackUpdate(AdsEvent eventData)
        {
            if (eventData == null)
                return ;

            switch(eventData.eventName)
            {
            case EAdsEventType.PauseMusic:
                if (pauseUserMusicHandlers != null)
                    pauseUserMusicHandlers();
                break;

            case EAdsEventType.ResumeMusic:
                if (resumeUserMusicHandlers != null)
                    resumeUserMusicHandlers();
                break;

            // Full-screen and MRAID shows share one path; isAdsOnScreen is set before the handlers
            // run, so they already see true.
            case EAdsEventType.AdsFullScreenShow:
            case EAdsEventType.AdsMRAIDShow:
                isAdsOnScreen = true;

                if (fullscreenAdOnScreenHandlers != null)
                    fullscreenAdOnScreenHandlers();

                break;

            case EAdsEventType.AdsFullScreenHide:
            case EAdsEventType.AdsMRAIDHide:
                // Cleared before the handlers run; is3rdPartyAds is passed through unchanged.
                isAdsOnScreen = false;
                if (fullscreenAdFinishHandlers != null)
                    fullscreenAdFinishHandlers(eventData.is3rdPartyAds);
                break;

            case EAdsEventType.IvAvailable:
                // The as-cast yields null for any other event type, and then nothing happens. Only
                // AVAILABLE maps to true; every other status is reported as false.
                AdsIvAvailableEvent ivAvailableEvent = eventData as AdsIvAvailableEvent;

                if (ivAvailableEvent != null)
                {
                    if (ivAdsAvailableHandlers != null)
                        ivAdsAvailableHandlers(ivAvailableEvent.Location, (ivAvailableEvent.Status == OnlineLibs.AdsManager.AvailabilityStatus.AVAILABLE) ? true : false);
                }
                break;

            // The request is ended after the error callback, so later events in this group find no
            // request and their rewards go to the pending queue.
            case EAdsEventType.IvError:
                if (mCurrentRequest != null && mCurrentRequest.onAdError != null)
                    mCurrentRequest.onAdError();

                OnIvAdsRequestDone();
                break;

            // onAdFinished receives the waitingForDelivery flag so the caller knows a later
            // delivery check may still arrive.
            case EAdsEventType.IvFinish:
                if (mCurrentRequest != null && mCurrentRequest.onAdFinished != null)
                    mCurrentRequest.onAdFinished(mCurrentRequest.waitingForDelivery);

                if (mCurrentRequest != null && mCurrentRequest.waitingForDelivery)
                {
                    // The pointcut name and reward callback are copied into a separate check
                    // object before OnIvAdsRequestDone below clears mCurrentRequest; otherwise the
                    // later delivery-check event would find no listener.
                    mWaitingDeliveryCheck = new AdsIvWaitingDeliveryCheck(mCurrentRequest.pointcutName);
                    mWaitingDeliveryCheck.onIncentivizedAdReward = mCurrentRequest.onIncentivizedAdReward;
                }

                OnIvAdsRequestDone();
                break;

            case EAdsEventType.IvLoaded:
                if (mCurrentRequest != null && mCurrentRequest.onAdLoaded != null)
                    mCurrentRequest.onAdLoaded();
                break;

            case EAdsEventType.IvView:
                if (mCurrentRequest != null && mCurrentRequest.onAdView != null)
                    mCurrentRequest.onAdView();
                break;

            case EAdsEventType.IvRequest:
                if (mCurrentRequest != null && mCurrentRequest.onAdRequest != null)
                    mCurrentRequest.onAdRequest();
                break;

            case EAdsEventType.IvRewardDeliveryCheck:
                // With a waiting check, the reward goes to its saved callback with the saved
                // pointcut name. Without one, only name and amount are queued, and IsSuccess is
                // not kept.
                AdsIvRewardEvent ivRewardPostEvent = eventData as AdsIvRewardEvent;

                if (mWaitingDeliveryCheck != null && mWaitingDeliveryCheck.onIncentivizedAdReward != null)
                {
                    mWaitingDeliveryCheck.onIncentivizedAdReward(ivRewardPostEvent.IsSuccess, ivRewardPostEvent.RewardName, ivRewardPostEvent.RewardAmount, mWaitingDeliveryCheck.pointcutName);
                }
                else
                {
                    mPendingRewardQueue.Enqueue(new RewardInfo(ivRewardPostEvent.RewardName, ivRewardPostEvent.RewardAmount));
                }

                // Cleared on both branches, so one check object serves a single delivery event.
                mWaitingDeliveryCheck = null;
                break;

            // The request is not ended here; only the finish or error events clear it.
            case EAdsEventType.IvReward:
                AdsIvRewardEvent ivRewardEvent = eventData as AdsIvRewardEvent;

                if (mCurrentRequest != null && mCurrentRequest.onIncentivizedAdReward != null)
                {
                    mCurrentRequest.onIncentivizedAdReward(ivRewardEvent.IsSuccess, ivRewardEvent.RewardName, ivRewardEvent.RewardAmount, mCurrentRequest.pointcutName);
                }
                else
                {
                    mPendingRewardQueue.Enqueue(new RewardInfo(ivRewardEvent.RewardName, ivRewardEvent.RewardAmount));
                }
                break;

            case EAdsEventType.OrientationLock:
                AdsOrientationEvent orientationEvent = eventData as AdsOrientationEvent;
                // The orientation helper is created on the first lock event and reused after that.
                if (m_orientationHelper == null)
                    m_orientationHelper = new OnlineLibsOrientationHelper();
                
                m_orientationHelper.LockOrientation(orientationEvent.orientation);
                break;
            }
        }
        
        /// <summary>
        /// Clearing mCurrentRequest is what ends routing of request-specific ads events.
        /// </summary>
        void OnIvAdsRequestDone()
        {
            Utility.Log("[LoopFramework.AdsHelper] OnIvAdsRequestDone!");
            mCurrentRequest = null;
        }
        
        public bool IsAdsFinishCountDownTimeDone()
        {
            // True when the countdown is zero or below, for example 0.0 gives true and 0.5 gives
            // false. NaN also gives true, because NaN > 0 is false.
            return !(adsFinishedCountdownTime > 0.0f);
        }

        /// <summary>
        /// Loads fileName from the streaming assets folder and passes its text to DecryptAYCEText.
        /// The empty loop waits until the request completes, so the caller blocks until the load
        /// ends.
        /// </summary>
        string ReadAYCEFileAndDecrypt(string fileName)
        {
            Utility.Log("[LoopWrapper.AYCE] fileName = " + fileName);

            string path = Application.streamingAssetsPath + "/" + fileName;
            string LoadPath = path;

            WWW www =  new WWW(LoadPath);

            while (!www.isDone) 
            {
            }

            // A null or empty error means the load succeeded.
            if (string.IsNullOrEmpty(www.error))
            {
                Utility.Log("[LoopWrapper.AYCE] DecodeAYCEText www.text = " + www.text);
                return DecryptAYCEText(www.text);
            }
            else
            {
                Utility.Log("[LoopWrapper.AYCE] Decode www.error = " + www.error);
            }

            // Returned on a load error. Start ignores the return value, because the parsed values
            // reach the settings through ayceData, which is filled during decryption.
            return string.Empty;
        }

        /// AES decrypt
        string DecryptAYCEText(string value)
        {
            // The input must be Base64 text. Invalid Base64 throws in the next call, which sits
            // outside the try below, so the exception reaches the caller.
            string baseString = value;
        
            byte[] baseData = System.Convert.FromBase64String( baseString );
            
            System.Security.Cryptography.HashAlgorithm sha = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            // Key derivation: the key string is hashed with SHA-256 and written as hex without
            // dashes, giving 64 lowercase characters. The first 16 characters are kept, and their
            // UTF-8 bytes form a 16-byte AES-128 key. For example, BitConverter output "AB-CD-…"
            // becomes "abcd…" before it is cut to 16 characters.
            byte[] sha256Hash = sha.ComputeHash( Encoding.UTF8.GetBytes(AYCE_KEY) );
            var hash1 = BitConverter.ToString(sha256Hash);
            hash1 = hash1.Replace ("-", string.Empty);
            hash1 = hash1.ToLower();
            hash1 = hash1.Substring (0, 16);
            byte[] hashByte = System.Text.Encoding.UTF8.GetBytes(hash1);

            string decryptedString = null;

            // Rijndael with its default 128-bit block, CBC mode and PKCS7 padding is used, so the
            // input length must be a whole number of 16-byte blocks.
            System.Security.Cryptography.RijndaelManaged rm = new System.Security.Cryptography.RijndaelManaged();
            rm.Key = hashByte;
            rm.Mode = System.Security.Cryptography.CipherMode.CBC;
            rm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            System.Security.Cryptography.ICryptoTransform ict = rm.CreateDecryptor( rm.Key, null );
            try
            {
                // A wrong key or a bad padding throws a CryptographicException, which is caught
                // here. The method then returns empty without parsing, so ayceData and isUseAYCE
                // stay as they were.
                byte[] resultArray = ict.TransformFinalBlock( baseData, 0, baseData.Length );
                decryptedString = System.Text.Encoding.UTF8.GetString( resultArray );
            }
            catch
            {
                Utility.Log("[LoopWrapper.AYCE] AES Decrypt error!");
                return string.Empty;
            }

            // Parsing into ayceData happens here as a side effect, before the plain text is logged
            // and returned.
            ConvertTextToAYCEData(decryptedString);
            Utility.Log("[LoopWrapper.AYCE] AES result = " + decryptedString);
            return decryptedString;
        }

        void ConvertTextToAYCEData(string input)
        {
            // ayceData is replaced on every call, even when no line matches a known key.
            ayceData = new AYCE_Data();

            string[] data = input.Split('\n');
            for(int i = 0; i < data.Length; i++)
            {
                // Stripping the carriage return lets files with CRLF line endings parse the same
                // as files with LF endings.
                data[i] = data[i].Replace ("\r", string.Empty);

                Regex rx = new Regex(": ");
                string[] dataPair = rx.Split(data[i]);

                // Only lines that split into exactly two parts are used. "KEY: a: b" gives three
                // parts and a line without ": " gives one, and both are skipped, as are unknown
                // keys.
                if(dataPair.Length == 2)
                {
                    switch(dataPair[0])
                    {
                        case AYCE_IGP_CODE:
                            ayceData.igp_code = dataPair[1];
                            // isUseAYCE is only ever set to true here, never back to false, so one
                            // matched key turns on the overrides in UpdateAYCEDataToLoopSettings.
                            isUseAYCE = true;
                            break;
                        case AYCE_VERSION:
                            ayceData.version = dataPair[1];
                            isUseAYCE = true;
                            break;
                        case AYCE_PID:
                            ayceData.pid = dataPair[1];
                            isUseAYCE = true;
                            break;
                        case AYCE_GGI:
                            ayceData.ggi = dataPair[1];
                            isUseAYCE = true;
                            break;
                        case AYCE_GAME_CLIENT_ID:
                            ayceData.client_id = dataPair[1];
                            isUseAYCE = true;
                            break;
                        case AYCE_GAME_OPERATOR:
                            ayceData.game_operator = dataPair[1];
                            isUseAYCE = true;
                            break;
                        case FACEBOOK_PAGE:
                            ayceData.facebook_page = dataPair[1];
                            isUseAYCE = true;
                            break;
                        case DRM_TYPE:
                            ayceData.drm_type = dataPair[1];
                            isUseAYCE = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies only non-empty AYCE values over the Android config loaded in Start, so the asset
        /// values stay as defaults. drm_type is not copied; it is only read by IsIxtarexShop.
        /// </summary>
        void UpdateAYCEDataToLoopSettings()
        {
            // Nothing is written unless at least one known key was parsed, and each field is
            // checked on its own.
            if(isUseAYCE)
            {
                Utility.Log("[LoopWrapper.AYCE] UpdateAYCEDataToLoopSettings");

                if(!string.IsNullOrEmpty(ayceData.igp_code))
                {
                    OnlineLibsCBridge.androidConfig.igp_code = ayceData.igp_code;
                    Utility.Log("[LoopWrapper.AYCE] new igp_code = " + ayceData.igp_code);
                }

                if(!string.IsNullOrEmpty(ayceData.version))
                {
                    OnlineLibsCBridge.androidConfig.version = ayceData.version;
                    Utility.Log("[LoopWrapper.AYCE] new version = " + ayceData.version);
                }

                if(!string.IsNullOrEmpty(ayceData.pid))
                {
                    OnlineLibsCBridge.androidConfig.pid = ayceData.pid;
                    Utility.Log("[LoopWrapper.AYCE] new pid = " + ayceData.pid);
                }

                if(!string.IsNullOrEmpty(ayceData.ggi))
                {
                    OnlineLibsCBridge.androidConfig.ggi = ayceData.ggi;
                    Utility.Log("[LoopWrapper.AYCE] new ggi = " + ayceData.ggi);
                }

                if(!string.IsNullOrEmpty(ayceData.client_id))
                {
                    OnlineLibsCBridge.androidConfig.client_id = ayceData.client_id;
                    Utility.Log("[LoopWrapper.AYCE] new client_id = " + ayceData.client_id);
                }

                if(!string.IsNullOrEmpty(ayceData.game_operator))
                {
                    OnlineLibsCBridge.androidConfig.game_operator = ayceData.game_operator;
                    Utility.Log("[LoopWrapper.AYCE] new game_operator = " + ayceData.game_operator);
                }

                if(!string.IsNullOrEmpty(ayceData.facebook_page))
                {
                    // The parsed facebook_page value is stored in the facebookPageLink field of
                    // the config.
                    OnlineLibsCBridge.androidConfig.facebookPageLink = ayceData.facebook_page;
                    Utility.Log("[LoopWrapper.AYCE] new facebook_page = " + ayceData.facebook_page);
                }
            }
        }

        public bool IsIxtarexShop()
        {
            // The comparison is ordinal and exact, so only "1" counts; "01" or " 1" give false.
            return !string.IsNullOrEmpty(ayceData.drm_type) && ayceData.drm_type.Equals("1");
        }

		/// <summary>
		/// IsOnline follows the native internet-status callback and is cleared by
		/// Start_Connectivity and ForceUpdateInternetStatus. The HTTP-based internetStatus in
		/// UpdateCheckInternetStatus is tracked separately and never writes it.
		/// </summary>
		[LoopDummyMethodInfo(DummyBody = "return true;")]
		public bool IsOnline{get;private set;}

		//action(isConnected, timeSent)
		[LoopDummyMethodInfo(DummyArgs = "System.Action<bool, DateTime> action")]
		public void CheckInternetStatus(Action<bool, DateTime> action=null)
		{
			// Sends one HTTP check. With a null action the request is still sent, but its result
			// is discarded.
			CheckForFederationResponse(action);
		}

		private void Start_Connectivity()
		{
			IsOnline = false;
			//Register callback to notify internet status.
			LoopWrapper.InternetStatusCallback cb = InternetStatusCallbacker;
			RegisterInternetStatusCallback(cb);

			//Register callback to notify when modules(gaia/crm/push/..here) have been initialized.
			LoopWrapper.InitLibsStatusCallback initLibsCb = LibsStatusCallback;
			RegisterInitLibsStatusCallback(initLibsCb);

			// This timer sets how often UpdateCheckInternetStatus sends a connectivity check.
			s_brideCheckInternetStatusTimer = new Timer(CHECK_INTERNET_INTERVAL_SEC, true);
		}

		//cb
		void InternetStatusCallbacker( LoopWrapper.INTERNET_STATUS status)
		{
			Utility.Log("[LoopFramework.ConnectivityHelper] " + ((status==LoopWrapper.INTERNET_STATUS.CONNECTED)? "Internet Connected":"Internet Disconnected"));
			// Only CONNECTED gives true; CONNECTING and DISCONNECTED both give false.
			IsOnline = (status == LoopWrapper.INTERNET_STATUS.CONNECTED);
		}

		//cb
		void LibsStatusCallback(int status)
		{
			// The status is only stored and flagged here; m_connectToFedHandler runs later from
			// ConnectivityUpdate inside Update. If two callbacks arrive before that Update, only
			// the last status is delivered.
			Utility.Log("[LoopFramework.ConnectivityHelper] InitLibsStatusCallback status = " + status);
			s_connectToFedStatus = status;
			s_isNeedCallConnectToFedCallback = true;

			//if it's CONNECT_SUCCEEDED(0), start online PN if enabled.
			if(status == 0)
				RegisterOnlinePN();

		}
        

		private void ConnectivityUpdate(float dtSec)
		{
			UpdateCheckInternetStatus(dtSec);

			if(s_isNeedCallConnectToFedCallback)
			{
				if(m_connectToFedHandler != null)
				{
					// The flag is cleared even when no handler is set, so a stored status is never
					// delivered twice.
					m_connectToFedHandler(s_connectToFedStatus);
				}

				s_isNeedCallConnectToFedCallback = false;
			}
		}

		void OnApplicationPause_Connectivity(bool pauseStatus)
		{
			// Before Start_Connectivity creates the timer, pause events are ignored. Pausing
			// itself does nothing; only resuming forces a check.
			if(s_brideCheckInternetStatusTimer == null)
				return;
        
			if(!pauseStatus){
				ForceUpdateInternetStatus();
			}
		}

		public void ForceUpdateInternetStatus()
		{
			Utility.Log("[LoopWrapper.Connectivity] ForceUpdateInternetStatus");
			// Status goes to CONNECTING, not DISCONNECTED, so the next check sends a fresh
			// CONNECTED or DISCONNECTED event whatever its result.
			IsOnline = false;
			internetStatus = INTERNET_STATUS.CONNECTING;
			s_brideCheckInternetStatusTimer.ForceDone();
		}

		/// <summary>
		/// Advances the check timer by dtSec each tick. When the timer fires, it is reset and one
		/// HTTP check is sent, and the callback below moves internetStatus.
		/// </summary>
		private void UpdateCheckInternetStatus(float dtSec)
		{
			if(s_brideCheckInternetStatusTimer == null)
				return;
        
			s_brideCheckInternetStatusTimer.Update(dtSec);

			if(s_brideCheckInternetStatusTimer.JustDone())
			{
				s_brideCheckInternetStatusTimer.Reset();
				//only sends internetStatusHandler event if received server response.
				CheckForFederationResponse((bool isConnected, DateTime time) => {
					if(isConnected) {
						// The offset is local time minus the response's receiveTime, refreshed on
						// every success even when the status does not change. For example, a
						// receiveTime 2 s earlier than DateTime.Now gives +2 s.
						offsetServerTime = DateTime.Now - time;
						// After ForceUpdateInternetStatus the status is CONNECTING, so a success
						// here always sends a CONNECTED event.
						if(internetStatus != INTERNET_STATUS.CONNECTED) {
							internetStatus = INTERNET_STATUS.CONNECTED;
							if(internetStatusHandler != null) {
								internetStatusHandler(internetStatus);
							} else {
								Utility.Log("[LoopFramework.LoopWrapper] internetStatusHandler == NULL");
							}
						}
					}else{
						// The handler fires only when the status changes. Failures while
						// DISCONNECTED report nothing.
						if(internetStatus != INTERNET_STATUS.DISCONNECTED) {
							internetStatus = INTERNET_STATUS.DISCONNECTED;
							if(internetStatusHandler != null) {
								internetStatusHandler(internetStatus);
							} else {
								Utility.Log("[LoopFramework.LoopWrapper] internetStatusHandler == NULL");
							}
						}
					}
				});
            
			}
		}

		/// <summary>
		/// Becomes true only in OnConfigRefreshed and is never reset in this code.
		/// </summary>
		public bool IsCRMInitialized{get{ return m_isCRMInitialized;}}

		[LoopDummyMethodInfo(DummyReturnType = "List<string>")]
		public List<string> PointcutStringList {
			get {
				// The list is built on first access and cached, so later changes to
				// m_pointcutsData are not reflected. The same list instance is returned each time,
				// so a caller that changes it changes the cache.
				if(m_pointcutStringList == null)
				{
					m_pointcutStringList = new List<string>();
					foreach(PointcutData pointcutData in m_pointcutsData.Pointcuts)
					{
						m_pointcutStringList.Add(pointcutData.Name.ToString());
					}
				}
				Utility.Log("[LoopFramework.CRMHelper] PointcutStringList Count:" + m_pointcutStringList.Count);
				return m_pointcutStringList;
			}
		}

		private void Start_CRM()
		{
			// The queue must exist before OnlineLibsCBridge.Start runs in Start, because
			// OnTriggerAction enqueues into it as soon as native code calls back.
			m_CRMEventQueue = new Queue<CRMEvent>();
			LoadPointcutsFile();
        
			s_isConfigRefreshed = false;
		}

		//
		//Trigger a configured pointcut.
		//
		[LoopDummyMethodInfo(DummyBody = "Debug.Log(\" [LoopWrapperDummy] TriggerPointcut: \" + PointcutName);")]
		public void TriggerPointcut(string PointcutName)
		{
			// The search compares names exactly and case-sensitively, so with duplicate names the
			// first entry wins. An unknown name or an unloaded file only logs a message.
			if(m_isLoadedPointcuts)
			{
				for(int i = 0; i < m_pointcutsData.Pointcuts.Length; i++)
				{
					if(PointcutName == m_pointcutsData.Pointcuts[i].Name)
					{
						PointcutParams[] pointcutParams = m_pointcutsData.Pointcuts[i].Params;
						TriggerPointcut(m_pointcutsData.Pointcuts[i].Location, pointcutParams);
						return;
					}
				}
				Utility.Log("[LoopFramework.CRMHelper] Location " + PointcutName + " is not found");
			}
			else
			{
				Utility.Log("[LoopFramework.CRMHelper] The config file is not loaded yet");
			}
		}

		[LoopDummyMethodInfo(DummyArgs = "string location, PointcutParams[] pointcutsParams")]
		public void TriggerPointcut(string location, PointcutParams[] pointcutsParams)
		{
			// The native call takes exactly three name/value pairs. Missing, null or empty entries
			// stay String.Empty and entries past the third are dropped: five params send the first
			// three, and one param sends it plus two empty pairs.
			string[] paramNames = new string[] { String.Empty, String.Empty, String.Empty };
			string[] paramValues = new string[] { String.Empty, String.Empty, String.Empty };
			
			int localpointcutsParamsLength = 0;
			if (pointcutsParams != null)
			{
				localpointcutsParamsLength = pointcutsParams.Length;
				
				for(int i = 0; i < Math.Min(localpointcutsParamsLength, 3); i++)
				{
					if (!string.IsNullOrEmpty(pointcutsParams[i].ParamName))
						paramNames[i] = pointcutsParams[i].ParamName;
					
					if (!string.IsNullOrEmpty(pointcutsParams[i].ParamValue))
						paramValues[i] = pointcutsParams[i].ParamValue;
					
					Utility.Log("[LoopFramework.CRMHelper] Param [" + paramNames[i] + "," + paramValues[i] + "]");
				}
			}
			else
			{
				Utility.Log("[LoopFramework.CRMHelper] pointcutsParams is null");
			}
			
			TriggerPointcut(location, paramNames[0], paramValues[0], paramNames[1], paramValues[1], paramNames[2], paramValues[2]);
		}

		public void TriggerPointcut(string location, string param1Name, string param1Value, string param2Name, string param2Value, string param3Name, string param3Value)
		{
			Utility.Log("[LoopFramework.CRMHelper] TriggerPointcut() " + location);
			// Forwards directly to the native CRM trigger; any result comes back later through
			// OnTriggerAction.
			OnlineLibs.CRM.TELTENO_CrmTriggerPointcut(location, param1Name, param1Value, param2Name, param2Value, param3Name, param3Value);
		}

		//cb
		[MonoPInvokeCallback(typeof(OnlineLibs.CRM.CallbackDelegate_TriggerPointcut))]
		public static int OnTriggerAction(OnlineLibs.CRM.ActionType actionType, bool result, string jsondata)
		{
			// Runs when native code calls back. It only wraps the arguments in a CRMEvent and
			// queues it, so _ProcessingTriggerAction runs later inside Update. It always returns
			// 0.
			LoopWrapper.CRMEvent CRMevent = new LoopWrapper.CRMEvent();
			CRMevent.actionType = actionType;
			CRMevent.result = result;
			CRMevent.jsondata = jsondata;
			LoopWrapper.Instance.m_CRMEventQueue.Enqueue(CRMevent);
			return 0;
		}
        
		public bool IsConfigRefreshed()
		{
			// False from Start_CRM, or after RefreshConfig has started a refresh, until
			// OnConfigRefreshed sets it.
			return s_isConfigRefreshed;
		}

		public void RefreshConfig()
		{
			// Does nothing, and leaves the flag unchanged, until Gaia has been reported
			// initialized.
			if(LoopWrapper.Instance.IsGaiaInit()){
				s_isConfigRefreshed = false;
				OnlineLibs.CRM.TELTENO_CrmRefreshConfigs();
			}
		}
		//cb
		[MonoPInvokeCallback(typeof(OnlineLibs.CRM.CallbackDelegate_ConfigRefreshed))]
		public static void OnConfigRefreshed()
		{
			// Unlike the trigger callback, this runs UpdateOfflineItems and GetGameCampaignConfig
			// straight away inside the callback instead of queuing them.
			Utility.Log("[LoopFramework.CRMHelper] OnConfigRefreshed");
			LoopWrapper.Instance.s_isConfigRefreshed = true;
			LoopWrapper.Instance.m_isCRMInitialized = true;
			LoopWrapper.Instance.UpdateOfflineItems();
			LoopWrapper.Instance.GetGameCampaignConfig();
		}
        
        
		void LoadPointcutsFile()
		{
			Utility.Log("[LoopFramework.CRMHelper] LoadPointcutsFile...");
			// A missing asset makes the ToString call below throw before m_isLoadedPointcuts is
			// set, so TriggerPointcut keeps reporting that the file is not loaded.
			TextAsset JsonPointcuts = (Resources.Load("LoopFramework/Pointcuts") as TextAsset);
			Utility.Log("[LoopFramework.CRMHelper] JsonString: " + JsonPointcuts.ToString());
			m_pointcutsData = JsonUtility.FromJson<PointcutsList>(JsonPointcuts.ToString());
			m_isLoadedPointcuts = true;
		}

		void CRMUpdate()
		{
			// At most one event is handled per Update call; three queued events take three ticks.
			if(m_CRMEventQueue.Count <= 0)
				return;
			
			CRMEvent CRMevent = m_CRMEventQueue.Dequeue();
			_ProcessingTriggerAction(CRMevent);
			
		}
        
		void _ProcessingTriggerAction(CRMEvent ev)
		{
			OnlineLibs.CRM.ActionType actionType = ev.actionType;
			string jsondata = ev.jsondata;
			Utility.Log("[LoopFramework.CRMHelper] OnTriggerAction() actionType=" + actionType.ToString() + " jsondata=" + jsondata.ToString());
			// Only the ad action types do anything: their raw jsondata is passed to the matching
			// ad method. All other types are only logged.
			switch(actionType)
			{
			case OnlineLibs.CRM.ActionType.CRM_ACTION_POPUP:
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_GIFT:
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_GIFT_SECURED:
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_LAUNCH_URL:
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_LAUNCH_STORE_ITEM:
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_LOG:
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_LOG_NAME:
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_LOG_STATS:
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_NOTIFICATION_ICON:
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_GLADS_BANNER:
				LoopWrapper.Instance.ShowBanner(jsondata);
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_GLADS_INTERSTITIAL:
				LoopWrapper.Instance.ShowInterstitial(jsondata);
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_GLADS_INCENTIVIZED_VIDEO:
				LoopWrapper.Instance.CheckIncentivesedAdsAvailable(jsondata);
				break;
			case OnlineLibs.CRM.ActionType.CRM_ACTION_NATIVE_AD:
				LoopWrapper.Instance.ShowNativeAds(jsondata);
				break;
			case OnlineLibs.CRM.ActionType.CRM_LISTNER_INITIALIZE_CRM:
				Utility.Log("[LoopFramework.CRMHelper] crm callback initialize");
				break;
			}
		}

		[LoopDummyMethodInfo(DummyBody = "return false;")]
		public bool IsIPhoneX 
		{
			get
			{
				Utility.Log("[LoopFramework.LoopWrapper] DeviceModel: " + SystemInfo.deviceModel);
				// True when SystemInfo.deviceModel contains either of two model identifiers; every
				// other model gives false. The model is logged on each access.
				return  SystemInfo.deviceModel.Contains("iPhone10,3") || SystemInfo.deviceModel.Contains("iPhone10,6");
			}
		}

		//
		//Call it from each Game.Awake(). Starts OnlineLibs, including IAP, LB, PN, CRM...
		//
		public void Start()
		{
			// The order below matters. Callbacks are registered before the bridge starts so native
			// code has targets. Config assets are loaded before the AYCE values overwrite them,
			// subsystems start after their configs exist, and the bridge starts last.
			Utility.Log("[LoopFramework.LoopWrapper] Start");

			//Cache callbacks for different libs
			OnlineLibs.OnlineLibsCBridge.CallbackDelegate_BridgeInit cbBridgeInit = OnOnlineLibsCBridgeInitialized;
			OnlineLibs.OnlineLibsCBridge.RegisterBridgeInitCallback(cbBridgeInit);

			OnlineLibs.CRM.CallbackDelegate_TriggerPointcut cbTriggerPoincut = OnTriggerAction;
			OnlineLibs.OnlineLibsCBridge.RegisterTriggerPointcutCallback(cbTriggerPoincut);

			OnlineLibs.CRM.CallbackDelegate_ConfigRefreshed cbCrmRefreshConfig = OnConfigRefreshed;
			OnlineLibs.OnlineLibsCBridge.RegisterCrmConfigRefreshedCallback(cbCrmRefreshConfig);

			OnlineLibs.Gaia.CallbackDelegate_GaiaInit cbGaiaInit = OnGaiaInit;
			OnlineLibs.OnlineLibsCBridge.RegisterGaiaInitCallback(cbGaiaInit);

			OnlineLibs.Gaia.CallbackDelegate_GetConfig cbGetCrmConfig = GetConfigCallback;
			// This callback is handed over as a raw function pointer obtained from the delegate,
			// unlike the others, which go through OnlineLibsCBridge register methods.
			IntPtr funcPtr = Marshal.GetFunctionPointerForDelegate(cbGetCrmConfig);
			OnlineLibs.Gaia.TELTENO_RegisterGetCrmConfigCallback(funcPtr);

			OnlineLibs.OnlineLibsCBridge.CallbackDelegate_UserMusicStatusChanged cbUserMusicStatus = OnUserMusicStatusChanged;
			OnlineLibs.OnlineLibsCBridge.RegisterUserMusicStatusChangedCallback(cbUserMusicStatus);

			OnlineLibs.Gaia.CallbackDelegate_ListDatacenters cbGaiaListDatacenters = GaiaListDatacentersCallback;
			OnlineLibs.OnlineLibsCBridge.RegisterGaiaListDatacentersCallback(cbGaiaListDatacenters);

			//Inits Config object from GameConfig assets to OnlinelibsCBridge
			Utility.Log("[LoopFramework.LoopWrapper] Instantiate OnlineLibsCBridge...");
			// Any device model without that substring, including every non-iOS device, gets the
			// other iOS config asset.
			if(SystemInfo.deviceModel.Contains("iPhone"))
				OnlineLibs.OnlineLibsCBridge.iOSConfig = Resources.Load<GameConfig>("LoopFramework/iPhoneConfig");
			else
				OnlineLibs.OnlineLibsCBridge.iOSConfig = Resources.Load<GameConfig>("LoopFramework/iPadConfig");
        
			OnlineLibs.OnlineLibsCBridge.androidConfig = Resources.Load<GameConfig>("LoopFramework/AndroidConfig");
			OnlineLibs.OnlineLibsCBridge.win32Config = Resources.Load<GameConfig>("LoopFramework/Win32Config");

			// Read Encrypted AES File and read data
			ReadAYCEFileAndDecrypt("content.bin");
			// Must follow the Android config load above, because it writes its values into that
			// config object.
			UpdateAYCEDataToLoopSettings();

			s_bridgeInitialized = false;
			// Every 5 seconds, until one check succeeds, this timer makes UpdateInitializeBridge
			// try an HTTP check and then initialize the bridge.
			s_brideInitRetryTimer = new Timer(5.0f, true);//retry time

			Start_LB();
			Start_CRM();
			Start_Ads();
			Start_Social();
			Start_Connectivity();
			Start_IAP();
			Start_PushNofication();

			//Start OnlineLibs
			OnlineLibs.OnlineLibsCBridge.Start();

			s_isSaveGameInit = true;

			SetLoopSetting(OnlineLibs.OnlineLibsCBridge.s_config);

			//Set enable local/online PN by default. This can change via SDK from different games.
			EnableLocalPushNotification = GetLoopConfig().enableLocalPN;
			// These defaults are read only after SetLoopSetting has received the bridge's config.
			EnableOnlinePushNotification = GetLoopConfig().enableOnlinePN;

			// Runs one tick with zero elapsed time so status and queues are processed at once.
			Update(0);
		}

		public void OnApplicationQuit()
		{
			OnlineLibs.OnlineLibsCBridge.OnApplicationQuit();
		}

		//native to unity: when mobile activity change to paused(unity: unity app is on paused.)
		public void OnApplicationPause(bool pauseStatus)
		{
			Utility.Log("[LoopFramework.LoopWrapper] OnApplicationPause pauseStatus = " + pauseStatus);
			OnApplicationPause_Connectivity(pauseStatus);
			OnlineLibs.OnlineLibsCBridge.OnApplicationPause(pauseStatus);

			// On resume, the handler is told whether user music is playing, because the state may
			// have changed while the app was paused.
			if (pauseStatus == false && m_userMusicStatusHandler != null)
			{
				m_userMusicStatusHandler(OnlineLibs.OnlineLibsCBridge.TELTENO_IsUserMusicIsPlaying());
			}
		}

		//
		//TickUpdate
		//
		[LoopDummyMethodInfo(DummyBody = "Utility.FlushLog();HTTPUtils.Update(dtSec);JobScheduler.Update(dtSec);")]
		public void Update(float dtSec)
		{
			//Initializes OnlineLibsCBridge,
			UpdateInitializeBridge(dtSec);
        
			//Update general.
			OnlineLibs.OnlineLibsCBridge.Update(dtSec);

			// This comes after bridge initialization in the same tick, so a bridge initialized
			// this tick is polled at once. The music queue, like the CRM queue, gives up one event
			// per tick.
			UpdateLibStatus();
			ConnectivityUpdate(dtSec);
        
			AdsUpdate();
			LBUpdate();
			GaiaUpdate();
			SocialHelperUpdate();
			CRMUpdate();
			if (mUserMusicStatusChangedEventQueue.Count != 0)
			{
				UserMusicStatusChangedEvent UserMusicStatusChangedevent =  mUserMusicStatusChangedEventQueue.Dequeue();
				UserMusicStatusChangedUpdate(UserMusicStatusChangedevent) ;
			
			}
			Utility.FlushLog();

			HTTPUtils.Update(dtSec);
			JobScheduler.Update(dtSec);
		}


		//
		//Update bridge status, and calling Gaia is there is not
		//
		private void UpdateInitializeBridge(float dt)
		{
			// Does nothing before Start creates the timer, and nothing more once the bridge is
			// initialized.
			if(s_brideInitRetryTimer == null)
				return;

			if(!s_bridgeInitialized)
			{
				//Try connect bridge together with Federation
				s_brideInitRetryTimer.Update(dt);
				if(s_brideInitRetryTimer.JustDone())
				{
					//only sends internetStatusHandler event if received server response.
					CheckForFederationResponse((bool isConnected, DateTime time) => {
						// An earlier check that answered first has initialized the bridge already.
						if(s_bridgeInitialized)
							return;
						if(isConnected) {
							Utility.Log("[LoopFramework.LoopWrapper] Internet connected. Initializing Bridge...");
							offsetServerTime = DateTime.Now - time;
							// The server time offset is set just before the native bridge is
							// initialized, the same way as in the periodic check.
							OnlineLibs.OnlineLibsCBridge.TELTENO_InitializeBridge();
							s_bridgeInitialized = true;
						}else{
							Utility.Log("[LoopFramework.LoopWrapper] No intenet connection.");
						}
					});
					// The timer is reset as soon as the check is sent, before the response
					// arrives. A slow response can overlap the next attempt; only the first
					// success initializes the bridge.
					s_brideInitRetryTimer.Reset();
				}
			}
		}

		//
		//Check for internet
		//
		private static void CheckForFederationResponse(Action<bool, DateTime> action, int timeOutSec=10)
		{
			// Sends one GET request with a default 10-second timeout. A response with isSuccess
			// true gives true, anything else gives false, and receiveTime is passed in both cases.
			// With a null action the request is still sent.
			HTTPUtils.SendHttpGet("https://eve.example", (HTTPUtils.HTTPResponse response) => {
				//success -> response is valid and result == 200
				if(action == null)
					return;

				if(response.isSuccess) {
					action(true, response.receiveTime);
				} else {
					action(false, response.receiveTime);
				}
			}, timeOutSec);
		}

		//
		// Updates isXXXInit based on bridge status.
		//
		private void UpdateLibStatus()
		{
			// Reads the bridge status bitmask each tick once the bridge is initialized. Each
			// library flag turns true when its failure bit is 0 and is never reset here, even if
			// the bit is set later. For example, a status with only GAIA_INIT_FAILED set leaves
			// Gaia false and sets every other flag true.
			if(!s_bridgeInitialized){
				return;
			}

			s_bridgeStatus = OnlineLibs.OnlineLibsCBridge.TELTENO_GetStatus();

			//every bit should be 0 to be initialized.
			int ret = 0;
			ret = s_bridgeStatus & (int)BRIDGE_STATUS.GAIA_INIT_FAILED;
			if(ret == 0 && !s_isGaiaInit)
			{
				s_isGaiaInit=true;
				Utility.Log("[LoopFramework.LoopWrapper] s_isGaiaInit = true");
			}

			ret = s_bridgeStatus & (int)BRIDGE_STATUS.IAP_INIT_FAILED;
			if(ret == 0)
			{
				if(!s_isIapInit){
					Utility.Log("[LoopFramework.LoopWrapper] s_isIapInit = true");
				}
				s_isIapInit=true;
			}

			ret = s_bridgeStatus & (int)BRIDGE_STATUS.FACEBOOK_INIT_FAILED;
			if(ret == 0)
			{
				if(!s_isFacebookInit){
					Utility.Log("[LoopFramework.LoopWrapper] s_isFacebookInit = true");
				}
				s_isFacebookInit=true;
			}

			ret = s_bridgeStatus & (int)BRIDGE_STATUS.HESTIA_INIT_FAILED;
			if(ret == 0)
			{
				if(!s_isHestiaInit){
					Utility.Log("[LoopFramework.LoopWrapper] s_isHestiaInit = true");
				}
				s_isHestiaInit=true;
			}

			ret = s_bridgeStatus & (int)BRIDGE_STATUS.ANUBIS_INIT_FAILED;
			if(ret == 0)
			{
				if(!s_isAnubisInit){
					Utility.Log("[LoopFramework.LoopWrapper] s_isAnubisInit = true");
				}
				s_isAnubisInit=true;
			}

			ret = s_bridgeStatus & (int)BRIDGE_STATUS.SAVEGAME_INIT_FAILED;
			if(ret == 0)
			{
				if(!s_isSaveGameCloudInit){
					Utility.Log("[LoopFramework.LoopWrapper] s_isSaveGameInit = true");
				}
				s_isSaveGameCloudInit=true;
			}

			ret = s_bridgeStatus & (int)BRIDGE_STATUS.OF_INIT_FAILED;
			if(ret == 0)
			{
				if(!s_isOnlineFrameworkInit){
					Utility.Log("[LoopFramework.LoopWrapper] s_isOnlineFrameworkInit = true");
				}
				s_isOnlineFrameworkInit=true;
			}
		}

		//
		//Queries to know if Gaia inited.
		//
		public bool IsGaiaInit()
		{
			// Latches once UpdateLibStatus sees the Gaia failure bit clear; RefreshConfig uses
			// this to decide whether it may refresh.
			return s_isGaiaInit;
		}

	}
}
