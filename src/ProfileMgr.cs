/*
 * Holds the per-profile modules and drives them in a fixed order. Init creates the single
 * instance, and InitManagerModule constructs the modules. Load fills the database settings and
 * then restores each module from its save string. Save writes each module's string back under its
 * own key. Instance is null until Init runs.
 */
using UnityEngine;

public class ProfileMgr
{
    //Singleton
    private static ProfileMgr instance;
    public static ProfileMgr Instance
    {
        get
        {
            return instance;
        }
    }
    //--

    //Module managers added
    public TimeMgr Time;
    public DailyRewardMgr DailyReward;
    public HourlyReward HourlyReward;
    public IdleManager IdleReward;
    public InventoryManager Inventory;
    public ScoreManager ScoreRecorder;
    public AchievementMgr Achievement;
    public GameServiceMgr gameServiceMgr;
    public TrackingMgr trackingMgr;
    //--

    /// <summary>
    /// Initial Profile Manager
    /// </summary>
    public static void Init()
    {
        if (instance == null)
        {
            // Later Init calls keep the existing instance.
            instance = new ProfileMgr();
        }
    }

    private ProfileMgr()
    {
    }

    /// <summary>
    /// Initial managers
    /// </summary>
    public void InitManagerModule()
    {    
        Time = new TimeMgr();
        Inventory = new InventoryManager();
        DailyReward = new DailyRewardMgr();
        IdleReward = new IdleManager();
        HourlyReward = new HourlyReward();
        Achievement = new AchievementMgr();
        Achievement.ResetData();

        ScoreRecorder = new ScoreManager();

        gameServiceMgr = new GameServiceMgr();
        trackingMgr = new TrackingMgr();
    }

    public void LoadGameDatabase()
    {
        DailyReward.QueryGameDB();
        IdleReward.QueryGameDB();
        HourlyReward.QueryGameDB();
    }

    public void Save()
    {
        // These keys match the ones GameSaveMgr's getters read back; GameSaveMgr.InternalSave
        // calls this before committing.
        SaveMgr.Instance.SaveString("Time", Time.GetSaveString());
        SaveMgr.Instance.SaveString("Score", ScoreRecorder.GetSaveString());
        SaveMgr.Instance.SaveString("DailyReward", DailyReward.GetSaveString());
        SaveMgr.Instance.SaveString("IdleReward", IdleReward.GetSaveString());
        SaveMgr.Instance.SaveString("HourlyReward", HourlyReward.GetSaveString());
        SaveMgr.Instance.SaveString("Inventory", Inventory.GetSaveString());
        SaveMgr.Instance.SaveString("Achievement", Achievement.GetSaveString());
    }

    /// <summary>
    /// Load game data. eg: highscore, coin
    /// </summary>
    public void Load()
    {
        // Settings load first because module setup depends on them; e.g. HourlyReward builds a
        // fresh chest queue with SHORT_COOLDOWN.
        LoadGameDatabase();
        //load module managers
        Time.Setup();
        // Inventory is set up before IdleReward, whose Setup reads the firefly total from
        // Inventory.
        Inventory.Setup();
        DailyReward.Setup();
        IdleReward.Setup();
        HourlyReward.Setup();
        ScoreRecorder.Setup();
    }
}
