/*
 * Runs the cosmetic gacha shop: it loads the store items and the weighted prize tables from
 * GameDB, splits flowers and themes into ShopItem lists for the UI, draws random prizes and grants
 * them through the profile inventory, and tracks the timed limited-gacha offer. Init must run
 * first; it builds the singleton and calls QueryGameDB and then SeparateStoreItemList, which
 * relies on storeItemList. UpdateStoreList then marks owned items as UNLOCKED, and every draw
 * calls UpdateGachaConfig so that prize rows with nothing left to win are skipped. The offer
 * timers live in one GachaSave value that ParseSave loads, GetSaveString writes out, and Update
 * and the SetX methods move forward.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class GachaShopMgr
{
    /// <summary>
    /// Config status of a store item. Only GACHABLE items can be drawn, DEFAULT items are the free
    /// starting items, and UNAVAILABLE items are kept out of the shop lists. UpdateStoreList
    /// overwrites the status with UNLOCKED once the player owns the item.
    /// </summary>
    public enum StoreItemStatus
    {
        DEFAULT, UNAVAILABLE, GACHABLE, DAILYREWARD, UNLOCKED
    };

    /// <summary>
    /// One row of the OFFCFG_HEAD "Store" config. It holds the status as mutable state, and
    /// GetGachaItem and UpdateStoreList read and change it.
    /// </summary>
    public class StoreItem
    {
        public GachaShopMgr.StoreItemStatus storeItemStatus;
        public GlobalDefine.ItemType type;
        public string id;
        public string iconName;
        public string key;
        public GlobalDefine.Rarity rarity;
        public bool isLocked;
        public string name;

        public StoreItem(string id, string key, string name, GlobalDefine.ItemType type, GachaShopMgr.StoreItemStatus status, string iconName, GlobalDefine.Rarity rarity)
        {
            this.id = id;
            this.type = type;
            this.storeItemStatus = status;
            this.iconName = iconName;
            this.isLocked = true;
            this.rarity = rarity;
            this.key = key;
            this.name = name;
        }
    }

    /// <summary>
    /// Each value before Totals is both an index into GachaList and the name of its CRM_HEAD table.
    /// For example, GachaCoins reads CRM_HEAD["GachaCoins"] into GachaList[0]. Totals only gives
    /// the table count.
    /// </summary>
    public enum GachaType
    {
        GachaCoins, GachaIV, GachaLimit, GachaTutorial, GachaHourlyReward, Totals
    }

    /// <summary>
    /// One weighted prize row. For non-gold rows, type and rarity pick the pool of GACHABLE store
    /// items, percentage is a relative weight, and outOfStock is recomputed by UpdateGachaConfig
    /// before each draw.
    /// </summary>
    public class GachaConfigRow
    {
        public GlobalDefine.ItemType type;
        public GlobalDefine.Rarity rarity;
        public int amount;
        public float percentage;
        public bool outOfStock;
    }

    public class GachaReward
    {
        public GlobalDefine.ItemType type;
        public GlobalDefine.Rarity rarity;
        public int amount;
        public string id;
        public string name;
        public Sprite icon;
    }

    /// <summary>
    /// Stays null until Init runs, so Instance returns null before that.
    /// </summary>
    private static GachaShopMgr instance;
    /// <summary>
    /// Overwritten from the "Open Gacha" global config in QueryGameDB.
    /// </summary>
    private int gachaPrice = 800;
    private List<GachaShopMgr.StoreItem> storeItemList;
    private List<ShopItem> flowerShopList;
    public int UnlockedFlowerTotal;
    public int UnlockedThemeTotal;
    private List<ShopItem> themeShopList;
    private List<string> newFlowerList;
    private List<string> newThemeList;
    private string ShopItemIconPath = "Textures/UI/ShopIcon/";
    /// <summary>
    /// Indexed by (int)GachaType, with one list of prize rows per table, in the same order as the
    /// enum.
    /// </summary>
    private List<List<GachaConfigRow>> GachaList;
    /// <summary>
    /// Both timer values are in seconds. The initializers are replaced by the CRM_GlobalConfig
    /// integer values on every QueryGameDB.
    /// </summary>
    private float LimitedGachaAvailableTime = 60f;
    private float LimitedGachaAppearCooldownTime = 10f;
    /// <summary>
    /// Because this is a struct held in a field, assignments such as
    /// gachaSave.nextTimeLimitedGachaCheck = ... change the stored state directly. A copy in a
    /// local would not.
    /// </summary>
    private GachaSave gachaSave;
    /// <summary>
    /// Set by ParseSave. Until then, Update does no timer work, so the saved times are never acted
    /// on before they are loaded.
    /// </summary>
    private bool isFinishInit;
    /// <summary>
    /// Filled by SeparateStoreItemList with the ID of the first DEFAULT theme in config order, or
    /// left empty if there is none. FlowerDefaultID works the same way for flowers.
    /// </summary>
    public string ThemeDefaultID;
    public string FlowerDefaultID;

    public static GachaShopMgr Instance
    {
        get
        {
            return GachaShopMgr.instance;
        }
    }

    /// <summary>
    /// Calling Init again keeps the existing instance but runs Setup again. That rebuilds every
    /// list, clears the new-item lists and calls RegisterGameCampaignUpdate again.
    /// </summary>
    public static void Init()
    {
        if (instance == null)
        {
            instance = new GachaShopMgr();
        }
        instance.Setup();
    }

    public List<string> NewFlowerList
    {
        get
        {
            return newFlowerList;
        }
    }

    public List<string> NewThemeList
    {
        get
        {
            return newThemeList;
        }
    }

    public int GachaPrice
    {
        get
        {
            return this.gachaPrice;
        }
        private set
        {

        }
    }

    public DateTime NextTimeLimitedGachaShow
    {
        get
        {
            return this.gachaSave.nextTimeLimitedGachaCheck;
        }
        private set
        {

        }
    }

    public DateTime NexTimeLimitedGachaDisappear
    {
        get
        {
            return this.gachaSave.nextTimeLimitedGachaDisapear;
        }
        private set
        {

        }
    }

    private void Setup()
    {
        newFlowerList = new List<string>();
        newThemeList = new List<string>();
        QueryGameDB();
        SeparateStoreItemList();

        // After a campaign update, GameDB calls RefreshGameDB, which reloads the config and
        // reapplies the ownership state.
        GameDB.Instance.RegisterGameCampaignUpdate(RefreshGameDB);
    }

    private void QueryGameDB()
    {
        //load stroeItem
        storeItemList = new List<GachaShopMgr.StoreItem>();

        // These are read with AsInt, so any fractional config value is truncated before it is
        // stored in the float fields.
        LimitedGachaAppearCooldownTime = GameDB.Instance.CRM_GlobalConfig["LimitedGachaAppearCooldownTime"]["Value"].AsInt;
        LimitedGachaAvailableTime = GameDB.Instance.CRM_GlobalConfig["LimitedGachaAvailableTime"]["Value"].AsInt;

        SimpleJSON.JSONArray shopjson = GameDB.Instance.OFFCFG_HEAD["Store"].AsArray;

        for (int i = 0; i < shopjson.Count; i++)
        {
            GachaShopMgr.StoreItemStatus status = Utility.ParseStringToEnum<GachaShopMgr.StoreItemStatus>(shopjson[i].AsObject["Status"].Value);
            GlobalDefine.ItemType type = Utility.ParseStringToEnum<GlobalDefine.ItemType>(shopjson[i].AsObject["Type"].Value);
            // Rarity goes through Enum.Parse, which is case-sensitive and throws on a name outside
            // GlobalDefine.Rarity.
            GlobalDefine.Rarity rarity = (GlobalDefine.Rarity)Enum.Parse(typeof(GlobalDefine.Rarity), (string)shopjson[i].AsObject["Rarity"]);
            string id = shopjson[i].AsObject["ID"].Value;
            string iconName = shopjson[i].AsObject["IconName"].Value;
            string key = shopjson[i].AsObject["Key"].Value;
            string name = shopjson[i].AsObject["Name"].Value;
            storeItemList.Add(new GachaShopMgr.StoreItem(id, key, name, type, status, iconName, rarity));
        }


        gachaPrice = GameDB.Instance.CRM_GlobalConfig["Open Gacha"]["Value"].AsInt;


        GachaList = new List<List<GachaConfigRow>>();

        for (int i = 0; i < (int)GachaShopMgr.GachaType.Totals; i++)
        {
            List<GachaConfigRow> rows = new List<GachaConfigRow>();
            GachaShopMgr.GachaType type = (GachaShopMgr.GachaType)i;

            // type.ToString() gives the enum name, so the table key matches the enum exactly, and
            // renaming a GachaType value changes which table is read.
            SimpleJSON.JSONArray jsonlist = GameDB.Instance.CRM_HEAD[type.ToString()].AsArray;
            for (int index = 0; index < jsonlist.Count; index++)
            {
                SimpleJSON.JSONNode node = jsonlist[index].AsObject;
                GachaShopMgr.GachaConfigRow item = new GachaShopMgr.GachaConfigRow();
                item.type = Utility.ParseStringToEnum<GlobalDefine.ItemType>(node["ItemType"].Value);
                item.percentage = node["Percentage"].AsFloat;
                item.amount = node["Amount"].AsInt;
                item.rarity = Utility.ParseStringToEnum<GlobalDefine.Rarity>(node["Rarity"].Value);
                // Every row starts in stock. UpdateGachaConfig decides the real stock before any
                // draw.
                item.outOfStock = false;
                rows.Add(item);
            }
            GachaList.Add(rows);
        }
    }

    /// <summary>
    /// Builds fresh ShopItem lists from storeItemList, so it must run after QueryGameDB. Every
    /// ShopItem starts locked with priority 1000 until UpdateStoreList runs. Items of a type other
    /// than FLOWER or THEME are dropped.
    /// </summary>
    private void SeparateStoreItemList()
    {
        flowerShopList = new List<ShopItem>();
        themeShopList = new List<ShopItem>();

        ThemeDefaultID = string.Empty;
        FlowerDefaultID = string.Empty;
        for (int i = 0; i < storeItemList.Count; i++)
        {
            if (storeItemList[i].storeItemStatus == GachaShopMgr.StoreItemStatus.UNAVAILABLE)
            {
                continue;
            }
            ShopItem item = new ShopItem();
            item.id = storeItemList[i].id;
            item.isLocked = true;
            item.rarity = storeItemList[i].rarity;
            // UpdateStoreList lowers this to the item's index in the inventory's unlocked list.
            // Owned items therefore get 0, 1, 2 and so on, while items not owned keep 1000.
            item.priority = 1000;
            item.name = storeItemList[i].name;

            if (storeItemList[i].type == GlobalDefine.ItemType.FLOWER)
            {
                item.iconAssetPath = ShopItemIconPath + "Flower/"+storeItemList[i].iconName;
                if (storeItemList[i].storeItemStatus != GachaShopMgr.StoreItemStatus.UNAVAILABLE)
                {
                    flowerShopList.Add(item);
                }
                // Only the first DEFAULT flower in config order becomes FlowerDefaultID. Later
                // DEFAULT flowers are skipped because the ID is already set.
                if (string.IsNullOrEmpty(FlowerDefaultID) && storeItemList[i].storeItemStatus == GachaShopMgr.StoreItemStatus.DEFAULT)
                {
                    FlowerDefaultID = string.Copy(storeItemList[i].id);
                }
            }
            else if (storeItemList[i].type == GlobalDefine.ItemType.THEME)
            {
                item.iconAssetPath = ShopItemIconPath + "Theme/" + storeItemList[i].iconName;
                if (storeItemList[i].storeItemStatus != GachaShopMgr.StoreItemStatus.UNAVAILABLE)
                {
                    themeShopList.Add(item);
                }
                if (string.IsNullOrEmpty(ThemeDefaultID) && storeItemList[i].storeItemStatus == GachaShopMgr.StoreItemStatus.DEFAULT)
                {
                    ThemeDefaultID = string.Copy(storeItemList[i].id);
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 on success. If loading, splitting or applying ownership throws, it returns
    /// GameDB.ERROR_CODE.GACHA, and the lists may then be left part-rebuilt.
    /// </summary>
    public int RefreshGameDB()
    {
        try
        {
            QueryGameDB();
            SeparateStoreItemList();
            // This must come last. QueryGameDB resets every status to the config value and
            // SeparateStoreItemList makes new locked ShopItems, so ownership has to be applied
            // again.
            UpdateStoreList();
        }
        catch
        {
            return (int)GameDB.ERROR_CODE.GACHA;
        }

        return 0;
    }

    /// <summary>
    /// Collects the IDs whose status is still DEFAULT. An item already turned to UNLOCKED by
    /// UpdateStoreList is not returned. Both out lists are new and empty when nothing matches.
    /// </summary>
    public void UnlockDefaultItem(out List<string> unlockFlowerList, out List<string> unlockThemeList)
    {
        unlockFlowerList = new List<string>();
        unlockThemeList = new List<string>();
        for (int i = 0; i < storeItemList.Count; i++)
        {
            if (storeItemList[i].storeItemStatus == StoreItemStatus.DEFAULT)
            {
                if (storeItemList[i].type == GlobalDefine.ItemType.FLOWER)
                {
                    unlockFlowerList.Add(storeItemList[i].id);
                }
                else if (storeItemList[i].type == GlobalDefine.ItemType.THEME)
                {
                    unlockThemeList.Add(storeItemList[i].id);
                }
            }
        }
    }

    /// <summary>
    /// Returns the shared list itself, not a copy. Only unlocked entries get their sprite loaded,
    /// so locked entries keep whatever icon they had, which is null on a freshly built list.
    /// </summary>
    public List<ShopItem> GetFlowerList()
    {
        for (int i=0; i<flowerShopList.Count; i++)
        {
            if (flowerShopList[i].isLocked == false)
            {
                InternalLoadImage(flowerShopList[i]);
            }
        }
        return flowerShopList;
    }

    public List<ShopItem> GetThemeList()
    {
        for (int i = 0; i < themeShopList.Count; i++)
        {
            if (themeShopList[i].isLocked == false)
            {
                InternalLoadImage(themeShopList[i]);
            }
        }
        return themeShopList;
    }

    /// <summary>
    /// Passes each entry's icon to Resources.UnloadAsset without clearing the icon field on the
    /// ShopItem.
    /// </summary>
    public void UnloadShopIcon()
    {
        flowerShopList.ForEach((ShopItem item) => 
        {
            Resources.UnloadAsset(item.icon);
        });
        themeShopList.ForEach((ShopItem item) => 
        {
            Resources.UnloadAsset(item.icon);
        });
    }

    /// <summary>
    /// A GOLD request always builds a new unlocked item with the soft-currency icon. FLOWER and
    /// THEME requests return the shared list entry, matched by exact, case-sensitive ID.
    /// </summary>
    public ShopItem GetShopItemByID(GlobalDefine.ItemType type, string id)
    {
        ShopItem item = null;
        switch (type)
        {
            case GlobalDefine.ItemType.GOLD:
                item = new ShopItem();
                item.iconAssetPath = ShopItemIconPath+ "ic_softcurrency_dailyreward";
                item.id = id;
                item.rarity = GlobalDefine.Rarity.COMMON;
                item.isLocked = false;
                break;
            case GlobalDefine.ItemType.FLOWER:
                item = this.flowerShopList.Find((ShopItem x) => { return x.id.Equals(id); });
                break;
            case GlobalDefine.ItemType.THEME:
                item = this.themeShopList.Find((ShopItem x) => { return x.id.Equals(id); });
                break;
        }
        // If the flower or theme id is not found, or the type is another type, null is returned.
        if (item != null)
            InternalLoadImage(item);
        return item;
    }

    /// <summary>
    /// Loads lazily from Resources. If the path does not resolve, Load gives null and the load is
    /// tried again on the next call.
    /// </summary>
    private void InternalLoadImage(ShopItem itm)
    {
        if (itm.icon != null)
        {
            return;
        }
        itm.icon = Resources.Load<Sprite>(itm.iconAssetPath);
    }

    /// <summary>
    /// Pulls the owned flower and theme IDs from the inventory. It marks the matching store items
    /// UNLOCKED, which removes them from the GACHABLE pool, and unlocks and reorders the matching
    /// ShopItems.
    /// </summary>
    public void UpdateStoreList()
    {
        List<string> flowerData = ProfileMgr.Instance.Inventory.GetFlowerUnlockedList();
        List<string> themeData = ProfileMgr.Instance.Inventory.GetThemUnlockedList();

        for (int i = 0; i < storeItemList.Count; i++)
        {
            if (storeItemList[i].type == GlobalDefine.ItemType.FLOWER)
            {
                for (int j = 0; j < flowerData.Count; j++)
                {
                    if (flowerData[j].Equals(storeItemList[i].id))
                    {
                        storeItemList[i].storeItemStatus = GachaShopMgr.StoreItemStatus.UNLOCKED;
                    }
                }
            }
            else if (storeItemList[i].type == GlobalDefine.ItemType.THEME)
            {
                for (int j = 0; j < themeData.Count; j++)
                {
                    if (themeData[j].Equals(storeItemList[i].id))
                    {
                        storeItemList[i].storeItemStatus = GachaShopMgr.StoreItemStatus.UNLOCKED;
                    }
                }
            }
        }


        // When an ID appears more than once in flowerData, the later index wins as the priority.
        for (int i = 0; i < this.flowerShopList.Count; i++)
        {
            for (int j = 0; j < flowerData.Count; j++)
            {
                if (flowerShopList[i].id.Equals(flowerData[j]))
                {
                    flowerShopList[i].isLocked = false;
                    flowerShopList[i].priority = j;
                }
                else
                {

                }
            }
        }

        for (int i = 0; i < themeShopList.Count; i++)
        {
            for (int j = 0; j < themeData.Count; j++)
            {
                if (themeShopList[i].id.Equals(themeData[j]))
                {
                    themeShopList[i].isLocked = false;
                    themeShopList[i].priority = j;
                }
                else
                {

                }
            }
        }
    }

    /// <summary>
    /// The pool that both draws and stock checks use. Only items still marked GACHABLE are
    /// included, so owned items are excluded once UpdateStoreList has run.
    /// </summary>
    private List<StoreItem> GetGachableList()
    {
        List<StoreItem> list = new List<StoreItem>();
        for (int i = 0; i < storeItemList.Count; i++)
        {
            if (storeItemList[i].storeItemStatus == StoreItemStatus.GACHABLE)
            {
                list.Add(storeItemList[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// Checks only the GachaCoins table. It returns true when at least one non-gold row there still
    /// has a matching GACHABLE item, so a table with only gold rows gives false.
    /// </summary>
    public bool IsGachable()
    {
        UpdateGachaConfig();
        // i is fixed at the GachaCoins index and only j moves through the rows.
        for (int i = (int)GachaShopMgr.GachaType.GachaCoins, j = 0; j < GachaList[i].Count; j++)
        {
            if (GachaList[i][j].type != GlobalDefine.ItemType.GOLD && GachaList[i][j].outOfStock == false)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Starts a new offer window only when the current time is past both saved times. For example,
    /// with a cooldown of 600 and an available time of 3600, the offer disappears at now + 600 s
    /// and the next check is at now + 3600 s. The save is written twice.
    /// </summary>
    public void SetLimitedGachaDisappear()
    {
        DateTime now = Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
        // in case of force close phone clock time turn back
        if (now > gachaSave.nextTimeLimitedGachaDisapear && now > gachaSave.nextTimeLimitedGachaCheck)
        {
            gachaSave.nextTimeLimitedGachaDisapear = now.AddSeconds(LimitedGachaAppearCooldownTime);
            SetNextTimeLimitedGachaShow();
            Singleton<GameSaveMgr>.Instance.Save();
        }
        Debug.Log("GachaLimit SetLimitedGachaDisappear m_nextTimeLimitedGachaDisapear " + gachaSave.nextTimeLimitedGachaDisapear);
    }

    /// <summary>
    /// Setting MinValue ends the offer at once. IsLimitGachableAvailable then returns false,
    /// because no time is earlier than MinValue, and Update skips its expiry handling.
    /// </summary>
    public void GotTheLimitedAdsReward()
    {
        gachaSave.nextTimeLimitedGachaDisapear = DateTime.MinValue;
        Singleton<GameSaveMgr>.Instance.Save();
    }

    public void SetNextTimeLimitedGachaShow()
    {
        DateTime now = Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
        gachaSave.nextTimeLimitedGachaCheck = now.AddSeconds(LimitedGachaAvailableTime);
        Singleton<GameSaveMgr>.Instance.Save();
        Debug.Log("GachaLimit SetNextTimeLimitedGachaShow nextTimeLimitedGachaCheck " + gachaSave.nextTimeLimitedGachaCheck);
    }

    /// <summary>
    /// The result is negative once the offer has ended. It is also very large and negative after
    /// GotTheLimitedAdsReward or an expiry, because both set the time to MinValue.
    /// </summary>
    public TimeSpan GetLimitedTime()
    {
        return this.gachaSave.nextTimeLimitedGachaDisapear - Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
    }

    /// <summary>
    /// True when the next check time has passed or an offer is still running, and the GachaCoins
    /// table still has something non-gold to win.
    /// </summary>
    public bool IsNeedCheckLimitedAds()
    {
        DateTime now = Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
        Debug.Log("GachaLimit IsNeedCheckLimitedAds nextTimeLimitedGachaCheck " + gachaSave.nextTimeLimitedGachaCheck);
        return (now > gachaSave.nextTimeLimitedGachaCheck || now < gachaSave.nextTimeLimitedGachaDisapear) && IsGachable();
    }

    /// <summary>
    /// Time left until the next check. It is negative once the check time has passed, including
    /// when the check time is still MinValue.
    /// </summary>
    public TimeSpan DelayTimeToCheckLimitedAds()
    {
        DateTime now = Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
        return gachaSave.nextTimeLimitedGachaCheck - now;
    }

    public bool IsLimitGachableAvailable()
    {
        DateTime now = Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
        if (now < gachaSave.nextTimeLimitedGachaDisapear)
        {
            return IsGachable();
        }
        return false;
    }



    /// <summary>
    /// dt is not used; expiry is decided from the synced clock. When a running offer passes its end
    /// time, the method clears it to MinValue and schedules the next check by the available time.
    /// </summary>
    public void Update(float dt)
    {
        if (isFinishInit && this.gachaSave.nextTimeLimitedGachaDisapear != DateTime.MinValue)
        {
            DateTime now = Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
            if (now > this.gachaSave.nextTimeLimitedGachaDisapear)
            {
                gachaSave.nextTimeLimitedGachaDisapear = DateTime.MinValue;
                SetNextTimeLimitedGachaShow();
                Singleton<GameSaveMgr>.Instance.Save();
            }
        }
    }

    /// <summary>
    /// Draws one prize from the table for type and grants it. Gold goes to the reward box. A flower
    /// or theme is unlocked, added to the new-item list and removed from future draws. An empty
    /// table returns a reward of type NONE with amount 0, and a table where no row can be picked
    /// returns null.
    /// </summary>
    public GachaReward GetGachaItem(GachaType type)
    {
        UpdateGachaConfig();
        GachaReward reward = new GachaReward();
        reward.type = GlobalDefine.ItemType.NONE;
        reward.amount = 0;
        reward.id = string.Empty;
        reward.amount = 0;

        // Throws if type is Totals, because GachaList only has entries for the real tables.
        List<GachaConfigRow> list = GachaList[(int)type];

        // source is only used in the last tracking branch for a non-gold prize, which is reached
        // by GachaIV and GachaLimit.
        TrackingEvents.TRACKING_INCOME_SOURCE source = TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_DAILY_REWARD;
        switch (type)
        {
            case GachaType.GachaCoins:
                source = TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_DAILY_REWARD;
                break;
            case GachaType.GachaIV:
                source = TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_WATCH_ADS_FROM_GACHA;
                break;
            case GachaType.GachaLimit:
                source = TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_LIMIT_TIME_OFFER_FROM_MAIN_MENU;
                break;
            case GachaType.GachaTutorial:
                source = TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_TUTORIAL_GIFT;
                break;
        }

        if (list.Count <= 0)
        {
            return reward;
        }

        // Weighted pick. For example, with weights 50, 30 and 20 where the 30 row is out of stock,
        // the total is 70. A random value of 60 skips the first row, because 60 is not below 50,
        // skips the out-of-stock row, reaches 70 on the third row and picks it.
        float percentageTotal = 0f;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].outOfStock)
            {
                continue;
            }
            percentageTotal += list[i].percentage;
        }

        GachaConfigRow resultRow = null;
        float random = UnityEngine.Random.Range(0f, percentageTotal);
        float percentageSum = 0f;
        Debug.Log("Gacha random " + random);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].outOfStock || list[i].percentage <= 0)
            {
                continue;
            }
            percentageSum += list[i].percentage;
            if (random < percentageSum)
            {
                Debug.Log("Gacha row id " + i);
                resultRow = list[i];
                break;
            }
        }

        // Reached when, for example, every in-stock row has weight 0: the total is 0 and the loop
        // skips every row.
        if (resultRow == null)
        {
            return null;
        }

        // Gold does not depend on store stock. The amount comes straight from the row, and only
        // hourly and IV draws are tracked for gold.
        if (resultRow.type == GlobalDefine.ItemType.GOLD)
        {
            reward.type = resultRow.type;
            reward.amount = resultRow.amount;
            reward.icon = Resources.Load<Sprite>(ShopItemIconPath + "ic_softcurrency_dailyreward");
            ProfileMgr.Instance.Inventory.PutGoldToRewardBox(reward.amount);
            if (type == GachaType.GachaHourlyReward)
            {
                Singleton<TrackingMgr>.Instance.SendTrackingIncome(TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_FREE_REWARD_ICON_FROM_MAIN_MENU, 0, 0, 0, 0, 0, (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore(), reward.amount);
            }
            else if (type == GachaType.GachaIV)
            {
                Singleton<TrackingMgr>.Instance.SendTrackingIncome(TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_WATCH_ADS_FROM_GACHA, 0, 0, 0, 0, 0, (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore(), reward.amount);
            }

            return reward;
        }

        // UpdateGachaConfig, called at the start of this method, marked rows with no matching
        // GACHABLE item as out of stock. The row picked above therefore has at least one candidate
        // here.
        List<StoreItem> gachableList = GetGachableList();
        List<StoreItem> resultList = gachableList.FindAll(
            x => x.type == resultRow.type && x.rarity == resultRow.rarity);

        // The integer Range excludes its maximum, so index runs from 0 to Count - 1. This gives
        // each matching item equal odds.
        int index = UnityEngine.Random.Range(0, resultList.Count);
        reward.type = resultList[index].type;
        reward.id = resultList[index].id;
        reward.rarity = resultList[index].rarity;
        reward.amount = 1;

        string itemName = Instance.GetStoreItemByID(reward.id).key;
        // The enum name is built from the store key. For example, key "rose" becomes
        // "TRACKING_ITEM_NAME_ROSE".
        TrackingEvents.TRACKING_ITEM_NAME itemTrackingName = Utility.ParseStringToEnum<TrackingEvents.TRACKING_ITEM_NAME>("TRACKING_ITEM_NAME_" + itemName.ToUpper());


        if (reward.type == GlobalDefine.ItemType.FLOWER)
        {
            reward.icon = Resources.Load<Sprite>(ShopItemIconPath + "Flower/" + resultList[index].iconName);
            ProfileMgr.Instance.Inventory.UnlockFlower(reward.id, true);
            reward.name = resultList[index].name;
        }
        else if (reward.type == GlobalDefine.ItemType.THEME)
        {
            reward.icon = Resources.Load<Sprite>(ShopItemIconPath + "Theme/" + resultList[index].iconName);
            ProfileMgr.Instance.Inventory.UnlockTheme(reward.id);
            reward.name = resultList[index].name;
        }

        // Coin and tutorial draws are tracked as currency spent at gachaPrice. Hourly draws are
        // tracked as free-reward income, and every other type as income under source.
        if (type == GachaType.GachaCoins)
        {
            Singleton<TrackingMgr>.Instance.SendTrackingSpentCurrency(itemTrackingName, 1, this.gachaPrice, (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore(), TrackingEvents.TRACKING_SCREEN.TRACKING_SCREEN_GACHA, TrackingEvents.TRACKING_SPEND_ACTION.TRACKING_SPEND_ACTION_BUY);
        }
        else if (type == GachaType.GachaHourlyReward)
        {
            Singleton<TrackingMgr>.Instance.SendTrackingIncome(TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_FREE_REWARD_ICON_FROM_MAIN_MENU, 0, 0, 0, 0, 0, (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore(), reward.amount);
        }
        else if (type == GachaType.GachaTutorial)
        {
            Singleton<TrackingMgr>.Instance.SendTrackingSpentCurrency(itemTrackingName, 1, this.gachaPrice, (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore(), TrackingEvents.TRACKING_SCREEN.TRACKING_SCREEN_GACHA, TrackingEvents.TRACKING_SPEND_ACTION.TRACKING_SPEND_ACTION_BUY);
        }
        else
        {
            Singleton<TrackingMgr>.Instance.SendTrackingIncome(source, 0, reward.amount, 0, itemTrackingName, 0, (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore(), 0);
        }


        // These IDs stay in the list until ClearNewFlowerList or ClearNewThemeList is called, or
        // until Setup runs again.
        if (reward.type == GlobalDefine.ItemType.FLOWER)
        {
            newFlowerList.Add(reward.id);
        }
        else if (reward.type == GlobalDefine.ItemType.THEME)
        {
            newThemeList.Add(reward.id);
        }
        
        // Reapplies inventory ownership, so the item just unlocked turns UNLOCKED and leaves the
        // GACHABLE pool once the inventory lists it.
        UpdateStoreList();
        return reward;
    }

    /// <summary>
    /// Recomputes outOfStock for every row of every table against the current GACHABLE pool.
    /// </summary>
    public void UpdateGachaConfig()
    {
        List<StoreItem> gachableList = this.GetGachableList();
        for (int i = 0; i < GachaList.Count; i++)
        {
            List<GachaConfigRow> config = GachaList[i];
            for (int j = 0; j < config.Count; j++)
            {
                GachaConfigRow configRow = config[j];
                // Gold rows never run out.
                if (configRow.type == GlobalDefine.ItemType.GOLD)
                {
                    configRow.outOfStock = false;
                    continue;
                }
                
                // A non-gold row stays out of stock unless some GACHABLE item has the same type
                // and rarity.
                configRow.outOfStock = true;
                for (int k = 0; k < gachableList.Count; k++)
                {
                    StoreItem item = gachableList[k];
                    if (item.type == configRow.type && item.rarity == configRow.rarity)
                    {
                        configRow.outOfStock = false;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null when no store item has exactly this ID.
    /// </summary>
    public StoreItem GetStoreItemByID(string id)
    {
        return this.storeItemList.Find((StoreItem x) => { return x.id.Equals(id); });
    }

    /// <summary>
    /// Reads the string that GetSaveString wrote: the check time and the disappear time joined by
    /// '?'. An empty save, or one that splits into a number of parts other than two, resets both
    /// times to MinValue. A malformed date part makes DateTime.Parse throw.
    /// </summary>
    public void ParseSave()
    {
        string dataStr = Singleton<GameSaveMgr>.Instance.GetGachaSave();
        // This is set before parsing, so Update starts its timer work even when the save is empty
        // or cannot be parsed.
        this.isFinishInit = true;
        if (dataStr.Equals(string.Empty))
        {
            gachaSave.nextTimeLimitedGachaCheck = DateTime.MinValue;
            gachaSave.nextTimeLimitedGachaDisapear = DateTime.MinValue;
            return;
        }
        
        string[] saveDataArray = dataStr.Split(new char[] { '?' });
        if (saveDataArray.Length == 2)
        {
            gachaSave.nextTimeLimitedGachaCheck = DateTime.Parse(saveDataArray[0]);
            gachaSave.nextTimeLimitedGachaDisapear = DateTime.Parse(saveDataArray[1]);
        }
        else
        {
            gachaSave.nextTimeLimitedGachaCheck = DateTime.MinValue;
            gachaSave.nextTimeLimitedGachaDisapear = DateTime.MinValue;
        }

    }

    /// <summary>
    /// DateTime.ToString and DateTime.Parse both use the current culture, so the save only reads
    /// back if the date format has not changed in between.
    /// </summary>
    public string GetSaveString()
    {
        return string.Join("?", new string[] { gachaSave.nextTimeLimitedGachaCheck.ToString(), gachaSave.nextTimeLimitedGachaDisapear.ToString() });
    }

    public void ClearNewFlowerList()
    {
        newFlowerList.Clear();
    }

    public void ClearNewThemeList()
    {
        newThemeList.Clear();
    }

    [Serializable]
    struct GachaSave
    {
        public DateTime nextTimeLimitedGachaCheck;
        public DateTime nextTimeLimitedGachaDisapear;
    }
}

/// <summary>
/// Keeps an int as value minus a random per-instance key and adds the key back on every read. With
/// the default unchecked arithmetic, any wraparound in the subtraction cancels out in the addition.
/// </summary>
class ProtectedInt
{
    private int key;
    private int value;

    /// <summary>
    /// The stored value is -key, so Value starts at 0.
    /// </summary>
    public ProtectedInt()
    {
        System.Random random = new System.Random();
        this.key = random.Next();
        this.value = -key;
    }

    public ProtectedInt(int a)
    {
        System.Random random = new System.Random();
        this.key = random.Next();
        this.value = -key;
        Value = a;
    }

    public int Value
    {
        get { return this.value + this.key; }
        set { this.value = value - key; }
    }

    public static implicit operator int(ProtectedInt a)
    {
        return a.Value;
    }

    /// <summary>
    /// Each conversion from int creates a new instance with a new random key.
    /// </summary>
    public static implicit operator ProtectedInt(int a)
    {
        return new ProtectedInt(a);
    }
}
