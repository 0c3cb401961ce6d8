/*
 * Wraps native online-library calls for leaderboards, offline store items, push notifications and
 * save data. A score post runs through a chain of guard checks and then a form-encoded HTTP POST
 * whose reply is only logged. Leaderboard reads go the other way: each request names a static
 * callback, the callback queues a LeaderboardResonseItem, and LBUpdate later takes one item per
 * call, parses it and passes the outcome to m_getLeaderboardCallbackHandler. Offline items are
 * read from the native store on first access and cached in m_offlineItemData. Notification and
 * save helpers forward to the native libraries, with PlayerPrefs recording one-time steps.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using OnlineLibs;
using OnlineLibs.offlineitems;
using static OnlineLibs.AdsManager;

namespace LoopFramework
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, IAdsListener
    {
        #region Leaderboard
        [LoopDummyMethodInfo(DummyArgs = "float score")]
        public void PostScoreToLeaderboard(float score)
        {
            Utility.Log("[LoopFramework.LeaderboardHelper] PostScoreToLeaderboard() score:" + score);
            // BestScore is stored before any guard runs, so it changes even when the post below is
            // refused for being offline or logged out.
            BestScore = score;
            PostLeaderboardEntry(BestScore);
        }
        private void PostLeaderboardEntry(float score)
        {
            Utility.Log("[LoopFramework.LeaderboardHelper] PostLeaderboardEntry() score: " + score);
            // Each guard logs and returns without posting, and nothing tells the caller. The order
            // is connectivity, library initialisation, an "anonymous:" credential, then the
            // Facebook login state.
            if (!IsOnline)
            {
                Utility.LogError("[LoopFramework.LeaderboardHelper] PostLeaderboardEntry() No internet connection. Can not post score.");
                return;
            }
            if (!IsAllLibsInitialized)
            {
                Utility.LogError("[LoopFramework.LeaderboardHelper] PostLeaderboardEntry() Libraries are not initialized. Can not post score.");
                return;
            }
            if (!string.IsNullOrEmpty(GetCredential()) && GetCredential().StartsWith("anonymous:"))
            {
                Utility.LogError("[LoopFramework.LeaderboardHelper] PostLeaderboardEntry() Facebook Auto Login doesn't work correctly. Don't post score.");
                return;
            }
            if (!IsFacebookLoggedIn())
            {
                Utility.LogWarning("[LoopFramework.LeaderboardHelper] PostLeaderboardEntry() Facebook isn't logged in. Don't post score.");
                return;
            }
            // When both expiry values are set, the duration is cleared so that only the expiration
            // date remains, as the warning below says.
            if (!string.IsNullOrEmpty(mExpirationDate) && !string.IsNullOrEmpty(mExpirationDuration))
            {
                mExpirationDuration = string.Empty;
                Utility.LogWarning("[LoopFramework.LeaderboardHelper] Warning: Either EXPIRATION DATE or EXPIRATOIN DURATION should be provided but not both. Use EXPIRATION DATE for this case.");
            }
            RequestPostEntry(score);
        }
        private void RequestPostEntry(float score)
        {
            Utility.Log("[LoopFramework.LeaderboardHelper] RequestPostEntry score:" + score);

            string credential = Singleton<LoopWrapper>.Instance.GetCredential();
            string accessToken = Singleton<LoopWrapper>.Instance.GetAccessToken();
            // An empty or null token is sent as the literal text "Empty", so the access_token
            // field is never blank.
            if (string.IsNullOrEmpty(accessToken))
            {
                accessToken = "Empty";
            }
            GameConfig loopConfig = GetLoopConfig();
            // Each service URL is read in two calls: one asks for the buffer size, the second
            // fills a StringBuilder of that capacity. A size of 0 ends the post silently, with no
            // log and no request.
            int bufferSize = Gaia.TELTENO_GetServiceURLBufferSize("pandora");
            if (bufferSize == 0)
                return;
            StringBuilder pandora = new StringBuilder(bufferSize);
            Gaia.TELTENO_GetServiceURL("pandora", pandora, bufferSize);
            bufferSize = Gaia.TELTENO_GetServiceURLBufferSize("game_portal");
            if (bufferSize == 0)
                return;
            StringBuilder game_portal = new StringBuilder(bufferSize);
            Gaia.TELTENO_GetServiceURL("game_portal", game_portal, bufferSize);
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("op_code", "post_leaderboad_entry");
            wwwForm.AddField("pandora", pandora.ToString());
            wwwForm.AddField("client_id", loopConfig.client_id);
            wwwForm.AddField("credential", credential);
            wwwForm.AddField("name", mLeaderboardName);
            wwwForm.AddField("sort", (mIsAscendent ? "asc" : "desc"));
            wwwForm.AddField("display_name", DisplayName);
            // The score is written in the invariant culture, so the decimal separator is a point
            // whatever the device settings.
            wwwForm.AddField("score", score.ToString(System.Globalization.CultureInfo.InvariantCulture));
            wwwForm.AddField("replace_score_if", mReplaceScoreIf);
            wwwForm.AddField("access_token", accessToken);
            // Builds the endpoint as <game_portal>/<pid>/Scripts/EntryPoint_portal.wsgi. For
            // example, a pid of 42 gives "<game_portal>/42/Scripts/EntryPoint_portal.wsgi".
            string url = game_portal.ToString() + "/" + loopConfig.pid + "/Scripts/EntryPoint_portal.wsgi";
            // The callback only logs success data or the error code. A failed post reaches no
            // caller and is not retried here.
            HTTPUtils.SendHttpPost(url, wwwForm, (response) =>
            {
                if (response.isSuccess)
                {
                    Utility.Log("[LoopFramework.LeaderboardHelper] RequestPostEntry Result: " + response.data);
                }
                else
                {
                    Utility.LogError("[LoopFramework.LeaderboardHelper] RequestPostEntry Error: " + response.errorCode);
                }
            }, 5);
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public void GetTopLeaderboard(int maxEntryAmount = MAX_ENTRY_AMOUNT)
        {
            Utility.Log("[LoopFramework.LeaderboardHelper] GetTopLeaderboard maxEntryAmount:" + maxEntryAmount);
            // Results are not returned. The native call later invokes the callback held in slot 0
            // of s_leaderboardCallbackPtr. The four getters differ only in the leading constant,
            // the callback slot and, for location, the distance.
            Gaia.TELTENO_GetLeaderboard(1, mLeaderboardName, mIsAscendent, OFFSET, maxEntryAmount, CENTER_AROUND_USER, 0, true, s_leaderboardCallbackPtr[0]);
        }
        [LoopDummyMethodInfo(IsHidden = true)]
        public void GetAroundMeLeaderboard(int maxEntryAmount = MAX_ENTRY_AMOUNT)
        {
            Utility.Log("[LoopFramework.LeaderboardHelper] GetAroundMeLeaderboard maxEntryAmount:" + maxEntryAmount);
            Gaia.TELTENO_GetLeaderboard(2, mLeaderboardName, mIsAscendent, OFFSET, maxEntryAmount, CENTER_AROUND_USER, 0, true, s_leaderboardCallbackPtr[1]);
        }
        [LoopDummyMethodInfo(IsHidden = true)]
        public void GetFriendLeaderboard(int maxEntryAmount = MAX_ENTRY_AMOUNT)
        {
            Utility.Log("[LoopFramework.LeaderboardHelper] GetFriendLeaderboard maxEntryAmount:" + maxEntryAmount);
            Gaia.TELTENO_GetLeaderboard(3, mLeaderboardName, mIsAscendent, OFFSET, maxEntryAmount, CENTER_AROUND_USER, 0, true, s_leaderboardCallbackPtr[2]);
        }
        [LoopDummyMethodInfo(IsHidden = true)]
        public void GetLocationLeaderboard(int distance, int maxEntryAmount = MAX_ENTRY_AMOUNT)
        {
            Utility.Log("[LoopFramework.LeaderboardHelper] GetLocationLeaderboard distance:" + distance + " maxEntryAmount:" + maxEntryAmount);
            // Only this getter passes a non-zero distance. The others pass 0 in the same position.
            Gaia.TELTENO_GetLeaderboard(4, mLeaderboardName, mIsAscendent, OFFSET, maxEntryAmount, CENTER_AROUND_USER, distance, true, s_leaderboardCallbackPtr[3]);
        }
        
        /// <summary>
        /// Native code calls these callbacks through function pointers, so they must be static and
        /// carry MonoPInvokeCallback for AOT builds. They reach instance state through the
        /// singleton instead.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(Gaia.CallbackDelegate_GetLeaderboard))]
        static void OnGetTopLeaderboard(int responseCode, string response)
        {
            // No parsing happens here. The raw code and text are queued with a type tag, and
            // ProcessLeaderboard handles them when LBUpdate drains the queue.
            LeaderboardResonseItem item = new LeaderboardResonseItem();
            item.response = response;
            item.responseCode = responseCode;
            item.type = LBType.TOP;
            Singleton<LoopWrapper>.Instance.mLeaderboardResonseQueue.Enqueue(item);
        }

        [AOT.MonoPInvokeCallback(typeof(Gaia.CallbackDelegate_GetLeaderboard))]
        static void OnGetAroundMeLeaderboard(int responseCode, string response)
        {
            LeaderboardResonseItem item = new LeaderboardResonseItem();
            item.response = response;
            item.responseCode = responseCode;
            item.type = LBType.AROUND_ME;
            Singleton<LoopWrapper>.Instance.mLeaderboardResonseQueue.Enqueue(item);
        }

        [AOT.MonoPInvokeCallback(typeof(Gaia.CallbackDelegate_GetLeaderboard))]
        static void OnGetFriendsLeaderboard(int responseCode, string response)
        {
            LeaderboardResonseItem item = new LeaderboardResonseItem();
            item.response = response;
            item.responseCode = responseCode;
            item.type = LBType.FRIENDS;
            Singleton<LoopWrapper>.Instance.mLeaderboardResonseQueue.Enqueue(item);
        }        
       
        [AOT.MonoPInvokeCallback(typeof(Gaia.CallbackDelegate_GetLeaderboard))]
        static void OnGetLocationLeaderboard(int responseCode, string response)
        {
            LeaderboardResonseItem item = new LeaderboardResonseItem();
            item.response = response;
            item.responseCode = responseCode;
            item.type = LBType.LOCATION;
            Singleton<LoopWrapper>.Instance.mLeaderboardResonseQueue.Enqueue(item);
        }

        private void LBUpdate()
        {
            // Handles at most one queued response per call. Three responses waiting need three
            // LBUpdate calls before every handler invocation has happened.
            if (mLeaderboardResonseQueue.Count <= 0)
                return;
            LeaderboardResonseItem item;
            item = mLeaderboardResonseQueue.Dequeue();
            ProcessLeaderboard(item.responseCode, item.response, item.type);
        }

        private void ProcessLeaderboard(int responseCode, string response, LBType type)
        {
            // Starts as FAIL_UNKNOWN_REASON, but every branch below overwrites it, so the handler
            // always gets one of the specific codes.
            LBResultCode resultCode = LBResultCode.FAIL_UNKNOWN_REASON;
            
            Utility.Log("[LoopFramework.LeaderboardHelper] OnGetLeaderboard() responseCode:" + responseCode);
            // A response code of 0 is the only one treated as a reply. Any other code maps to
            // FAIL_INTERNAL_ERROR without looking at the text.
            if (responseCode == 0)
            {
                if (string.IsNullOrEmpty(response))
                {
                    Utility.LogError("[LoopFramework.LeaderboardHelper] OnGetLeaderboard() Response is null");
                    resultCode = LBResultCode.FAIL_EMPTY_RESULT;
                }
                else
                {
                    Utility.Log("[LoopFramework.LeaderboardHelper] OnGetLeaderboard() response: " + response);
                    try
                    {
                        // JsonUtility cannot read a bare top-level array, so the reply is wrapped
                        // as an object field. For example, "[{...}]" becomes {"Data":[{...}]},
                        // which matches LeaderboardList.Data.
                        response = "{\"Data\":" + response + "}";
                        // s_leaderboards is static and is overwritten by every successful parse,
                        // so it holds the most recent reply of any leaderboard type.
                        s_leaderboards = JsonUtility.FromJson<LeaderboardList>(response);
                        // A reply with no Data field leaves Data null, and the Length read throws.
                        // That exception is caught below and reported as
                        // FAIL_PARSE_RESPONSE_ERROR, the same as malformed JSON.
                        if (s_leaderboards.Data.Length > 0)
                        {
                            Utility.Log("[LoopFramework.LeaderboardHelper] OnGetLeaderboard() Parsed Leaderboard ID:" + s_leaderboards.Data[0].id + " TotalEntries:" + s_leaderboards.Data[0].total_entries);
                            // Only the first parsed leaderboard is used. It is tagged with the
                            // type that came from the callback, because the reply itself does not
                            // carry it.
                            s_leaderboards.Data[0].type = type;
                            resultCode = LBResultCode.SUCCESS;
                        }
                        else
                        {
                            Utility.Log("[LoopFramework.LeaderboardHelper] OnGetLeaderboard() There isn't any leaderboard");
                            resultCode = LBResultCode.FAIL_NO_LEADERBOARD;
                        }
                    }
                    catch (Exception ex)
                    {
                        Utility.LogError("[LoopFramework.LeaderboardHelper] OnGetLeaderboard() Error: " + ex.Message);
                        resultCode = LBResultCode.FAIL_PARSE_RESPONSE_ERROR;
                    }

                }
            }
            else
            {
                Utility.LogError("[LoopFramework.LeaderboardHelper] OnGetLeaderboard() Failed");
                resultCode = LBResultCode.FAIL_INTERNAL_ERROR;
            }
            // On success the handler gets the first leaderboard. On every failure code it gets
            // null, so handlers must check the code before using the data.
            if (resultCode == LBResultCode.SUCCESS)
            {
                m_getLeaderboardCallbackHandler.Invoke(resultCode, s_leaderboards.Data[0]);
            }
            else
            {
                m_getLeaderboardCallbackHandler.Invoke(resultCode, null);
            }
        }
        #endregion

        #region Offline Item
        [LoopDummyMethodInfo(IsHidden = true)]
        public OfflineItem[] OfflineItems
        {
            get
            {
                Utility.Log("[LoopFramework.OfflineItems] OfflineItems");
                // The load is lazy. When UpdateOfflineItems fails, m_offlineItemData stays null,
                // so the next access tries the native load again. Once it succeeds, the cached
                // array is returned and never refreshed here.
                if (m_offlineItemData == null)
                    UpdateOfflineItems();
                return m_offlineItemData;
            }
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public int GetItemPriceByName(string name)
        {
            // Going through the property may load the items from native storage on first use.
            OfflineItem[] items = OfflineItems;
            if (items == null)
                return -1;
            foreach (OfflineItem item in items)
            {
                // Matching ignores case and stops at the first hit, so "coins" finds an item named
                // "Coins". Only the first price entry is returned, and -1 means there is no data
                // or no match.
                if (item.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase))
                {
                    Utility.Log("[LoopFramework.OfflineItems] GetItemPriceByName(" + name + "): " + item.Prices[0].Price);
                    return item.Prices[0].Price;
                }
            }
            Utility.Log("[LoopFramework.OfflineItems] GetItemPriceByName(" + name + "): Item not found");
            return -1;
        }

        private void UpdateOfflineItems()
        {
            Utility.Log("[LoopFramework.OfflineItems] UpdateOfflineItems");
            // The initial capacity of 1 is a placeholder. The real size comes from the native
            // compute call and is set as Capacity before the data is fetched into the builder.
            StringBuilder itemsData = new StringBuilder(1);
            int result = OfflineStore.TELTENO_ComputeAndGetOfflineStoreDataSize();
            if (result == 0)
            {
                Utility.LogError("[LoopFramework.OfflineItems] Load failed: TELTENO_ComputeAndGetOfflineStoreDataSize return 0");
                return;
            }
            itemsData.Capacity = result;
            result = OfflineStore.TELTENO_GetOfflineStoreData(itemsData, itemsData.Capacity);
            // This call returns 0 on success. Any non-zero result abandons the load and leaves the
            // cache unchanged.
            if (result != 0)
            {
                Utility.LogError("[LoopFramework.OfflineItems] Load failed: TELTENO_GetOfflineStoreData return 0");
                return;
            }
            string strData = itemsData.ToString();
            OfflineItemsData offlineItemsData = OfflineItemsData.CreateFromJSON(strData);
            // A null parse result leaves m_offlineItemData untouched, so the property will try the
            // load again on its next access.
            if (offlineItemsData == null)
            {
                Utility.Log("[LoopFramework.OfflineItems] UpdateOfflineItems - No result");
                return;
            }
            Utility.Log("[LoopFramework.OfflineItems] UpdateOfflineItems - Total: " + offlineItemsData.items.Length);
            // Copies the OnlineLibs.offlineitems records, named with full qualification, into the
            // wrapper's own OfflineItem, OfflinePrice and OfflineBundleItem objects, renaming the
            // snake_case fields.
            m_offlineItemData = new OfflineItem[offlineItemsData.items.Length];
            for (int i = 0; i < offlineItemsData.items.Length; i++)
            {
                OnlineLibs.offlineitems.OfflineItem item = offlineItemsData.items[i];
                m_offlineItemData[i] = new OfflineItem();

                m_offlineItemData[i].Name = item.name;
                m_offlineItemData[i].ID = item._id;
                m_offlineItemData[i].Amount = item.amount;
                m_offlineItemData[i].ReplacedAmount = item.replaced_amount;

                m_offlineItemData[i].Prices = new OfflinePrice[item.prices.Length];
                for (int j = 0; j < item.prices.Length; j++)
                {
                    OnlineLibs.offlineitems.OfflinePrice price = item.prices[j];

                    m_offlineItemData[i].Prices[j] = new OfflinePrice();
                    m_offlineItemData[i].Prices[j].Currency = price.currency;
                    m_offlineItemData[i].Prices[j].Price = price.price;
                    m_offlineItemData[i].Prices[j].ReplacedPrice = price.replaced_price;
                }
                // A missing bundle list stays null instead of becoming an empty array. Readers
                // such as OfflineItemsToString test Bundles for null.
                if (item.bundle != null)
                {
                    m_offlineItemData[i].Bundles = new OfflineBundleItem[item.bundle.Length];
                    for (int j = 0; j < item.bundle.Length; j++)
                    {
                        OnlineLibs.offlineitems.OfflineBundleItem bundleitem = item.bundle[j];

                        m_offlineItemData[i].Bundles[j] = new OfflineBundleItem();
                        m_offlineItemData[i].Bundles[j].Item = bundleitem.item;
                        m_offlineItemData[i].Bundles[j].Quantity = bundleitem.quantity;
                        m_offlineItemData[i].Bundles[j].ReplacedQuantity = bundleitem.replaced_quantity;
                    }
                }
                else
                {
                    m_offlineItemData[i].Bundles = null;
                }
            }
            Utility.Log("[LoopFramework.OfflineItems] UpdateOfflineItems Done");
        }

        public string OfflineItemsToString()
        {
            string retVal = string.Empty;
            // Reads the cached field directly and never starts a load, so it reports "Offline
            // items is empty" until something has used OfflineItems. One item with two prices and
            // no bundles gives 1 header line, 5 item lines and 6 price lines.
            if (m_offlineItemData != null && m_offlineItemData.Length > 0)
            {
                retVal += "Total Items: " + m_offlineItemData.Length + "\n";
                for (int i = 0; i < m_offlineItemData.Length; i++)
                {
                    retVal += "[" + i + "] Name          : " + m_offlineItemData[i].Name + "\n";
                    retVal += "    ID            : " + m_offlineItemData[i].ID + "\n";
                    retVal += "    Amount        : " + m_offlineItemData[i].Amount + "\n";
                    retVal += "    Replace Amount: " + m_offlineItemData[i].ReplacedAmount + "\n";
                    retVal += "    Num of price types: " + m_offlineItemData[i].Prices.Length + "\n";
                    for (int j = 0; j < m_offlineItemData[i].Prices.Length; j++)
                    {
                        retVal += "        Currency      : " + m_offlineItemData[i].Prices[j].Currency + "\n";
                        retVal += "        Price         : " + m_offlineItemData[i].Prices[j].Price + "\n";
                        retVal += "        Replaced Price: " + m_offlineItemData[i].Prices[j].ReplacedPrice + "\n";
                    }
                    if (m_offlineItemData[i].Bundles != null)
                    {
                        retVal += "    Num of bundles: " + m_offlineItemData[i].Bundles.Length + "\n";
                        for (int j = 0; j < m_offlineItemData[i].Bundles.Length; j++)
                        {
                            retVal += "        Item             : " + m_offlineItemData[i].Bundles[j].Item + "\n";
                            retVal += "        Quantity         : " + m_offlineItemData[i].Bundles[j].Quantity + "\n";
                            retVal += "        Replaced Quantity: " + m_offlineItemData[i].Bundles[j].ReplacedQuantity + "\n";
                        }
                    }
                }
            }
            else
            {
                retVal += "Offline items is empty";
            }
            return retVal;
        }
        #endregion

        #region PushNotification
        public bool EnableLocalPushNotification { get; set; }
        public bool EnableOnlinePushNotification { get; set; }

        public void Start_PushNofication()
        {
            Utility.Log("[LoopFramework] Start_PushNofication()");
            // Both flags start off, so every notification call below does nothing until the caller
            // enables a flag after this runs.
            EnableLocalPushNotification = false;
            EnableOnlinePushNotification = false;
        }

        public void RegisterOnlinePN()
        {
            if (!EnableOnlinePushNotification)
            {
                Utility.LogWarning("[LoopFramework] RegisterOnlinePN() PN is disabled!");
                return;
            }
            // The PlayerPrefs flag makes registration a one-time step that survives restarts. It
            // is written right after the native call returns, without checking any result.
            int didOnlinePNRegister = PlayerPrefs.GetInt(DID_ONLINE_PN_REGISTER_KEY);
            Utility.Log("[LoopFramework] RegisterOnlinePN() didOnlinePNRegister:" + (didOnlinePNRegister != UNREGISTERRED));
            if (didOnlinePNRegister == UNREGISTERRED)
            {
                Utility.Log("[LoopFramework] RegisterOnlinePN() Registering...");
                OnlineLibsUtils.TELTENO_RegisterForPushNotifications();
                didOnlinePNRegister = REGISTERRED;
                PlayerPrefs.SetInt(DID_ONLINE_PN_REGISTER_KEY, didOnlinePNRegister);
                Utility.Log("[LoopFramework] RegisterOnlinePN() Success");
            }
        }

        [LoopDummyMethodInfo(DummyArgs = "System.String subject, System.String body, PushNotificationType.E_Type type, UInt32 delay")]
        public void SendLocalPN(string subject, string body, PushNotificationType.E_Type type, uint delay)
        {
            // Both SendLocalPN overloads stop quietly when local notifications are disabled. This
            // overload turns the enum into its string through PushNotificationType.GetString, and
            // the other passes the type string through as given.
            if (!EnableLocalPushNotification)
                return;
            Utility.Log("[LoopFramework] SendLocalPN");
            // soundPath is whatever SetNotificationSoundPath stored last.
            OnlineLibsUtils.TELTENO_SendLocalNotification(subject, body, PushNotificationType.GetString(type),
                delay, soundPath);
        }

        public void SendLocalPN(string subject, string body, string type, uint delay)
        {
            if (!EnableLocalPushNotification)
                return;
            Utility.Log("[LoopFramework] SendLocalPN");
            OnlineLibsUtils.TELTENO_SendLocalNotification(subject, body, type, delay, soundPath);
        }

        public void CancelAllLocalNotifications()
        {
            if (!EnableLocalPushNotification)
                return;
            Utility.Log("[LoopFramework] CancelAllLocalNotifications");
            OnlineLibsUtils.TELTENO_CancelAllLocalNotifications();
        }

        public void AskForNotificationPermission()
        {
            // Either enabled flag is enough to ask. As with registration, the PlayerPrefs marker
            // means the native prompt is requested once and later calls only log.
            if (!EnableLocalPushNotification && !EnableOnlinePushNotification)
                return;
            
            Utility.Log("[LoopFramework] AskForNotificationPermission");
            int didPNAskPermission = PlayerPrefs.GetInt(DID_PN_ASK_PERMISSION);
            Utility.Log("[LoopFramework] AskForNotificationPermission() didPNAskPermission:" + (didPNAskPermission != PN_PERMISSION_NOT_ASKED));
            if (didPNAskPermission == PN_PERMISSION_NOT_ASKED)
            {
                Utility.Log("[LoopFramework] AskForNotificationPermission() asking...");
                OnlineLibsUtils.TELTENO_AskForNotificationPermission();
                didPNAskPermission = PN_PERMISSION_ASKED;
                PlayerPrefs.SetInt(DID_PN_ASK_PERMISSION, didPNAskPermission);
            }
        }

        [LoopDummyMethodInfo(DummyArgs = "System.String path")]
        public void SetNotificationSoundPath(string path)
        {
            soundPath = path;
        }
        #endregion

        #region SaveLoad

        #region Saving&Loading Data (safe)

        public void Save(string fileName, string data)
        {
            Utility.Log("[LoopFramework.SaveHelper] Save to file " + fileName);
            Utility.Log("[LoopFramework.SaveHelper] Save data = " + data);
            // The length passed is data.Length, the character count of the string.
            SaveGameManager.TELTENO_SaveGame(fileName, data, data.Length);
        }

        public string Load(string fileName)
        {
            Utility.Log("[LoopFramework.SaveHelper] Load from file " + fileName);
            IntPtr data = new IntPtr(0);
            int size = 0;
            // The native call fills the pointer and size through ref. Any non-zero result is
            // logged and returned as an empty string, the same value as an empty save.
            int result = SaveGameManager.TELTENO_LoadGame(fileName, ref data, ref size);
            
            if (result != 0)
            {
                Utility.Log("[LoopFramework.SaveHelper] Can not load file, error code: " + result);
                return string.Empty;
            }

            if (size > 0)
            {
                // PtrToStringAnsi reads up to the first null byte, and the result is then cut to
                // the reported size. For example, with a size of 5 and "helloXYZ" in the buffer,
                // "hello" is returned.
                string strSave = Marshal.PtrToStringAnsi(data);
                Utility.Log("[LoopFramework.SaveHelper] Load size: " + size);
                Utility.Log("[LoopFramework.SaveHelper] Load save string: " + strSave);
                if (size < strSave.Length)
                    strSave = strSave.Substring(0, size);
                return strSave;
            }
            else
                return string.Empty;
        }

        #endregion Saving&Loading Data (safe)

        #region Saving&Loading Data (unsafe)

        public void SaveFileUnSafe(string key, string val)
        {
            // Each key gets the PLAYER_PREF_KEYSPACE prefix, so "level" is stored as
            // PLAYER_PREF_KEYSPACE + "level". LoadFileUnSafe adds the same prefix, so names
            // round-trip between the two.
            PlayerPrefs.SetString(PLAYER_PREF_KEYSPACE + key, val);
        }

        public string LoadFileUnSafe(string name)
        {
            // PlayerPrefs.GetString returns an empty string for a key that was never saved.
            return PlayerPrefs.GetString(PLAYER_PREF_KEYSPACE + name);
        }
        #endregion Saving&Loading Data (unsafe)

        #endregion SaveLoad
    }
}
