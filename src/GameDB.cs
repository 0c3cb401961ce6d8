/*
 * Holds the game's configuration as two parsed JSON trees: a CRM config and an offline config,
 * both first loaded from bundled Resources text files. Typed accessors look up the CRM tree by
 * using each KEYSTR_CRM member's name as the key. After Init, a config string from LoopWrapper can
 * replace the CRM tree at run time. Each registered callback then re-reads the new config, and if
 * any one reports failure the previous tree is restored. Init must run before callbacks are
 * registered or configs arrive, since it creates the callback list.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using LoopFramework;

public class GameDB
{
    /// <summary>
    /// Callbacks return these values as ints; only SUCCESS (0) is accepted, and any other value
    /// makes a campaign update roll back.
    /// </summary>
    public enum ERROR_CODE
    {
        SUCCESS                 = 0,
        GAME_SETTING            = 100,
        HOURLY_REWARD           = 200,
        DAILY_REWARD            = 300,
        GACHA                   = 400,
    }

    /// <summary>
    /// Each member's ToString() text is the exact JSON key read from the CRM tree, so renaming a
    /// member changes which key is looked up.
    /// </summary>
    public enum KEYSTR_CRM
    {
        GlobalConfig,
        NumberOfRun,
        DailyRewardsList,
        GachaCoins,
        GachaIV,
        GachaLimit,
        DropConfig,
        MaxFireflyDropInDayList,
        FreeRewardConfig,
        Version,
    }

    /// <summary>
    /// Key names for the offline config tree; no accessor in this class reads them.
    /// </summary>
    public enum KEYSTR_OFFCFG
    {
        Achievements,
        Store
    }
    private readonly string JSONDataPath = "DB/DB";
    private readonly string JSONOfflineConfigPath = "DB/OfflineConfig";

    private JSONNode m_CRMConfig;
    private JSONNode m_offlineConfig;

    /// <summary>
    /// Listener signature for campaign updates; the returned int is compared against
    /// ERROR_CODE.SUCCESS.
    /// </summary>
    public delegate int ReadGameDBCallback();
    private List < ReadGameDBCallback > m_gameCampaignUpdateCallbackList;
    public void Init()
    {
        // The list is created before the LoopWrapper callback is hooked up, so an incoming config
        // never finds it null.
        m_gameCampaignUpdateCallbackList = new List<ReadGameDBCallback>();
        GetDefaultConfigJsonDB();
        Singleton<LoopWrapper>.Instance.SetConfigCallbackAction(UpdateGameGamepaign);
    }

    private static GameDB instance = null;
    private GameDB()
    {

    }

    /// <summary>
    /// Creates the single instance on first access; the private constructor keeps other code from
    /// making another.
    /// </summary>
    public static GameDB Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameDB();
            }
            return instance;
        }
    }

    //Base header 
    public JSONNode CRM_HEAD
    {
        get
        {
            return m_CRMConfig;
        }
    }

    public JSONNode OFFCFG_HEAD
    {
        get
        {
            return m_offlineConfig;
        }
    }

    //CRM configs

    public JSONNode CRM_GlobalConfig
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.GlobalConfig.ToString()];
        }
    }
    
    public JSONArray CRM_NumberOfRun
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.NumberOfRun.ToString()].AsArray;
        }
    }

    public JSONArray CRM_DailyRewardsList
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.DailyRewardsList.ToString()].AsArray;
        }
    }

    public JSONArray CRM_GachaCoins
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.GachaCoins.ToString()].AsArray;
        }
    }

    public JSONArray CRM_GachaIV
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.GachaIV.ToString()].AsArray;
        }
    }

    public JSONArray CRM_GachaLimit
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.GachaLimit.ToString()].AsArray;
        }
    }

    public JSONNode CRM_DropConfig
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.DropConfig.ToString()];
        }
    }

    public JSONNode CRM_MaxFireflyDropInDayList
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.MaxFireflyDropInDayList.ToString()];
        }
    }

    public JSONNode CRM_FreeRewardConfig
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.FreeRewardConfig.ToString()];
        }
    }
    public JSONNode CRM_Version
    {
        get
        {
            return m_CRMConfig[KEYSTR_CRM.Version.ToString()];
        }
    }
    // Update game gamepaign
    private void UpdateGameGamepaign(string config)
    {
        // Null or empty config strings are ignored, and a config is only applied while the
        // campaign status is READ.
        if (!string.IsNullOrEmpty(config))
        {
            if (Singleton<LoopWrapper>.Instance.GetGameCampaignStatus() == GameCampaignStatus.READ)
            {
                // The current tree is kept as serialized text so that it can be parsed again if a
                // listener rejects the new config.
                string strBackup = m_CRMConfig.ToString();
                LoadCRMJsonDB(config);
                if (m_gameCampaignUpdateCallbackList.Count > 0)
                {
                    for (int i = 0; i < m_gameCampaignUpdateCallbackList.Count; ++i)
                    {
                        // Listeners run in registration order, and the first non-success result
                        // stops the loop.
                        int status = m_gameCampaignUpdateCallbackList[i]();
                        if (status != (int)ERROR_CODE.SUCCESS)
                        {
                            //Rollback
                            m_CRMConfig = JSON.Parse(strBackup);
                            // After the old tree is restored, every listener runs again, including
                            // those that already accepted the new config, so all of them re-read
                            // the restored values; their results are not checked here.
                            m_gameCampaignUpdateCallbackList.ForEach(member => member());
                            if (UIManager.Instance != null)
                            {
                            }
                            Debug.LogWarning("UpdateGameGamepaign error " + status);
                            break;
                        }
                    }
                }
            }
        }
    }

    // register update
    public void RegisterGameCampaignUpdate(ReadGameDBCallback callback)
    {
        // Needs Init to have run first, because the list is only created there.
        m_gameCampaignUpdateCallbackList.Add(callback);
    }

    // get default configs
    void GetDefaultConfigJsonDB()
    {
        //CRM
        TextAsset jsonData = Resources.Load<TextAsset>(JSONDataPath);
        // Only the parsed tree is kept, so the text asset is unloaded right after parsing.
        m_CRMConfig = JSON.Parse(jsonData.text);
        Resources.UnloadAsset(jsonData);
        //Offline mode
        jsonData = Resources.Load<TextAsset>(JSONOfflineConfigPath);
        m_offlineConfig = JSON.Parse(jsonData.text);
        Resources.UnloadAsset(jsonData);

    }

    // get CRM info from loop
    void LoadCRMJsonDB(string jsonString)
    {

        m_CRMConfig = JSON.Parse(jsonString);
    }

    public string GetHashVersion()
    {
        // Expects the Version node to hold its own Version object with a Value field, e.g.
        // {"Version":{"Version":{"Value":3}}} returns "3".
        return CRM_Version[KEYSTR_CRM.Version.ToString()]["Value"].AsInt.ToString();
    }

}
