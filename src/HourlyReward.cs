/*
 * Runs a daily queue of free gold chests that open one at a time after a cooldown. The queue and
 * the next opening time are restored from a pipe-separated save string, and a fresh queue is built
 * when the save is empty or a new day begins. Cooldown lengths and chests per day come from the
 * game database through QueryGameDB. That must run before Setup, because building a fresh queue
 * reads SHORT_COOLDOWN. Opening a chest records a claim and requests the deferred save, which
 * later collects GetSaveString through ProfileMgr.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class HourlyReward
{
    private struct CRM_Setting
    {
        public int TotalFreeChestPerDay;
        public float FreeRewardFireflyRate;

		public float LONG_COOLDOWN;
		public float SHORT_COOLDOWN;
    }
    private CRM_Setting m_rewardSetting;

    [Serializable]
    private struct HourlyChest
    {
        public bool isLongCooldown;
        public GlobalDefine.ItemType rewardType;
        public int total;
    }

    private List<HourlyChest> m_hourlyChestList;
    /// <summary>
    /// A chest can open only once the synced clock reaches this time.
    /// </summary>
    private DateTime m_nextChestTime;

    public HourlyReward()
    {

    }

    public void Setup()
    {
        // Parsing happens before the campaign-update registration, so it uses whatever settings
        // QueryGameDB has already loaded.
        ParseSave();
        GameDB.Instance.RegisterGameCampaignUpdate(QueryGameDB);
    }

    /// <summary>
    /// Try open free chest(reward gold only).
    /// Return false if chest is not ready to open.
    /// </summary>
    public bool OpenFreeChest()
    {
        
        GlobalDefine.RewardInfo targetChest;
        targetChest.type = GlobalDefine.ItemType.NONE;
        targetChest.total = 0;
		targetChest.id = "-1";
        
        DateTime currentTime = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync();
        if (currentTime < m_nextChestTime)
            return false;

        //open chest
        HourlyChest chest = m_hourlyChestList[0];
        targetChest.type = chest.rewardType;
        targetChest.total = chest.total;
        m_hourlyChestList.RemoveAt(0);


        //if is next day, create new list
        if (currentTime.Date > m_nextChestTime.Date)
        {
            CreateNewFreeChestList();
        }

        if (m_hourlyChestList.Count > 0)
        {
            m_nextChestTime = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync().AddSeconds(chest.isLongCooldown ? m_rewardSetting.SHORT_COOLDOWN : m_rewardSetting.LONG_COOLDOWN);
        }
        else
        {
            CreateNewFreeChestList(false);
            // Minutes left until midnight plus one, so the next chest waits for the new day; e.g.
            // at 22:30 this is 1440 - 30 - 1320 + 1 = 91, giving 00:01.
            int remainMinutesToNextDay = (24 * 60) - currentTime.Minute - (currentTime.Hour * 60) + 1;
            m_nextChestTime = currentTime.AddMinutes(remainMinutesToNextDay);
        }
        
        RunRecord.Instance.Add(RecordElement.CLAIM_CHEST , 1);
        GameSaveMgr.Instance.Save();
        return true;
    }

    public bool IsFreeChestAvailable()
    {
        return LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync() > m_nextChestTime && m_hourlyChestList.Count > 0;
    }

    public DateTime GetNextChestTime()
    {
        return m_nextChestTime;
    }
    /// <summary>
    /// Create new hourly chest list
    /// </summary>
    private void CreateNewFreeChestList(bool startWithLongcooldown = true)
    {
        m_hourlyChestList = new List<HourlyChest>();
        bool longCooldown = startWithLongcooldown;
        // Flags alternate chest by chest; with four chests and a false start they run false, true,
        // false, true. Every chest is gold with a total of 0.
        for (int i = 0; i < m_rewardSetting.TotalFreeChestPerDay; i++)
        {
			HourlyChest newChest;
            newChest.isLongCooldown = longCooldown;
            newChest.rewardType = GlobalDefine.ItemType.GOLD;
            newChest.total = 0;
            m_hourlyChestList.Add(newChest);

            longCooldown = !longCooldown;
        }
    }

    /// <summary>
    /// Load save related to remaining chests
    /// </summary>
    private void ParseSave()
    {
        string saveString = GameSaveMgr.Instance.GetHourlyRewardSaveString();
        
        if (string.IsNullOrEmpty(saveString))
        {
            CreateNewFreeChestList(false);
            m_nextChestTime = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync().AddSeconds(m_rewardSetting.SHORT_COOLDOWN);
        }
        else
        {
            string[] saveData = saveString.Split('|');
            // A time that fails to parse leaves DateTime.MinValue, which makes the first chest due
            // at once.
            DateTime.TryParse(saveData[0], out m_nextChestTime);            
            m_hourlyChestList = new List<HourlyChest>();

            // Only the time was saved, which means the queue was empty, so a fresh queue starts
            // and the first chest waits one short cooldown.
            if (saveData.Length > 1)
            {
                //get chest data
                for (int i = 1; i < saveData.Length; i++)
                {
                    string[] chestData = saveData[i].Split('!');

                    HourlyChest chest;
                    bool.TryParse(chestData[0], out chest.isLongCooldown);
                    // Unlike the TryParse calls beside it, int.Parse throws when the type field is
                    // not an integer.
                    chest.rewardType = (GlobalDefine.ItemType)int.Parse(chestData[1]);
                    int.TryParse(chestData[2], out chest.total);

                    m_hourlyChestList.Add(chest);
                }
            }
            else
            {
                CreateNewFreeChestList(false);
                m_nextChestTime = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync().AddSeconds(m_rewardSetting.SHORT_COOLDOWN);
            }
        }
    }
    /// <summary>
    /// Get save string of remaining hourly chests
    /// </summary>
    public string GetSaveString()
    {
        string rtnString = string.Empty;

        // The format is the next time, then one "|flag!type-number!total" per chest;
        // DateTime.ToString and TryParse both use the current culture.
        rtnString = m_nextChestTime.ToString();
        foreach (HourlyChest chest in m_hourlyChestList)
        {
            rtnString += "|" + chest.isLongCooldown.ToString() + "!" + ((int)chest.rewardType).ToString() + "!" + chest.total.ToString();
        }

        return rtnString;
    }

    /// <summary>
    /// Reload some game values from game database
    /// </summary>
    public int QueryGameDB()
    {
        JSONNode dbValue = GameDB.Instance.CRM_FreeRewardConfig;
        m_rewardSetting.FreeRewardFireflyRate = dbValue["FireflyRate"]["Amount"].AsFloat;
        m_rewardSetting.TotalFreeChestPerDay = dbValue["TotalChestInDay"]["Amount"].AsInt;
		// Database values are in minutes and are stored as seconds, e.g. 30 becomes 1800.
		m_rewardSetting.SHORT_COOLDOWN = dbValue["ShortCooldown"]["Amount"].AsFloat * 60;
		m_rewardSetting.LONG_COOLDOWN = dbValue["LongCooldown"]["Amount"].AsFloat * 60;
        return 0;
    }
}
