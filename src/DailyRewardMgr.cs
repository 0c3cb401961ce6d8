/*
 * Hands out one reward per day from a schedule of five-day weeks loaded from the campaign config.
 * QueryGameDB is registered through Setup and splits the flat reward list into chunks of
 * DAYS_IN_WEEK. The current day number picks a week, capped at the last one, and a slot within
 * that week. The only persisted state is the last claimed day number, read by ParseSaveString and
 * written as text by GetSaveString. A claim is allowed whenever today's day number is greater than
 * that stored day.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardMgr
{
    /// <summary>
    /// Every week and slot index in this class divides by this value or takes the remainder by it,
    /// so a week here is five days long.
    /// </summary>
    private readonly int DAYS_IN_WEEK = 5;

    public struct CRM_Settings
    {
        public List<Week> WeekList;
    }

    [System.Serializable]
    public struct Week
    {
        public List<GlobalDefine.RewardInfo> dailyReward;
    }

    private CRM_Settings m_rewardSetting;
    /// <summary>
    /// -1 means never claimed, so every day number from 0 up is ready; it also maps to an empty
    /// save string.
    /// </summary>
    private int m_lastRewardDay = -1;

    public DailyRewardMgr()
    { 

    }

    /// <summary>
    /// WeekList stays null until QueryGameDB has run, and both the week lookup and the claim read
    /// it.
    /// </summary>
    public void Setup()
    {
        ParseSaveString();
        GameDB.Instance.RegisterGameCampaignUpdate(QueryGameDB);
    }

    private void ParseSaveString()
    {
        string buffer = Singleton<GameSaveMgr>.Instance.GetDailyRewardSave();
        if (string.IsNullOrEmpty(buffer))
        {            
            m_lastRewardDay = -1;
        }
        else
        {            
            // If the text is not an integer, TryParse leaves the value at 0, so the reward becomes
            // ready only from day 1.
            int.TryParse(buffer, out m_lastRewardDay);
        }
    }

    public string GetSaveString()
    {        
        if(m_lastRewardDay == -1)
        {
            return string.Empty;
        }        
        return m_lastRewardDay.ToString();
    }
    
    public bool IsDailyRewardReady()
    {
        return ProfileMgr.Instance.Time.GetDayNumber() > m_lastRewardDay;
    }


    /// <summary>
    /// For example, day 12 gives 12 % 5 = 2, the third slot of its week.
    /// </summary>
    public int GetCurrentDayInWeek()
    {
        return ProfileMgr.Instance.Time.GetDayNumber() % DAYS_IN_WEEK;
    }

    public Week GetCurrentWeekRewardList()
    {
        // For example, day 12 gives week 2. With only two weeks configured, Min caps the index at
        // 1, so the last week repeats from then on. An empty list gives index -1 and the lookup
        // throws.
        int weekIndex = ProfileMgr.Instance.Time.GetDayNumber() / DAYS_IN_WEEK; 
        
        weekIndex = Mathf.Min(m_rewardSetting.WeekList.Count - 1, weekIndex);

        return m_rewardSetting.WeekList[weekIndex];
    }

    /// <summary>
    /// Reads the day number once, so the week, the slot and the stored claim day all refer to the
    /// same day.
    /// </summary>
    public bool ClaimDailyReward()
    {
        if (!IsDailyRewardReady()) 
        {
            return false;
        }

        int day = ProfileMgr.Instance.Time.GetDayNumber();
        int weekIndex = Mathf.Min(day / DAYS_IN_WEEK, m_rewardSetting.WeekList.Count - 1);
        int dayIndex = day % DAYS_IN_WEEK;

        GlobalDefine.RewardInfo reward = m_rewardSetting.WeekList[weekIndex].dailyReward[dayIndex];

        Debug.Log("DailyRewardMgr ClaimDailyReward " + reward.type.ToString() + " total " + reward.total.ToString());
        TrackingEvents.TRACKING_ITEM_NAME trackingUnlockItemName = TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_FLOWER_01;
        // An id of "-1" means the reward has no store item. Otherwise the store item's key,
        // upper-cased, picks the tracking enum name, and FLOWER_01 is used when no item applies.
        if(string.Compare(reward.id, "-1") != 0)
        {
            string key = GachaShopMgr.Instance.GetStoreItemByID(reward.id).key;
            trackingUnlockItemName = Utility.ParseStringToEnum<TrackingEvents.TRACKING_ITEM_NAME>(string.Format("TRACKING_ITEM_NAME_{0}", key.ToUpper()));
        }

        // Types without a case grant nothing here but still use up the day and trigger the save
        // below.
        switch (reward.type)
        { 
            case GlobalDefine.ItemType.GOLD:
            ProfileMgr.Instance.Inventory.PutGoldToRewardBox(reward.total);
            Singleton<TrackingMgr>.Instance.SendTrackingIncome(TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_DAILY_REWARD,
                                                               day, 0, 0, 0, 0, (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore(), reward.total);
            break;

            case GlobalDefine.ItemType.THEME:
            ProfileMgr.Instance.Inventory.UnlockTheme(reward.id);
            Singleton<TrackingMgr>.Instance.SendTrackingIncome(TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_DAILY_REWARD,
                                                               day, 1, 0, trackingUnlockItemName, 0, (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore(), reward.total);
            break;

            case GlobalDefine.ItemType.FLOWER:
            ProfileMgr.Instance.Inventory.UnlockFlower(reward.id, true);
            Singleton<TrackingMgr>.Instance.SendTrackingIncome(TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_DAILY_REWARD,
                                                               day, 1, 0, trackingUnlockItemName, 0, (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore(), reward.total);
            break;
        }

        // Storing the day makes IsDailyRewardReady return false until the day number goes up
        // again.
        m_lastRewardDay = day;
        Singleton<GameSaveMgr>.Instance.Save();
        return true; 
    }

    /// <summary>
    /// Entry i goes into week i / 5, and a new week starts at every multiple of 5. For example, 12
    /// entries give weeks of 5, 5 and 2, and claiming slot 3 or 4 of that short last week would go
    /// out of range. Any exception returns the DAILY_REWARD error code and leaves the weeks built
    /// so far; success returns 0.
    /// </summary>
    public int QueryGameDB()
    {
        try
        {
            SimpleJSON.JSONArray weekList = GameDB.Instance.CRM_DailyRewardsList;
            m_rewardSetting.WeekList = new List<Week>();
            for (int i = 0; i < weekList.Count; i++)
            {
                GlobalDefine.RewardInfo item = new GlobalDefine.RewardInfo();
                SimpleJSON.JSONNode node = weekList[i].AsObject;

                item.id = node["ID"].Value;
                item.type = Utility.ParseToItemType(node["Type"].Value);		
                item.total = node["Amount"].AsInt;
            
                int weekIndex = i / DAYS_IN_WEEK;

                if(i % DAYS_IN_WEEK == 0)
                {
                    Week week = new Week();
                    week.dailyReward = new List<GlobalDefine.RewardInfo>();
                    m_rewardSetting.WeekList.Add(week);
                }

                m_rewardSetting.WeekList[weekIndex].dailyReward.Add(item);
            }
        }
        catch
        {
            return (int)GameDB.ERROR_CODE.DAILY_REWARD;
        }

        return 0;
    }

    public void OnDayChange()
    {
        Debug.Log("DailyRewardMgr OnDayChange");
    }
}
