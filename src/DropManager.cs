/*
 * Holds drop settings and the state of the revive interstitial ad for one game session, as a
 * singleton created by Init. Init creates the instance once and calls Setup each time, which
 * registers OnScoreChange with the score recorder. StartNewGame clears the result-screen flag and
 * checks whether the ad for the revive location is ready; if it is not, EnableAdsButton is
 * registered to receive the answer. OnEndGame passes the revive state into the end screen when
 * that screen is the top menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropManager
{
    public enum RewardType
    {
        NONE = 0,        
        GOLD,       
        FIREFLY,        
        FLOWER,
        THEME,      
        TOTAL
    }

    private struct CRM_Setting
    {
        public float MaxHeightMeetFirefly;
        public float MinHeightMeetFirefly;
        public float AddtionHeightForNextMeetFirefly;
        public float FireflyRateDrop;
        public float FireflyRateDropIncreasement;
        public float MaxFireflyDropRatePerGame;
        public List<int> maxFireflyDropInDayList;
    }

    /// <summary>
    /// Null until Init has run, so Instance returns null before then.
    /// </summary>
    private static DropManager instance;
    private CRM_Setting m_setting;

    /// <summary>
    /// The lower-cased enum name; EnableAdsButton compares incoming locations with it exactly.
    /// </summary>
    private string IVlocation = LoopFramework.AdsLocation.ENTER_SECTION_REVIVE_ONCE.ToString().ToLower();

    private int m_goldAmount;
    private int m_fireflyAmount;
    
    private bool isReviveAdsAvailable = false;

    //end game screen
    public bool ShowIVOnResult;

    DropManager()
    {
    }

    public static DropManager Instance
    {
        get
        {
            return instance;
        }
    }
    
    /// <summary>
    /// Later calls keep the same instance but run Setup again, which registers OnScoreChange one
    /// more time on each call.
    /// </summary>
    public static void Init()
    {
        if (instance == null)
        {
            instance = new DropManager();
        }

        instance.Setup();
    }

    private void Setup()
    {
        ProfileMgr.Instance.ScoreRecorder.RegisterScoreChangeCallback(OnScoreChange);  
    }

    /// <summary>
    /// The height fields are read as integers and then stored in float fields; the rate fields are
    /// read as floats.
    /// </summary>
    private void QueryGameDB()
    {
        SimpleJSON.JSONNode dropConfig = GameDB.Instance.CRM_DropConfig;

        m_setting.MaxHeightMeetFirefly = dropConfig["MaxHeightMeetFirefly"].AsInt;
        m_setting.MinHeightMeetFirefly = dropConfig["MinHeightMeetFirefly"].AsInt;
        m_setting.AddtionHeightForNextMeetFirefly = dropConfig["AddtionHeightForNextMeetFirefly"].AsInt;
        m_setting.FireflyRateDrop = dropConfig["FireflyRateDrop"].AsFloat;
        m_setting.FireflyRateDropIncreasement = dropConfig["FireflyRateDropIncreasement"].AsFloat;
        m_setting.MaxFireflyDropRatePerGame = dropConfig["MaxFireflyDropRatePerGame"].AsFloat;

        m_setting.maxFireflyDropInDayList = new List<int>();
        SimpleJSON.JSONArray maxFireflyDropInDayList = GameDB.Instance.CRM_MaxFireflyDropInDayList.AsArray;
        for (int i = 0; i < maxFireflyDropInDayList.Count; i++)
        {
            m_setting.maxFireflyDropInDayList.Add(maxFireflyDropInDayList[i].AsInt);
        }
    }

    public void OnOpenChest() 
    {
    }

    public int GetGoldAmount()
    {
        return m_goldAmount;
    }

    public int GetFireFlyAmount()
    {
        return m_fireflyAmount;
    }

    public void OnScoreChange(int newScore)
    {       
    }

    /// <summary>
    /// Callbacks for any other location are ignored and leave the registration in place.
    /// </summary>
    public void EnableAdsButton(string location, bool isAvailable)
    {
        // One-shot callback: it unregisters on the first call for its location.
        if (location == IVlocation)
        {
            Singleton<LoopFramework.LoopWrapper>.Instance.UnRegisterIVAdsAvailableCallback(EnableAdsButton);
            isReviveAdsAvailable = isAvailable;
        }
    }

    /// <summary>
    /// When the ad is ready, the flag is set at once. Otherwise the callback is registered before
    /// the pointcut is triggered, so that the availability report can reach it. Until then,
    /// isReviveAdsAvailable keeps its value from the previous game.
    /// </summary>
    private void CheckAdsAvailable()
    {
        if (!Singleton<LoopFramework.LoopWrapper>.Instance.IsIVAdsAvailable(IVlocation))
        {
            Singleton<LoopFramework.LoopWrapper>.Instance.RegisterIVAdsAvailableCallback(EnableAdsButton);
            Singleton<LoopFramework.LoopWrapper>.Instance.TriggerPointcut(IVlocation);
        }
        else isReviveAdsAvailable = true;
    }

    /// <summary>
    /// Does nothing unless the end screen is on top of the menu stack; the revive state comes from
    /// Game.CanRevive.
    /// </summary>
    public void OnEndGame()
    {
        MenuScene topMenu = UIManager.Instance.GetTopMenu();
        if (topMenu.GetMenuType() == MenuScene.MenuType.MENU_ENDSCREEN)
        {
            (topMenu as MenuEndScreen).SetState(Game.Instance.CanRevive());
        }
    }

    public void StartNewGame()
    {
        ShowIVOnResult = false;

        CheckAdsAvailable();
    }
}
