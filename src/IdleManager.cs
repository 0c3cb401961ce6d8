using UnityEngine;
using System;

/// <summary>
/// Accumulates gold from fireflies while idle, capped at m_maxStackTime hours after the last
/// collection.
/// </summary>
public class IdleManager
{
    //idle reward data
    private class IdleReward
    {
        public DateTime timeCalculated;
        public DateTime timeCollected;
        public int totalIdleGold;

        public IdleReward()
        {
            totalIdleGold = 0;
        }
    }
    
    private IdleManager.IdleReward m_stackReward;
    /// <summary>
    /// Set by QueryGameDB from IdleSettingDef.MaxStackHours.
    /// </summary>
    private int m_maxStackTime;

    private int m_currentFireFlies = -1;

    public IdleManager()
    {
    }

    public void Setup()
    {
        m_stackReward = new IdleReward();
       
        if(!ParseSaveString())
        {
            m_stackReward.totalIdleGold = 0;

            m_stackReward.timeCalculated = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync();
            m_stackReward.timeCollected = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync();
        }
        m_currentFireFlies = ProfileMgr.Instance.Inventory.TotalFireFies;

        GameDB.Instance.RegisterGameCampaignUpdate(QueryGameDB);
    }

    public int QueryGameDB()
    {
        m_maxStackTime = (int)ScriptableObject.CreateInstance<IdleSettingDef>().MaxStackHours;
        return 0;
    }

    /// <summary>
    /// Calculate the amount of gold that player will get if they collect idle reward
    /// </summary>
    public int CalculateCurrentIdleReward()
    {
        DateTime lastUpdateTime = m_stackReward.timeCalculated;        
        DateTime maxCollectTime = m_stackReward.timeCollected.AddHours(m_maxStackTime);      
        DateTime currentTime = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync();
        
        // Accrual stops at the cap, so time past it earns nothing.
        if (currentTime > maxCollectTime)
            currentTime = maxCollectTime;
        
        float collectMinus = Utility.DoubleToFloat((currentTime - lastUpdateTime).TotalMinutes);
        // Under one minute nothing is added and the stored total is returned unchanged.
        if (collectMinus < 1) //smaller than 1 minute, do nothing
            return m_stackReward.totalIdleGold;

        // One gold per firefly per hour, e.g. 30 fireflies over 10 minutes gives floor(10 * 0.5) =
        // 5.
        float perValue = m_currentFireFlies / 60f;
        int idleGoldReward = Mathf.FloorToInt(collectMinus * perValue) + m_stackReward.totalIdleGold;

        if (idleGoldReward > m_stackReward.totalIdleGold)
        {
            // Time is only advanced when whole gold was added, so fractional gold under one is
            // not lost to a reset clock.
            m_stackReward.totalIdleGold = idleGoldReward;
            m_stackReward.timeCalculated = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync();
            Save();
        }

        return m_stackReward.totalIdleGold;
    }

    /// <summary>
    /// Put all gold in IdleReward to inventory
    /// </summary>
    public bool PutIdleRewardToInventory()
    {
        // Zero passes this check and is deposited as 0.
        if (m_stackReward.totalIdleGold < 0)
            return false;

        ProfileMgr.Instance.Inventory.PutGoldToInventory(m_stackReward.totalIdleGold);
        m_stackReward.totalIdleGold = 0;
        // The collection time moves to the last calculation, restarting the cap window from there.
        m_stackReward.timeCollected = m_stackReward.timeCalculated;
        Save();

        return true;
    }

    void Save()
    {
        GameSaveMgr.Instance.Save();
    }

    /// <summary>
    /// Load from local save
    /// </summary>
    private bool ParseSaveString()
    {
        string saveData = GameSaveMgr.Instance.GetIdleRewardSave();
        if (string.IsNullOrEmpty(saveData))
        {
            return false;
        }

        string[] data = saveData.Split('|');        
        // Fields are gold|calculated|collected; a missing field throws IndexOutOfRange.
        int.TryParse(data[0], out m_stackReward.totalIdleGold);
        DateTime.TryParse(data[1], out m_stackReward.timeCalculated);
        DateTime.TryParse(data[2], out m_stackReward.timeCollected);

        return true;
    }

    /// <summary>
    /// Save data
    /// </summary>
    public string GetSaveString()
    {
        return m_stackReward.totalIdleGold.ToString() + "|" + 
            m_stackReward.timeCalculated.ToString() + "|" + 
            m_stackReward.timeCollected.ToString();
    }

    public void OnFireflyChangeNumber()
    {
        // m_currentFireFlies still holds the count from before the change; at zero nothing
        // accrued, so the clocks reset and the stacked gold stays.
        if (m_currentFireFlies == 0)
        {
            //reset time
            m_stackReward.timeCalculated = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync();
            m_stackReward.timeCollected = LoopFramework.LoopWrapper.Instance.GetDateTimeNowSync();
            Save();
        }
        else
        {
            CalculateCurrentIdleReward();
        }
        // The new count is read after accrual so earlier minutes use the old rate.
        m_currentFireFlies = ProfileMgr.Instance.Inventory.TotalFireFies;
    }
}
