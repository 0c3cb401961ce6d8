/*
 * Boots the game: Awake keeps one instance and records when loading began, and the Start coroutine
 * then follows the path chosen by type. In the BOOT path a logo shows while Load runs as a
 * parallel coroutine. Load boots the framework, sound, the Game scene, the global managers and the
 * game, and a splash screen mirrors progress until Load clears isLoading. In the GAME path the
 * same setup runs inline after additively loading the boot scene. Both paths end by collecting
 * garbage, unloading unused assets, handing the UI camera to the game camera and sending launch
 * tracking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Boot entry point. Only the first instance is kept. `type` chooses between the full launch with
/// logo and splash screens (BOOT) and the in-game boot path (GAME).
/// </summary>
public class BootLoader : MonoBehaviour
{
    public BootLoaderType type;
    public Camera UICamera;

    // For loading
    private float baseLoadingPercentage;
    /// <summary>
    /// Progress is split into segments: baseLoadingPercentage is the total of finished segments,
    /// loadingPercentageScale is the width of the current one, and loadingPercentage is the value
    /// the splash screen reads.
    /// </summary>
    private float loadingPercentageScale;
    private float loadingPercentage;
    private bool isLoading;
    private static BootLoader Instance = null;
    private DateTime timeBeginLoad;

    // =================================== //
    // ----------- Unity API ------------- //
    // ================================= //

    private void Awake()
    {
        Debug.unityLogger.logEnabled = false;

        // SetTrackingAtLaunch reports the whole seconds elapsed since this point.
        timeBeginLoad = DateTime.Now;
        if (Instance != null)
        {
            // A second BootLoader removes itself, and the loading fields below are reset only on
            // the instance that is kept.
            Destroy(gameObject);
        }
        else
        {
            Instance = this;

            baseLoadingPercentage = 0;
            loadingPercentageScale = 1;
            loadingPercentage = 0;
            isLoading = false;
        }

        GL.Clear(true, true, Color.black);
    }

    // =========================================== //
    // ----------- Loading Percentage ------------ //
    // ========================================== //

    public void SetSubLoadingPercentage(float value)
    {
        // Sets the width of the next segment, so call it before that segment's
        // SetLoadingPercentage updates.
        loadingPercentageScale = value;
    }

    public void FinishSubLoading()
    {
        // Closes the current segment. Example: with base 0 and scale 0.5,
        // SetLoadingPercentage(0.4) gives 0.2; after FinishSubLoading the base is 0.5 and the same
        // call gives 0.7.
        baseLoadingPercentage += loadingPercentageScale;
    }

    public void SetLoadingPercentage(float value)
    {
        loadingPercentage = baseLoadingPercentage + (value * loadingPercentageScale);
    }

    // =============================== //
    // ----------- Loading ------------ //
    // ============================== //

    public IEnumerator Load()
    {
        // isLoading stays true until every step below finishes, and Start polls it to decide
        // whether to show the splash screen and when to close it.
        isLoading = true;

        MonoSingleton<LoopFramework.LoopAppUnity>.Instance.Boot(0.05f);
        yield return null;

        var speaker = Instantiate(Resources.Load<GameObject>("Prefabs/Speaker"));
        yield return StartCoroutine(SoundMgr.Instance.Init());

        SceneManager.LoadScene("Game", LoadSceneMode.Additive);
        yield return null;

        yield return InitGlobalManagers();
        // SetLoadingPercentage is passed to the game as its progress callback, so the game's
        // reports land in loadingPercentage.
        yield return Game.Instance.Init(SetLoadingPercentage);
        yield return Game.Instance.StartGame();

        isLoading = false;
    }

    IEnumerator InitGlobalManagers()
    {
        // Start first
        Singleton<LoopFramework.LoopWrapper>.Instance.GetGameCampaignConfig();
        Singleton<GameSaveMgr>.Instance.LoadSave();
        GameDB.Instance.Init();
        ProfileMgr.Init();
        ProfileMgr.Instance.InitManagerModule();
        GachaShopMgr.Init();
        Singleton<RunRecord>.Instance.Init();
        DropManager.Init();
        FontSettingMgr.Instance.InitLanguage(Language.English);
        GameSetting.Instance.Init();

        // ParseSave
        ProfileMgr.Instance.Load();
        GachaShopMgr.Instance.ParseSave();
        GachaShopMgr.Instance.UpdateStoreList();

        Game.Instance.InitGameSpecificSetting();

        Localization.Instance.SetLanguage(Language.English);

        // PushNotificationMgr
        Singleton<PushNotificationMgr>.Instance.Init();

        yield return null;
    }

    public IEnumerator Start()
    {
        GL.Clear(true, true, Color.black);
        GraphicProfiler.Init();
        for (int i = 0; i < 3; i++)
        {
            GL.Clear(true, true, Color.black);
            yield return null;
        }

        if (type == BootLoaderType.BOOT)
        {
            UIManager.Instance.SetLockBackkey(true);

            var logoScreen = UIManager.Instance.AddUIElement("UI/LogoScreen",
                UIManager.ElementLayer.OVERLAY);
            yield return null;

            StartCoroutine(Load());

            // Wait 1s for logo screen animation
            yield return new WaitForSecondsRealtime(1f);

            // If Load already finished during the one-second logo wait, the splash screen is
            // skipped and only the logo is removed.
            if (isLoading)
            {
                var splashScreen = (UIManager.Instance.AddUIElement("UI/SplashScreen", UIManager.ElementLayer.OVERLAY) as SplashScreen);
                yield return null;

                Destroy(logoScreen.gameObject);
                UIManager.Instance.ClearPrefab("UI/LogoScreen");
                logoScreen = null;

                yield return null;
                System.GC.Collect();
                yield return null;
                yield return Resources.UnloadUnusedAssets();

                float waitTime = 1f;
                // The splash stays up for at least one more second of unscaled time, even if
                // loading ends sooner, and updates its bar every frame.
                while (isLoading || waitTime > 0)
                {
                    splashScreen.SetLoadingPercentage(loadingPercentage);
                    waitTime -= Time.unscaledDeltaTime;
                    yield return null;
                }
                Destroy(splashScreen.gameObject);
                UIManager.Instance.ClearPrefab("UI/SplashScreen");
                splashScreen = null;
            }
            else // Loading too fast
            {
                Destroy(logoScreen.gameObject);
                UIManager.Instance.ClearPrefab("UI/LogoScreen");
                logoScreen = null;
            }

            UIManager.Instance.SetLockBackkey(false);
        }
        else if (type == BootLoaderType.GAME)
        {
            var speaker = Instantiate(Resources.Load<GameObject>("Prefabs/Speaker"));
            yield return StartCoroutine(SoundMgr.Instance.Init());

            // This path awaits the additive boot scene, then runs the same manager and game setup
            // as Load, with no splash screen or progress display.
            yield return SceneManager.LoadSceneAsync("boot", LoadSceneMode.Additive);
            yield return null;

            yield return InitGlobalManagers();
            yield return Game.Instance.Init(SetLoadingPercentage);
            yield return Game.Instance.StartGame();
            // The UI camera is looked up by name in the loaded scenes; the BOOT path uses the
            // assigned field instead.
            UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        }

        yield return null;
        System.GC.Collect();
        yield return null;
        yield return Resources.UnloadUnusedAssets();

        Game.Instance.GameCamera.UICamera = UICamera;
        SetTrackingAtLaunch();
    }

    void SetTrackingAtLaunch()
    {
        // A stored Interrupted value of 1 is reported once as an OS-interrupted end of game, then
        // reset and saved so it is not sent again.
        int interrupted = PlayerPrefs.GetInt("Interrupted", 0);
        if (interrupted == 1)
        {
            Game.Instance.SendTrackingEndGame(TrackingEvents.TRACKING_RESULT_PARAM.TRACKING_RESULT_PARAM_OS_INTERRUPT);
            PlayerPrefs.SetInt("Interrupted", 0);
            PlayerPrefs.Save();
        }

        DateTime currentTime = DateTime.Now;
        // Whole seconds, rounded down: 2750 ms gives 2.
        int loadTime = (int)Math.Floor((currentTime - timeBeginLoad).TotalMilliseconds / 1000);
        int timePlayed = PlayerPrefs.GetInt("PlayTimes", 0);
        // A PlayTimes count of 0 is treated as a fresh install and any other count as a normal
        // launch; the counter is then incremented.
        if (timePlayed == 0)
        {
            Singleton<TrackingMgr>.Instance.SendInventoryStatus(TrackingEvents.TRACKING_INVENTORY_TRIGGER.
				TRACKING_INVENTORY_TRIGGER_FRESH_INSTALL);
            Singleton<TrackingMgr>.Instance.SendTrackingLoading(TrackingEvents.TRACKING_ACTION_NAME.
				TRACKING_ACTION_NAME_FIRST_LAUNCH_TIME_TO_MAIN_MENU_TUTORIAL_IN_ACTION_PHASE, loadTime);
        }
        else
        {
            Singleton<TrackingMgr>.Instance.SendInventoryStatus(TrackingEvents.TRACKING_INVENTORY_TRIGGER.
				TRACKING_INVENTORY_TRIGGER_GAME_LAUNCH);
            Singleton<TrackingMgr>.Instance.SendTrackingLoading(TrackingEvents.TRACKING_ACTION_NAME.
				TRACKING_ACTION_NAME_NORMAL_LAUNCH_TIME_TO_MAIN_MENU_ACTION_PHASE_TUTORIAL, loadTime);
        }
        PlayerPrefs.SetInt("PlayTimes", timePlayed + 1);
    }
}
