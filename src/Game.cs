/*
 * Drives one gameplay session as a singleton MonoBehaviour. Awake builds the camera rig by
 * graphics option, and the Init coroutine loads configs, effects and the theme; Init must finish
 * before StartGame pushes the main menu, because its callback resets the tree. A run moves through
 * State INIT, GAMEPLAY and RESULT. StartNewGame enters GAMEPLAY, tree code reports each trunk or
 * branch grade through the Notify methods to update the perfect combo and spawn nodes, and
 * CheckRevive either offers a revive or calls GameOver, which sets RESULT. Ad SDK callbacks only
 * toggle a pause flag and mute, while backgrounding the app saves a run snapshot to PlayerPrefs
 * for later tracking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System;
using LoopFramework;
using SimpleJSON;
using BNFScript;

/// <summary>
/// Main part, control the whole gameplay
/// </summary>
public class Game : MonoBehaviour
{
    public static bool EnableRecord = true;

    /// <summary>
    /// Grade of one tap; NONE means no grade yet and is what Reset and ResetResultGameplay store,
    /// while the Notify methods branch on FAIL, GREAT and PERFECT.
    /// </summary>
    public enum TimingResult
    {
        NONE,
        FAIL,
        GREAT,
        PERFECT,
        ALL,
        COUNT
    }

    /// <summary>
    /// Used as bit flags: IsFinishTutorial masks tutorialStep with a step and
    /// StartTutorialCoroutine ORs a finished step in, so ALL (6) equals BASIC_TUTORIAL |
    /// GACHA_TUTORIAL and NONE (1) shares no bit with either real step.
    /// </summary>
    public enum TutorialStep
    {
        NONE = 1,
        BASIC_TUTORIAL = 2,
        GACHA_TUTORIAL = 4,
        ALL = 6,
    }

    /// <summary>
    /// Snapshot written as JSON to the PlayerPrefs key "MissionParam" when the app is backgrounded,
    /// and read back by SendTrackingEndGame for an OS-interrupted run.
    /// </summary>
    private struct MissionParam
    {
        public int timeSpent;        // mission time
        public int modeIndex;        // mission mode
        public int stageIndex;       // mission stage
        public int maxCombo;         // mission combo
        public int height;           // mission height
        /// <summary>
        /// Stored as 1 when reviveNumber is greater than 1, otherwise 0.
        /// </summary>
        public int useRevive;
    }

    public const float READY_CNT_DOWN_TIME = 3.5f;

    public SaturationBG Background;
    public MeshLibraryDef MeshLibrary;

    [HideInInspector]
    public GameCamera GameCamera;

    /// <summary>
    /// Loaded by Init before InternalInit hands it to ThemeMgr, so that order must stay.
    /// </summary>
    private FlowerData flowerData;

    private TreeGenerator m_treeGenerator;

    /// <summary>
    /// Count of consecutive PERFECT grades on trunks and branches; a GREAT or FAIL sets it back to
    /// 0.
    /// </summary>
    private int m_perfectComboCount;
    /// <summary>
    /// True only right after a GREAT that ended a streak of at least one PERFECT; any other grade
    /// clears it.
    /// </summary>
    private bool m_isComboBreak;
    /// <summary>
    /// Best streak of the run, sent to tracking and the mission snapshot; cleared only by Reset and
    /// Awake.
    /// </summary>
    private int maxPerfectCombo = 0;
    private GameObject m_gameInfo;

    public Action OnLateReplay;

    public enum DeathReason
    {
        FAST_TAP = 0,
        SLOW_TAP = 1,
    }

    /// <summary>
    /// Kept by CheckRevive so the decline path in ReviveResult and GetDeathReason see the reason of
    /// the last death.
    /// </summary>
    private DeathReason m_deathReason;

    /// <summary>
    /// Loaded in Init; its Flowers.Prefab is replaced with the flower-level prefab before
    /// ObjectSpawner.Init consumes it.
    /// </summary>
    private PoolConfigDef objectSpawnerConfig;
    /// <summary>
    /// Store the gameplay status
    /// </summary>
    public enum State
    {
        /// <summary>
        /// In INIT, Update returns after ticking achievements, so score, timer, gacha and input
        /// polling all stop until a state change.
        /// </summary>
        INIT,
        GAMEPLAY,
        RESULT,
    }

    [HideInInspector]
    public WaterIndicator WaterIndi;
    public Material OpaqueTex;

    [HideInInspector]
    public EndGameFX EndFX;

    [HideInInspector]
    public ParticleSystem SpeedLineFX;
    private TopDecoration topDecoration;

    [HideInInspector]
    public PerfectCombo PerComboFX;

    [HideInInspector]
    public Animator PerfectTexTrunkFX;

    [HideInInspector]
    public Animator PerfectTexBranchFX;

    [HideInInspector]
    public Animator HeighBonusFX;

    /// <summary>
    /// Written only in OnApplicationPause.
    /// </summary>
    private MissionParam gameMissionParam;

    /// <summary>
    /// Set in Awake; the last Game to wake is the one other code reaches.
    /// </summary>
    public static Game Instance;
    public bool ForceUpdateSetting;
    public ThemeMgr ThemeMgr
    {
        get
        {
            return themeMgr;
        }
    }
    /// <summary>
    /// Null until InternalInit runs inside Init, so Reset, SetTheme and the theme property need
    /// Init to have reached that point.
    /// </summary>
    private ThemeMgr themeMgr;
    
    private State m_state;

    /// <summary>
    /// Only a flag: Update does not read it and Time.timeScale is not touched; other code asks
    /// IsPausedGame.
    /// </summary>
    private bool isPausedGame = false;

    /// <summary>
    /// Bit set of finished tutorial steps, loaded from the save in InternalInit and written back
    /// when a tutorial completes.
    /// </summary>
    private TutorialStep tutorialStep = TutorialStep.NONE;
    [HideInInspector]
    public bool NeedCheckIdleReward = true;
    private TutorialManager tutorialManager;

    public State CurState
    {
        get
        {
            return m_state;
        }
    }

    public TreeGenerator TreeGenerator
    {
        get
        {
            return m_treeGenerator;
        }
    }

    public bool IsComboBreak
    {
        get
        {
            return m_isComboBreak;
        }
    }

    public int PerfectCombo
    {
        get
        {
            return m_perfectComboCount;
        }
    }

    public ObjectSpawner ObjectSpawner
    {
        get;
        private set;
    }

    // Best tutorial result, make sure tutorial can reach PERFECT regardless of overall result
    private TimingResult currentTimingResult;
    private TimingResult m_tutorialMaxStatus;

    // Input state
    private InputMgr.TouchState m_touchState;

    /// <summary>
    /// Check if player can touch to game continue (like dailyreward) 
    /// </summary>
    private InputMgr.TouchState m_touchOnlyWait;

    /// <summary>
    /// Incremented by every ReviveResult call, accepted or declined, and cleared by Reset and
    /// InternalInit.
    /// </summary>
    private int reviveNumber = 0;

    /// <summary>
    /// With this value CanRevive allows a revive only while reviveNumber is still 0.
    /// </summary>
    private const int MAX_REVIVE_PER_RUN = 1;

    /// <summary>
    /// When true, ReviveResult skips TreeGenerator.Revive; Reset clears it.
    /// </summary>
    private bool m_isTooThinOnBranch = false;

    /// <summary>
    /// Handle of the pending daily-reward wait, so CheckDailyReward can stop it and keep at most
    /// one running.
    /// </summary>
    private Coroutine dailyRewardInternalJob = null;

    /// <summary>
    /// Set when the app is backgrounded and cleared by Reset.
    /// </summary>
    private bool IsInterruptWhenPlayGame = false;

    /// <summary>
    /// Seconds of GAMEPLAY summed from Time.deltaTime, which is scaled: at timeScale 0.5, one real
    /// second adds 0.5.
    /// </summary>
    private float timeSpentIngame = 0;
    
    [HideInInspector]
    public bool InvulnerableFirstTrunk = false;
    
    /// <summary>
    /// These four hold their defaults until UpdateGameSpecificSetting copies the CRM global config
    /// over them.
    /// </summary>
    private bool m_enableIGP = false;
    private bool m_enableADS = false;
    private bool m_enableRateGamePopup = false;
    private int m_revivePrice = 30;

    /// <summary>
    /// Branches graded PERFECT or GREAT since StartNewGame; trunk grades do not count.
    /// </summary>
    private int nodePassed = 0;

    /// <summary>
    /// Built from the run count and the saved mode; GameOver asks it for the next mode index from
    /// the stage reached.
    /// </summary>
    private ChangeModeRule modeRule;
    /// <summary>
    /// -1 until InternalInit reads the last mode from the save.
    /// </summary>
    private int m_currentSettingIndex = -1;

    /// <summary>
    /// Guard flags so repeated SDK callbacks mute or pause only once and unmute or resume only
    /// once.
    /// </summary>
    private bool isAdPauseUserMusic = false;
    private bool isAdOnScreen = false;

    private bool shouldShowHelpPopup = true;

    public bool HasIGP
    {
        get
        {
            return m_enableIGP;
        }
    }

    public bool HasADS
    {
        get
        {
            return m_enableADS;
        }
    }

    public bool HasRateGamePopup
    {
        get
        {
            return m_enableRateGamePopup;
        }
    }

    public int RevivePrice
    {
        get
        {
            return m_revivePrice;
        }
    }

    // Key bit mask to define which user inputs will be locked
    [Flags]
    public enum KeyType
    {
        NONE = 0,
        TAP_DOWN = 1 << 0,
        TAP_HOLD = 1 << 1,
        TAP_RELEASE = 1 << 2,
        /// <summary>
        /// Not part of ALL, so LockKeyMasks(ALL) leaves it clear, and GetTouchState does not test
        /// it.
        /// </summary>
        RELEASE_NONE = 1 << 3,
        /// <summary>
        /// ALL is 1 | 2 | 4 = 7.
        /// </summary>
        ALL = TAP_DOWN | TAP_HOLD | TAP_RELEASE
    };
    /// <summary>
    /// Starts with nothing locked; tutorials change it through LockKeyMasks and UnlockKeyMasks.
    /// </summary>
    private KeyType keyMask = KeyType.NONE;

    /// <summary>
    /// Runs before Init, so GameCamera, EndFX and SpeedLineFX exist by the time Reset calls
    /// EndFX.FadeOut.
    /// </summary>
    void Awake()
    {
        Instance = this;
        m_state = State.INIT;
        m_treeGenerator = new TreeGenerator();
        ObjectSpawner = new ObjectSpawner();
        m_perfectComboCount = 0;
        maxPerfectCombo = 0;
        topDecoration = new TopDecoration();

        // BLOOM_LEVEL 0 picks the Low_ camera prefab and any other value the High_ one; both must
        // carry GameCamera and EndGameFX on the root and a ParticleSystem on the first child.
        if (GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.BLOOM_LEVEL) == 0)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Low_GameCamera"));
            GameCamera = go.GetComponent<GameCamera>();
            EndFX = go.GetComponent<EndGameFX>();
            SpeedLineFX = go.transform.GetChild(0).GetComponent<ParticleSystem>();
  
        }
        else
        {
            GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/High_GameCamera"));
            GameCamera = go.GetComponent<GameCamera>();
            EndFX = go.GetComponent<EndGameFX>();
            SpeedLineFX = go.transform.GetChild(0).GetComponent<ParticleSystem>();
        }

    }
    
    /// <summary>
    /// Coroutine that loads configs and effect prefabs, reporting progress 0.2, 0.4, 0.5 and 1.0
    /// through progressCallback.
    /// </summary>
    public IEnumerator Init(Action<float> progressCallback = null)
    {
        string effectLevelPrefix;
        // GAME_EFFECT_LEVEL picks the effect prefabs and pool config, and FLOWER_LEVEL picks the
        // flower data and flower prefab; with FLOWER_LEVEL 0 the path below is
        // "Configs/Low_FlowerData".
        if (GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.GAME_EFFECT_LEVEL) == 0)
        {
            effectLevelPrefix = "Low_";
        }
        else
        {
            effectLevelPrefix = "High_";
        }

        string flowerLevelPrefix;
        if (GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.FLOWER_LEVEL) == 0)
        {
            flowerLevelPrefix = "Low_";
        }
        else
        {
            flowerLevelPrefix = "High_";
        }

        progressCallback(0.2f);

        // Asynchronous loads yield so the loading screen keeps updating between steps.
        ResourceRequest flowerDataLoader = Resources.LoadAsync("Configs/" + flowerLevelPrefix + "FlowerData");
        yield return flowerDataLoader;
        flowerData = flowerDataLoader.asset as FlowerData;

        ResourceRequest objectSpawnerLoader = Resources.LoadAsync("Configs/" + effectLevelPrefix + "DefaultPoolConfigs");
        yield return objectSpawnerLoader;
        objectSpawnerConfig = objectSpawnerLoader.asset as PoolConfigDef;

        GameObject flowerPrefab = Resources.Load<GameObject>("Prefabs/" + flowerLevelPrefix + "FlowerEmpty");
        // Must happen before ObjectSpawner.Init below reads the config.
        objectSpawnerConfig.Flowers.Prefab = flowerPrefab;
        PerComboFX = ((GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/" + effectLevelPrefix + "PerfectCombo"))).GetComponent<PerfectCombo>();

        PerfectTexTrunkFX = ((GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/" + effectLevelPrefix + "Perfect_TextTrunk"))).GetComponent<Animator>();
        PerfectTexBranchFX = ((GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/" + effectLevelPrefix + "Perfect_TextBranch"))).GetComponent<Animator>();
        HeighBonusFX = ((GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/" + effectLevelPrefix + "HeightBonusInfo"))).GetComponent<Animator>();

        WaterIndi = ((GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/" + effectLevelPrefix + "Indicator"))).GetComponent<WaterIndicator>();

        progressCallback(0.4f);

        // Needs flowerData from above and the inspector-set Background; it also loads Constants
        // and creates the tutorial manager.
        InternalInit();
        themeMgr.SetFlower(themeMgr.GetSelectedFlowerID());
        // Waits for the theme to apply before the pools are built.
        yield return themeMgr.SetTheme(themeMgr.GetSelectedThemeID(), null);

        progressCallback(0.5f);

        yield return ObjectSpawner.Init(objectSpawnerConfig);
   
        progressCallback(1.0f);

        Singleton<LoopWrapper>.Instance.AskForNotificationPermission();
		
		// The label shows the bonus divided by 10: a perfectBranchBonus of 50 reads "+5m".
		HeighBonusFX.gameObject.GetComponent<TextMesh>().text = "+" + (GameSetting.Instance.perfectBranchBonus / 10).ToString() + "m";
		MeshRenderer texRen = HeighBonusFX.gameObject.GetComponent<MeshRenderer>();
		// Puts the TextMesh on the Overlay sorting layer at order 200 so it draws above lower
		// orders there.
		texRen.sortingLayerName = "Overlay";
		texRen.sortingOrder = 200;
        yield return null;
    }

    /// <summary>
    /// Order matters: the mode index from the save feeds both ChangeModeRule and UpdateGameConfig
    /// before the tree generator initialises with those settings. Each call registers the four ad
    /// callbacks again.
    /// </summary>
    private void InternalInit()
    {
        themeMgr = new ThemeMgr(Background, flowerData);
        // Load game setting and LIVEOPS
        m_currentSettingIndex = GameSaveMgr.Instance.GetLastModeIndex();
        modeRule = new ChangeModeRule(GameDB.Instance.CRM_NumberOfRun, m_currentSettingIndex);
        GameSetting.Instance.UpdateGameConfig(m_currentSettingIndex);
        m_treeGenerator.Init();
        NeedCheckIdleReward = true;
        UIManager.Instance.AddHUD();
        tutorialManager = new TutorialManager();
        m_treeGenerator.IsLastLeafLeft = true;

        // Reset the following values every game starts
        currentTimingResult = TimingResult.NONE;
        m_tutorialMaxStatus = TimingResult.NONE;

        reviveNumber = 0;

        LoadConstants();

        // A saved -1 is read as 0, meaning no tutorial step finished.
        tutorialStep = (TutorialStep)(GameSaveMgr.Instance.StepsCompletedTutorial == -1 ? 0 : GameSaveMgr.Instance.StepsCompletedTutorial);

        Singleton<LoopWrapper>.Instance.RegisterPauseUserMusicCallback(OnAdPauseUserMusic);
        Singleton<LoopWrapper>.Instance.RegisterResumeUserMusicCallback(OnAdResumeUserMusic);
        Singleton<LoopWrapper>.Instance.RegisterFullScreenAdOnScreenCallback(OnFullscreenAdOnScreen);
        Singleton<LoopWrapper>.Instance.RegisterFullScreenAdFinishCallback(OnFullScreenAdHide);
    }

    /// <summary>
    /// SDK callback; only pauses through the flag on the first notice while an ad is up.
    /// </summary>
    private void OnFullscreenAdOnScreen()
    {
        // Avoid notify many times.
        if (!isAdOnScreen)
        {
            isAdOnScreen = true;
            PauseGame();
        }
    }

    /// <summary>
    /// SDK callback; the is3rdPartyAd argument is not used.
    /// </summary>
    private void OnFullScreenAdHide(bool is3rdPartyAd = false)
    {
        // Avoid notify many times.
        if (isAdOnScreen)
        {
            isAdOnScreen = false;
            ResumeGame();
        }
    }

    /// <summary>
    /// Mutes only on the first notice and clears on the matching resume below.
    /// </summary>
    private void OnAdPauseUserMusic()
    {
        if (!isAdPauseUserMusic)
        {
            isAdPauseUserMusic = true;
            SoundMgr.Instance.SetMute(isAdPauseUserMusic);
        }
    }

    private void OnAdResumeUserMusic()
    {
        if (isAdPauseUserMusic)
        {
            isAdPauseUserMusic = false;
            SoundMgr.Instance.SetMute(isAdPauseUserMusic);
        }
    }

    /// <summary>
    /// Parses the "Constants" text asset from Resources with SimpleJSON into the static Constants,
    /// which CheckRateTheGame and the tutorial zoom read later.
    /// </summary>
    private void LoadConstants()
    {
        TextAsset ta = Resources.Load<TextAsset>("Constants");
        JSONNode constants = SimpleJSON.JSON.Parse(ta.text);
        Constants.Load(constants);
    }

    /// <summary>
    /// Pushes the main menu with TriggerStartMainMenuAfterLaunchGame as its callback; the push
    /// happens at the call and the method returns null rather than an iterator.
    /// </summary>
    public IEnumerator StartGame()
    {
        UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_MAIN, new Action(TriggerStartMainMenuAfterLaunchGame), true);
        return null;
    }

    /// <summary>
    /// Reset the whole game
    /// </summary>
    private void Reset()
    {
        // Reset perfect combo
        m_perfectComboCount = 0;
        // Clears per-run state; in this class it is reached only through ResetOnlyTree, which then
        // spawns the first node.
        maxPerfectCombo = 0;
        m_isComboBreak = false;
        Trunk.LastTrunkWidth = -1.0f;
        m_treeGenerator.Reset();
        themeMgr.Reset();
        ProfileMgr.Instance.ScoreRecorder.ResetScore();
        UIManager.Instance.ResetGameInfo();
        isPausedGame = false;
        reviveNumber = 0;
        m_isTooThinOnBranch = false;
        currentTimingResult = TimingResult.NONE;
        m_tutorialMaxStatus = TimingResult.NONE;
        // Restores normal speed in case a tutorial left SetTimeScale at another value.
        Time.timeScale = 1f;
        ResetResultGameplay();
        timeSpentIngame = 0;
        IsInterruptWhenPlayGame = false;
        EndFX.FadeOut(true);
        WaterIndi.Reset();
        topDecoration.StopDecoration();
    }

    /// <summary>
    /// Sets only the flag; the SDK ad callback, CheckRevive and other callers read it through
    /// IsPausedGame.
    /// </summary>
    public void PauseGame()
    {
        isPausedGame = true;
    }

    public void ResumeGame()
    {
        isPausedGame = false;
    }

    public bool IsPausedGame()
    {
        return isPausedGame;
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and false when it returns.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            // The snapshot is saved in every state, while the Interrupted flag below is set only
            // during GAMEPLAY or RESULT.
            gameMissionParam.modeIndex = m_currentSettingIndex;
            gameMissionParam.stageIndex = m_treeGenerator.CurrentStageIndex;
            gameMissionParam.timeSpent = (int)timeSpentIngame;
            gameMissionParam.maxCombo = maxPerfectCombo;
            gameMissionParam.height = (int)ProfileMgr.Instance.ScoreRecorder.Score;
            gameMissionParam.useRevive = reviveNumber > 1 ? 1 : 0;
            PlayerPrefs.SetString("MissionParam", JsonUtility.ToJson(gameMissionParam));

            if (m_state == State.GAMEPLAY || m_state == State.RESULT)
            {
                PlayerPrefs.SetInt("Interrupted", 1);
                PlayerPrefs.Save();
                LoopFramework.Utility.Log("devone game interrupt");
            }
            PushNotificationMgr.Instance.RegisterLocalPushNotifications();
            IsInterruptWhenPlayGame = true;
        }
        else
        {
            // Clears the interrupt flag without PlayerPrefs.Save, so it is written when Unity next
            // saves preferences.
            PlayerPrefs.SetInt("Interrupted", 0);
            PushNotificationMgr.Instance.UnregisterLocalPushNotifications();
           
            // for fire location here because of it's interrupt by phone messages
            LocationTrigger.Fire(AdsLocation.LAUNCH_RESUME);
            LoopFramework.Utility.Log("devtwo resume app");
        }
    }

    #region GAMEDB/LIVEOPS
    /// <summary>
    /// Applies the config now and again whenever GameDB reports a campaign update.
    /// </summary>
    public void InitGameSpecificSetting()
    {
        UpdateGameSpecificSetting();
        GameDB.Instance.RegisterGameCampaignUpdate(UpdateGameSpecificSetting);
    }

    /// <summary>
    /// Reads four CRM global config entries by key; it returns 0 in every case.
    /// </summary>
    public int UpdateGameSpecificSetting()
    {
        m_enableADS = GameDB.Instance.CRM_GlobalConfig["EnableADS"]["Value"].AsBool;
        m_enableIGP = GameDB.Instance.CRM_GlobalConfig["EnableIGP"]["Value"].AsBool;
        m_enableRateGamePopup = GameDB.Instance.CRM_GlobalConfig["EnableRateGamePopup"]["Value"].AsBool;
        m_revivePrice = GameDB.Instance.CRM_GlobalConfig["Revive Price"]["Value"].AsInt;
        return 0;
    }
    #endregion

    void OnApplicationQuit()
    { }

    public int GetTotalNodes()
    {
        return m_treeGenerator.GetTotalNode();
    }

    public float GetScore()
    {
        return ProfileMgr.Instance.ScoreRecorder.Score;
    }

    public DeathReason GetDeathReason()
    {
        return m_deathReason;
    }

    /// <summary>
    /// Needs gold or ads plus a revive left; for example 20 gold, price 30 and ads off gives false,
    /// while ads on with reviveNumber 0 gives true.
    /// </summary>
    public bool CanRevive()
    {
        bool isHaveEnoughGold = ProfileMgr.Instance.Inventory.TotalGold >= RevivePrice;
        bool isHaveRewardedADS = HasADS;
        bool isHaveLeftReviveTime = reviveNumber < MAX_REVIVE_PER_RUN;

        return (isHaveEnoughGold || isHaveRewardedADS) && isHaveLeftReviveTime;
    }

    /// <summary>
    /// Pauses before choosing, then shows the end screen with the revive offer or goes straight to
    /// GameOver; the tutorial manager is unloaded only when no tutorial coroutine is running.
    /// </summary>
    public void CheckRevive(DeathReason reason)
    {
        m_deathReason = reason;

        PauseGame();
        if (!isInTutorial)
        {
            tutorialManager.Unload();
        }
        if (CanRevive())
        {
            SoundMgr.Instance.TriggerLayerMusicEvent(SoundMgr.LayerMusicEvent.ENTER_REVIVE);
            UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_ENDSCREEN,
                                        DropManager.Instance.OnEndGame, true);
            ZoomInFailedScreen();
        }
        else
        {
            GameOver(m_deathReason);
        }
    }

    /// <summary>
    /// Handle replay after results screen 
    /// </summary>
    public void ReviveResult(bool val)
    {
        if (val)
        {
            // Accepting moves the camera back out, puts the water head at the tip of the current
            // trunk in world space and asks for the countdown popup; the pause flag is left for
            // other code to clear.
            ZoomOutFailedScreen();
            SoundMgr.Instance.TriggerLayerMusicEvent(SoundMgr.LayerMusicEvent.REVIVE_SUCCESS);
            SetWaterDistordPos(m_treeGenerator.CurrentTrunk.trunkMesh.TrunkVector + (Vector2)m_treeGenerator.CurrentTrunk.trunkMesh.transform.position);
            if (!m_isTooThinOnBranch)
            {
                m_treeGenerator.Revive();
            }
            // Ask count down here.
            UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_COUNT_DOWN, null);
            EndFX.FadeOut();
        }
        else
        {
            GameOver(m_deathReason);
        }
        // Counts declines as well as accepts, so CanRevive refuses after either.
        reviveNumber++;
    }

    /// <summary>
    /// Setting RESULT stops the per-frame score and timer in Update and makes a running basic
    /// tutorial unload on its next frame.
    /// </summary>
    public void GameOver(DeathReason reason)
    {
        m_state = State.RESULT;
        Debug.LogWarning("Gameover");
		Trunk.LastTrunkWidth = -1.0f;
        global::GameCamera.Instance.ChangeToResultMode(GetCurrentTreeHeight());
        // Frees assets no longer referenced now that the run has ended.
        Resources.UnloadUnusedAssets();
        SoundMgr.Instance.TriggerLayerMusicEvent(SoundMgr.LayerMusicEvent.ENTER_RESULT);
        UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_ENDSCREEN,
                                    DropManager.Instance.OnEndGame, true);
       
        ProfileMgr.Instance.Achievement.FlushToSave();
        WaterIndi.Reset();
        topDecoration.StartDecoration();

        // Update modeIndex into save.
        m_currentSettingIndex = modeRule.UpdatePlayerStagePass(m_treeGenerator.CurrentStageIndex);
        GameSaveMgr.Instance.LastModeIndex = m_currentSettingIndex;
    }

    /// <summary>
    /// For an OS interrupt it sends the snapshot saved at backgrounding instead of live fields; if
    /// no snapshot is stored it sends no mission event. A new high score is reported for every
    /// result type.
    /// </summary>
    public void SendTrackingEndGame(TrackingEvents.TRACKING_RESULT_PARAM resultParam)
    {
        int timeSpent = (int)timeSpentIngame;
        if (resultParam == TrackingEvents.TRACKING_RESULT_PARAM.TRACKING_RESULT_PARAM_OS_INTERRUPT)
        {
            string json = PlayerPrefs.GetString("MissionParam", string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                MissionParam missionParam = JsonUtility.FromJson<MissionParam>(json);
                TrackingMgr.Instance.SendTrackingMissionPlayer(TrackingEvents.TRACKING_RESULT.TRACKING_RESULT_LOSE,
                                                          TrackingEvents.TRACKING_RESULT_PARAM.TRACKING_RESULT_PARAM_OS_INTERRUPT,
                                                          missionParam.timeSpent,
                                                          missionParam.modeIndex,
                                                          missionParam.stageIndex,
                                                          missionParam.height,
                                                          missionParam.maxCombo,
                                                          missionParam.useRevive);
            }
        }
        else
        {
            TrackingMgr.Instance.SendTrackingMissionPlayer(TrackingEvents.TRACKING_RESULT.TRACKING_RESULT_LOSE,
                                                   resultParam,
                                                   timeSpent,
                                                   m_currentSettingIndex,
                                                   m_treeGenerator.CurrentStageIndex,
                                                   (int)ProfileMgr.Instance.ScoreRecorder.Score,
                                                   maxPerfectCombo,
                                                   reviveNumber > 1 ? 1 : 0);
        }

        if (ProfileMgr.Instance.ScoreRecorder.HaveNewHighScore)
        {
            TrackingMgr.Instance.SendTrackingProgression();
            GameServiceMgr.Instance.PostScoreLeaderboard();
        }
    }

    public void ShowChestIncrease()
    {
    }

    #region Public APIs
    /// <summary>
    /// Notify that user had just failed the current branch 
    /// </summary>
    public void NotifyFailTrunk()
    {
        GameCamera.PlayBadFX();
        EndFX.FadeIn();
    }

    /// <summary>
    /// Notify that user had just finish the current trunk
    /// </summary>
    /// <param name="result">Result status</param>
    public void NotifyFinishCurrentTrunk(TimingResult result)
    {
        UIManager.Instance.ShowResult(result, true);
        currentTimingResult = result;
        Vector3 pos = TreeGenerator.GetCurrentTopTrunkWorldPos();

        m_isComboBreak = (result == TimingResult.GREAT);

        switch (result)
        {
            case TimingResult.PERFECT:
                ++m_perfectComboCount;
                if (m_perfectComboCount >= 1)
                {
                    m_treeGenerator.CurrentTrunk.PerfectCombo = m_perfectComboCount;
                }
                GameCamera.PlayPerfectFX();
                ShowPerfectCombo(pos);
                break;

            case TimingResult.GREAT:
                m_isComboBreak = (m_perfectComboCount > 0);
                m_perfectComboCount = 0;
                GameCamera.PlayGreatFX();
                ShowCoinAdd(pos);
                break;

            case TimingResult.FAIL:
                m_perfectComboCount = 0;
                GameCamera.PlayBadFX();
                break;
        }

        // Writes the final streak onto the current trunk whatever the grade, so a GREAT or FAIL
        // stores 0.
        m_treeGenerator.CurrentTrunk.PerfectCombo = m_perfectComboCount;

        if (maxPerfectCombo < m_perfectComboCount)
        {
            maxPerfectCombo = m_perfectComboCount;
        }

        themeMgr.UpdateTreeHeight(GetCurrentTreeHeight());
    }

    /// <summary>
    /// Notify that user had just finish the current branch 
    /// </summary>
    /// <param name="result">Result status</param>
    public void NotifyFinishCurrentBranch(TimingResult result, bool isAfterPerfect = false)
    {
        UIManager.Instance.ShowResult(result, false);
        currentTimingResult = result;
        Vector3 pos = TreeGenerator.GetCurrentTopBranchWorldPos();
        m_isComboBreak = (result == TimingResult.GREAT);

        switch (result)
        {
            case TimingResult.PERFECT:
                ++m_perfectComboCount;
                if (m_perfectComboCount >= 1)
                {
                    m_treeGenerator.CurrentTrunk.PerfectCombo = m_perfectComboCount;
                }
                GameCamera.PlayPerfectFX();
                ++nodePassed;
                ShowPerfectCombo(pos);

                break;

            case TimingResult.GREAT:
                m_isComboBreak = (m_perfectComboCount > 0);
                m_perfectComboCount = 0;
                GameCamera.PlayGreatFX();
                ++nodePassed;
                ShowCoinAdd(pos);
                break;

            case TimingResult.FAIL:
                m_perfectComboCount = 0;
                GameCamera.PlayBadFX();
                break;
        }

        m_treeGenerator.CurrentTrunk.PerfectCombo = m_perfectComboCount;

        if (maxPerfectCombo < m_perfectComboCount)
        {
            maxPerfectCombo = m_perfectComboCount;
        }

        if (m_state != State.GAMEPLAY)
        {
            return;
        }

        // A fresh PERFECT spawns with the flag true; a PERFECT with isAfterPerfect or a GREAT
        // spawns with false; FAIL spawns nothing, but the camera target is still set.
        if (!isAfterPerfect && result == TimingResult.PERFECT)
        {
            m_treeGenerator.SpawnNode(result, true);
        }
        else if (result != TimingResult.FAIL)
        {
            m_treeGenerator.SpawnNode(result, false);
        }
        global::GameCamera.Instance.SetNextPosition(m_treeGenerator.GetNextTrunkPosition());
    }

    #endregion
    /// <summary>
    /// Shows the number 1 at the node position through the perfect-combo effect.
    /// </summary>
    private void ShowCoinAdd(Vector3 pos)
    {
        Instance.PerComboFX.ShowNumber(pos, 1);
    }

    /// <summary>
    /// Shows the current streak at the node position when it is above zero.
    /// </summary>
    private void ShowPerfectCombo(Vector3 pos)
    {
        if (PerfectCombo > 0)
        {
            Instance.PerComboFX.ShowCombo(pos, PerfectCombo);
        }
    }

    /// <summary>
    /// Moves the branch text to pos and restarts its "Perfect_Text" state from time 0.
    /// </summary>
    private void ShowPerfectText(Vector3 pos)
    {
        Animator animator = Instance.PerfectTexBranchFX;
        animator.transform.position = pos;
        animator.gameObject.SetActive(true);
        animator.Play("Perfect_Text", -1, 0.0f);
    }

    /// <summary>
    /// Achievements tick every frame, even in INIT; everything after the INIT check needs a later
    /// state.
    /// </summary>
    private void Update()
    {
        if (ProfileMgr.Instance != null)
        {
            ProfileMgr.Instance.Achievement.Update();
        }

        if (m_state == State.INIT)
        {
            return;
        }

        switch (m_state)
        {
            case State.GAMEPLAY:
                // Updating game play state
                {
                    UIManager.Instance.UpdateGameInfo();
                    ProfileMgr.Instance.ScoreRecorder.Update(Time.deltaTime);
                    timeSpentIngame += Time.deltaTime;
                }
                break;

            case State.RESULT:
                {
                    // Updating result state
                }
                break;

            default:
                break;
        }

        GachaShopMgr.Instance.Update(Time.deltaTime);
        InputMgr.Instance.Update();
        // Caches the unfiltered touch state that GetUserAction reports.
        m_touchState = InputMgr.Instance.GetTouchState();
    }

    /// <summary>
    /// Lets the save manager run its per-frame work after all Update calls.
    /// </summary>
    private void LateUpdate()
    {
        GameSaveMgr.Instance.LateUpdate();
    }

    /// <summary>
    /// True if any bit of step is set: with tutorialStep 2 (basic done), GACHA_TUTORIAL (4) gives 2
    /// &amp; 4 = 0, false.
    /// </summary>
    public bool IsFinishTutorial(TutorialStep step)
    {
        return ((tutorialStep & step) != 0);
    }

    /// <summary>
    /// Clears nodePassed, tells the UI, then starts the rest as a coroutine so it can wait for
    /// popups.
    /// </summary>
    public void StartNewGame()
    {
        nodePassed = 0;
        UIManager.Instance.NotifyUIEvent("playgame");
        StartCoroutine(InternalStartNewGame());
    }

    /// <summary>
    /// Rebuilds the tree before starting, and runs the basic tutorial alongside the new run if it
    /// is unfinished.
    /// </summary>
    public void ResetNewGame()
    {
        ResetOnlyTree();
        StartNewGame();
        if (!IsFinishTutorial(TutorialStep.BASIC_TUTORIAL))
        {
            StartTutorial(TutorialStep.BASIC_TUTORIAL);
        }
    }

    /// <summary>
    /// State becomes GAMEPLAY at once, but trunk growth waits below for UI transitions and the help
    /// popup to close.
    /// </summary>
    IEnumerator InternalStartNewGame()
    {    
        m_state = State.GAMEPLAY;
        bool isFinishBasicTuto = IsFinishTutorial(TutorialStep.BASIC_TUTORIAL);
        // The play count is read before the increment further down, so the help popup shows on
        // counts 0, 3, 6 and so on while the basic tutorial is unfinished.
        shouldShowHelpPopup = !isFinishBasicTuto && RunRecord.Instance.Get(RecordElement.PLAY_GAME) % 3 == 0;
        if (!isFinishBasicTuto && shouldShowHelpPopup)
        {
            shouldShowHelpPopup = false;
            UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_HELP, null);
        }

        while (UIManager.Instance.IsInTransition() || UIManager.Instance.GetTopPopupType() == PopupScene.PopupType.POPUP_HELP)
        {
            yield return null;
        }

        if (!isFinishBasicTuto)
        {
            UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.BASIC_TUTO);
        }

        // Reapplies settings because GameOver may have changed the mode index since the last run.
        GameSetting.Instance.UpdateGameConfig(m_currentSettingIndex);
        SoundMgr.Instance.TriggerLayerMusicEvent(SoundMgr.LayerMusicEvent.ENTER_GAMEPLAY);
        SoundMgr.Instance.StopEnvironmentSound(1.5f);
        RunRecord.Instance.Increase(RecordElement.PLAY_GAME);
        RunRecord.Instance.Increase(RecordElement.PLAY_IN_DAY);
        LocationTrigger.Fire(AdsLocation.ENTER_SECTION_ACTION_PHASE_BANNER);
        Debug.Log("PLAYTIMES: " + RunRecord.Instance.Get(RecordElement.PLAY_GAME).ToString());
        Time.timeScale = 1.0f;

        DropManager.Instance.StartNewGame();
        // Starts the first trunk growing; the tree was built earlier by ResetOnlyTree.
        TreeGenerator.NextTrunk.StartGrowTrunk(false);
        yield return null;
    }

    /// <summary>
    /// Main-menu callback. The consent popup shows only until its OK is pressed and saved, and the
    /// gold bar stays hidden while it is up. The daily reward waits for the gacha tutorial, and
    /// ResetOnlyTree builds the first tree behind the menu.
    /// </summary>
    private void TriggerStartMainMenuAfterLaunchGame()
    {
        if(!GameSaveMgr.Instance.HasShownConsentPopup)
        {
            UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.NONE);
            DialogPopup popup = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_CONSENT, null) as DialogPopup;
            popup.SetContent(PopupScene.PopupType.POPUP_OK, string.Empty, Localization.Instance.GetString("UI_CONSENT_DESCRIPT"), false);
            popup.SetAction(null, null, delegate {
                UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.INVENTORY_GOLD);
                GameSaveMgr.Instance.HasShownConsentPopup = true;
                GameSaveMgr.Instance.Save();
            });
        }

        CheckIdleReward();

        if (IsFinishTutorial(TutorialStep.GACHA_TUTORIAL))
        {
            CheckDailyReward();
        }

        StartCoroutine(ShowWelcomeScreen());

        SoundMgr.Instance.TriggerLayerMusicEvent(SoundMgr.LayerMusicEvent.LAUNCH_GAME);
        SoundMgr.Instance.SetBackgroundMusicPack("Menu");
        SoundMgr.Instance.PlayEnvironmentSound(0.0f);
        ResetOnlyTree();
    }

    /// <summary>
    /// Polls once a second until both SDK parts report ready and the main menu is on top, then
    /// fires the launch ad location.
    /// </summary>
    private IEnumerator ShowWelcomeScreen()
    {
        while(!Singleton<LoopWrapper>.Instance.IsGaiaInit() || !Singleton<LoopWrapper>.Instance.IsCRMInitialized)
        {
            yield return new WaitForSeconds(1.0f);
        }

        while(UIManager.Instance.GetTopMenuType() != MenuScene.MenuType.MENU_MAIN)
        {
            yield return new WaitForSeconds(1.0f);
        }
            
        LocationTrigger.Fire(AdsLocation.LAUNCH_START);
    }

    /// <summary>
    /// INIT stops gameplay updates; the daily reward and rate prompts are checked again on each
    /// return to the menu.
    /// </summary>
    public void DoWorkWhenBackToMainMenu()
    {
        m_state = State.INIT;
        if (IsFinishTutorial(TutorialStep.GACHA_TUTORIAL))
        {
            CheckDailyReward();
        }
        CheckRateTheGame();

        SoundMgr.Instance.TriggerLayerMusicEvent(SoundMgr.LayerMusicEvent.BACK_TO_MAINMENU);
        SoundMgr.Instance.PlayEnvironmentSound(0f);
    }

    /// <summary>
    /// Skipped when disabled, already rated, already shown today or before the gacha tutorial. The
    /// first prompt compares total plays with RATE_GAME_FIRST_RATE; later ones compare plays today
    /// with RATE_GAME_SECOND_RATE, which InternalOpenDailyReward resets.
    /// </summary>
    private void CheckRateTheGame()
    {
        if (!HasRateGamePopup || GameSaveMgr.Instance.AlreadyRateGame || GameSaveMgr.Instance.AlreadyShowRateGameToday)
        {
            return;
        }

        if (!IsFinishTutorial(TutorialStep.GACHA_TUTORIAL))
        {
            return;
        }

        if (GameSaveMgr.Instance.FirstRateGame)
        {
            int playTimes = RunRecord.Instance.Get(RecordElement.PLAY_GAME);
            if (playTimes >= Constants.RATE_GAME_FIRST_RATE)
            {
                InternalShowPopupRateGame();
            }
        }
        else
        {
            int playingTimesInDay = RunRecord.Instance.Get(RecordElement.PLAY_IN_DAY);
            if (playingTimesInDay >= Constants.RATE_GAME_SECOND_RATE)
            {
                InternalShowPopupRateGame();
            }
        }
    }


    private void InternalShowPopupRateGame()
    {
        // The system review marks the flags at once; the custom popup marks them in its callback.
        if (Singleton<LoopWrapper>.Instance.CanUseSystemRateGameFunction())
        {
            Singleton<LoopWrapper>.Instance.ShowGameReview(true);
            GameSaveMgr.Instance.AlreadyShowRateGameToday = true;
            GameSaveMgr.Instance.FirstRateGame = false;
        }
        else
        {
            UIManager.Instance.PushPopup(
                PopupScene.PopupType.POPUP_RATEGAME,
                delegate () { 
                    GameSaveMgr.Instance.AlreadyShowRateGameToday = true; 
                    GameSaveMgr.Instance.FirstRateGame = false;
                });
        }
    }

    /// <summary>
    /// Restarts the wait so repeated calls leave only one pending job.
    /// </summary>
    private void CheckDailyReward()
    {
        if (dailyRewardInternalJob != null)
        {
            StopCoroutine(dailyRewardInternalJob);
        }

        dailyRewardInternalJob = StartCoroutine(InternalOpenDailyReward());
    }

    /// <summary>
    /// Retries every second until no UI transition is running, the version check is finished and
    /// the device is online. It gives up if the main menu is not on top, and opening the reward
    /// also starts a new day for the rate prompt.
    /// </summary>
    private IEnumerator InternalOpenDailyReward()
    {
        while (UIManager.Instance.IsInTransition() ||
                !NewVersionUtils.IsFinished() ||
                !Singleton<LoopWrapper>.Instance.IsOnline)
        {
            yield return new WaitForSeconds(1);
        }

        if (UIManager.Instance.GetTopMenuType() != MenuScene.MenuType.MENU_MAIN)
        {
            yield break;
        }

        if (ProfileMgr.Instance.DailyReward.IsDailyRewardReady())
        {
            GameSaveMgr.Instance.AlreadyShowRateGameToday = false;
            RunRecord.Instance.Set(RecordElement.PLAY_IN_DAY, 0);
            UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_DAILYREWARD, null, true);
        }
    }

    /// <summary>
    /// Runs once per InternalInit, since NeedCheckIdleReward is cleared after the first check.
    /// </summary>
    private void CheckIdleReward()
    {
        if (NeedCheckIdleReward)
        {
            //Check idle reward
            if (ProfileMgr.Instance.IdleReward.CalculateCurrentIdleReward() > 0)
            {
                UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_COLLECTING_IDLE_REWARD, null);
            }
            NeedCheckIdleReward = false;
        }
    }

    public void NotifyAchievementComplete()
    {
        Debug.Log("Achivement is completed!!!");
    }

    public void HideEndScreen()
    {
    }

    /// <summary>
    /// Get how high the tree is
    /// </summary>
    public float GetCurrentTreeHeight()
    {
        return m_treeGenerator.CurrentTreeHeight;
    }

    public Vector2 GetNextTrunkPosition()
    {
        return m_treeGenerator.GetNextTrunkPosition();
    }

    public bool IsLastLeafSpecial()
    {
        return m_treeGenerator.IsLastLeafSpecial;
    }

    public void SetLastLeafSpecial(bool val)
    {
        m_treeGenerator.IsLastLeafSpecial = val;
    }

    public bool IsLastLeafLeft()
    {
        return m_treeGenerator.IsLastLeafLeft;
    }

    public void SetLastLeafLeft(bool val)
    {
        m_treeGenerator.IsLastLeafLeft = val;
    }

    public void IncreaseHeightBackground(float val)
    {
    }

    /// <summary>
    /// Get current tap state
    /// </summary>
    public InputMgr.TouchState GetTouchState()
    {
        // Reads fresh input rather than the value cached in Update, then drops DOWN, DRAG or
        // RELEASE if its bit is locked. RELEASE_NONE is not checked here.
        m_touchState = InputMgr.Instance.GetTouchState();

        // Filter user input by checking mask
        switch (m_touchState)
        {
            case InputMgr.TouchState.DOWN:
                if ((keyMask & KeyType.TAP_DOWN) != 0)
                {
                    return InputMgr.TouchState.NONE;
                }
                break;

            case InputMgr.TouchState.DRAG:
                if ((keyMask & KeyType.TAP_HOLD) != 0)
                {
                    return InputMgr.TouchState.NONE;
                }
                break;

            case InputMgr.TouchState.RELEASE:
                if ((keyMask & KeyType.TAP_RELEASE) != 0)
                {
                    return InputMgr.TouchState.NONE;
                }
                break;
        }
        return m_touchState;
    }

    /// <summary>
    /// Get the screen position of the current trunk
    /// </summary>
    public Vector3 GetCurrentTopTrunkScreenPos(RectTransform rectTransform)
    {
        Vector3 worldPos = m_treeGenerator.GetCurrentTopTrunkWorldPos();
        Vector2 ret = new Vector2();
        Vector3 screenPos = GameCamera.GetCamera().WorldToScreenPoint(worldPos);
        Camera uiCam = UIManager.Instance.GetUICamera();

        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPos,
                                                                uiCam, out ret);
        return ret;
    }

    /// <summary>
    /// Get the center position of gameplay on screen
    /// </summary>
    public Vector3 GetCurrentGameplayScreenPos(RectTransform rectTransform)
    {
        // Uses the water indicator position as the center of play.
        Vector3 worldPos = Instance.WaterIndi.transform.position;
        Vector2 ret = new Vector2();
        Vector3 screenPos = GameCamera.GetCamera().WorldToScreenPoint(worldPos);
        Camera uiCam = UIManager.Instance.GetUICamera();

        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPos,
                                                                uiCam, out ret);
        return ret;
    }

    /// <summary>
    /// Get the screen position of the next trunk
    /// </summary>
    public Vector3 GetCurrentBottomTrunkGameplayScreenPos(RectTransform rectTransform)
    {
        Vector3 worldPos = m_treeGenerator.GetCurrentBottomTrunkWorldPos();
        Vector2 ret = new Vector2();
        Vector3 screenPos = GameCamera.GetCamera().WorldToScreenPoint(worldPos);

        // Passes a null camera, the form RectTransformUtility uses for a Screen Space Overlay
        // canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPos,
                                                                null, out ret);
        return ret;
    }

    /// <summary>
    /// Get the current status gameplay
    /// </summary>
    public TimingResult GetCurrentStatusGameplay()
    {
        return m_treeGenerator.GetCurrentStatusGameplay();
    }

    public TimingResult GetTutorialStatus()
    {
        return m_treeGenerator.GetTutorialStatus();
    }

    public Game.TimingResult GetResultGameplay()
    {
        return currentTimingResult;
    }

    public void ResetResultGameplay()
    {
        currentTimingResult = TimingResult.NONE;
    }

    /// <summary>
    /// Ignored while another tutorial coroutine is running.
    /// </summary>
    public void StartTutorial(TutorialStep step)
    {
        if (!isInTutorial)
        {
            StartCoroutine(StartTutorialCoroutine(step));
        }
    }

    private bool isInTutorial = false;
    public bool IsInTutorial()
    {
        return isInTutorial;
    }

    /// <summary>
    /// tutorialManager.Update returns true while the step goes on. After each frame a basic
    /// tutorial is dropped without saving if the run reached RESULT; on completion the step's bit
    /// is added and saved.
    /// </summary>
    private IEnumerator StartTutorialCoroutine(TutorialStep step)
    {   
        isInTutorial = true;
        if (step == TutorialStep.BASIC_TUTORIAL)
        {
            tutorialManager.LoadTutorial("BasicTutoTap");
        }
        else if(step == TutorialStep.GACHA_TUTORIAL)
        {
            tutorialManager.LoadTutorial("GachaTuto");
        }
        bool isFinishedStep = false;
        while (!isFinishedStep)
        {
            isFinishedStep = !tutorialManager.Update(Time.deltaTime);
            yield return null;
            if (step == TutorialStep.BASIC_TUTORIAL && m_state == State.RESULT)
            {
                tutorialManager.Unload();
                isInTutorial = false;
                yield break;
            }
        }

        tutorialStep |= step;  
        tutorialManager.Unload();    
        GameSaveMgr.Instance.StepsCompletedTutorial = (int)tutorialStep;
        GameSaveMgr.Instance.Save();
        isInTutorial = false;
        yield return null;
    }

    public void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// isOn stores the given grade as the tutorial cap; off restores NONE.
    /// </summary>
    public void SetMaxStatus(TimingResult status, bool isOn)
    {
        if (isOn)
        {
            m_tutorialMaxStatus = status;
        }
        else
        {
            m_tutorialMaxStatus = TimingResult.NONE;
        }
    }

    public TimingResult GetMaxStatus()
    {
        return m_tutorialMaxStatus;
    }

    /// <summary>
    /// Clears bits: after LockKeyMasks(ALL), UnlockKeyMasks(TAP_DOWN) leaves 7 &amp; ~1 = 6.
    /// </summary>
    public void UnlockKeyMasks(KeyType key)
    {
        keyMask &= ~key;
    }

    public void LockKeyMasks(KeyType key)
    {
        keyMask |= key;
    }

    /// <summary>
    /// Reports the state cached by the last Update or GetTouchState, before key-mask filtering;
    /// states outside the four cases give an empty string.
    /// </summary>
    public String GetUserAction()
    {
        switch (m_touchState)
        {
            case InputMgr.TouchState.DOWN:
                return "down";

            case InputMgr.TouchState.DRAG:
                return "hold";


            case InputMgr.TouchState.RELEASE:
                return "release";

            case InputMgr.TouchState.NONE:
                return "none";

            default:
                return string.Empty;
        }

    }

    public void TriggerHUDInTutorial(bool val)
    {
        UIManager.Instance.TriggerHud(val);
    }

    /// <summary>
    /// Marks every step finished in memory only; nothing is written to the save here.
    /// </summary>
    public void StopTutorial()
    {
        tutorialManager.Unload();
        tutorialStep = TutorialStep.ALL;
    }

    public bool IsShowTutorialPopupOnRight()
    {
        return m_treeGenerator.IsBranchOnRight();
    }

    public bool IsShowTutorialPopupOnTrunk()
    {
        return m_treeGenerator.IsOnTrunk();
    }

    /// <summary>
    /// Resets the run, sets first-trunk invulnerability from the basic tutorial state, and spawns
    /// the starting node with grade NONE.
    /// </summary>
    public void ResetOnlyTree()
    {
        Reset();
        InvulnerableFirstTrunk = !IsFinishTutorial(TutorialStep.BASIC_TUTORIAL);
        m_treeGenerator.SpawnNode(TimingResult.NONE, false);
    }

    /// <summary>
    /// Zooms toward the top trunk; the zoom-out below returns to x 0 at
    /// Constants.GAMECAMERA_BASE_GAMEPLAY.
    /// </summary>
    public void TutorialCameraZoomIn()
    {
        Vector3 worldPos = m_treeGenerator.GetCurrentTopTrunkWorldPos();
        global::GameCamera.Instance.SetCameraZoomToPoint(new Vector2(worldPos.x, worldPos.y), 0.2f, 0.5f);
    }

    public void TutorialCameraZoomOut()
    {
        global::GameCamera.Instance.SetCameraZoomToPoint(new Vector2(0.0f, Constants.GAMECAMERA_BASE_GAMEPLAY), 1.0f, 0.5f);
    }

    /// <summary>
    /// Aims half an orthographic size above the water indicator: a size of 10 targets 5 units above
    /// it.
    /// </summary>
    public void ZoomOutFailedScreen()
    {
        Vector3 worldPos = Instance.WaterIndi.transform.position;
        float cameraOffset = GameCamera.GetCamera().orthographicSize * 0.5f;
        global::GameCamera.Instance.SetCameraZoomToPoint(new Vector2(0f, worldPos.y + cameraOffset), 1.0f, 0.5f);
    }

    /// <summary>
    /// Aims slightly below the indicator: a size of 10 targets 0.9 units below it.
    /// </summary>
    public void ZoomInFailedScreen()
    {
        Vector3 worldPos = Instance.WaterIndi.transform.position;
        float cameraOffset = GameCamera.GetCamera().orthographicSize * 0.09f;
        global::GameCamera.Instance.SetCameraZoomToPoint(new Vector2(worldPos.x, worldPos.y - cameraOffset), 0.8f, 0.5f);
    }

    public void Tutorial_ResetBranchState()
    {
    }

    public void SetWaterDistordPos(Vector3 pos)
    {
        WaterIndi.SetHeadPos(pos);
    }

    /// <summary>
    /// Sets the indicator's local rotation about the z axis to amount degrees.
    /// </summary>
    public void SetWaterRotation(float amount)
    {
        WaterIndi.transform.localRotation = Quaternion.Euler(0f, 0f, amount);
    }

    public int GetPassedNode()
    {
        return nodePassed;
    }

    /// <summary>
    /// Runs the theme change as a coroutine and returns before it finishes.
    /// </summary>
    public void SetTheme(string id)
    {
        StartCoroutine(themeMgr.SetTheme(id, null));
    }
}
