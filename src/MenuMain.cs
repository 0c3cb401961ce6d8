/*
 * Main menu scene. On open it positions the camera, shows the gold bar, and fires the banner ad
 * trigger after the gacha tutorial. It also hooks the gold-change callback for the gacha particle,
 * lays out the top buttons by game-service login, and enables the limited-offer ad button. The
 * limited offer runs through LimitedAdsButton: its Callback opens the offer popup, accepting plays
 * the ad with AfterWatchLimitedAdsFinish as the after-watch callback, and that opens the gacha
 * menu with an automatic limited spin. Each frame it polls for a pending reward outside
 * transitions, and the gold callback registered on open is removed on close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using LoopFramework;

public class MenuMain : MenuScene
{
	/// <summary>
	/// Bit i maps to ButtonList[i]: GP_CONNECTED 0x1A is GP, LEADERBOARD and ACHIVEMENT, showing
	/// elements 1, 3 and 4, while GP_DISCONNECTED 0x06 is GP and LOGIN, showing elements 1 and 2.
	/// </summary>
	public enum TopButtonGroupType
	{
		IOS = 0x1,
		GP = 0x2,
		LOGIN = 0x4,
		LEADERBOARD = 0x8,
		ACHIVEMENT = 0x10,

		// Final layout type
		GP_CONNECTED = 0x1A,
		GP_DISCONNECTED = 0x06,
	}

    const float TAP_CHEAT_TIME = 2f;
    const int NUMBER_OF_TAP = 3;

    public Button playButton;
	public RectTransform TopButtonGroupTrans;
    public LimitedAdsButton Ads_MainMenu;

    public GameObject gachaAvaiableParticle;
    public GameObject buttonsContainer;
    public GameObject IGP_Button;
    public GameObject[] ButtonList;

    // define to check if tap the leader board
    int CheatTapCount = NUMBER_OF_TAP;
    float CheatTimer = TAP_CHEAT_TIME;
    /// <summary>
    /// The lower-cased enum name is the ad location key used by CheckAdsAvailable in this class.
    /// </summary>
    string IVlocation = AdsLocation.ENTER_SECTION_TIME_LIMITED_OFFER.ToString().ToLower();

    public override void Update()
    {
        // Runs every frame, so a pending reward shows its popup as soon as no transition is
        // active.
        CheckPendingReward();

		NewVersionUtils.NVSUpdate ();
    }

    public override void OnStartOpenMenu()
    {
        // Disabled up front; the button's own Update enables it once its readiness walk reaches
        // DONE.
        Ads_MainMenu.interactable = false;

        Game.Instance.GameCamera.SetCameraMainMenuPosition();

        UIManager.Instance.GetHUD().SetInventoryInfoShowType( HUDMgr.TopBarType.INVENTORY_GOLD );

        if (Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            LocationTrigger.Fire(AdsLocation.ENTER_SECTION_MAIN_MENU_BANNER);
        }

        UpdateGachaParticle();
        ProfileMgr.Instance.Inventory.RegisterGoldChangeCallback( UpdateGachaParticle );
        // Called directly with false to lay out the top buttons for the current login state, the
        // same path taken on resume.
        OnApplicationPause( false );

        //new ads
        CheckLimitedAdsActive();
        
        playButton.gameObject.SetActive(true);
        IGP_Button.SetActive(Game.Instance.HasIGP);
        StartCoroutine(StartCheckingTutorial());
    }

    /// <summary>
    /// Delays CheckStartTutorial by one frame only when a tutorial is active; otherwise it runs in
    /// the same frame as OnStartOpenMenu.
    /// </summary>
    private IEnumerator StartCheckingTutorial()
    {
        if (Game.Instance.IsInTutorial())
        {
            yield return null;
        }
        
        CheckStartTutorial();
    }

    void UpdateTopButtonGroupType( TopButtonGroupType type )
    {
        // hide all, show only what is listed in the button group
        int data = (int)type;
        // Elements whose bit is clear are hidden; e.g. with GP_CONNECTED, elements 0 and 2 are
        // off, and any element at index 5 or above is always off.
        for( int i = 0; i < ButtonList.Length; i++ )
        {
            ButtonList[i].SetActive((( data >> i ) & 0x1) == 0x1 );
        }
    }

    public override void OnCreateMenu()
    {
        base.OnCreateMenu();

        // Before the basic tutorial is finished, the whole button container is hidden.
        if (!Game.Instance.IsFinishTutorial(Game.TutorialStep.BASIC_TUTORIAL))
        {
            SetEnabledMainButtons(false);           
        }       
    }

    void CheckStartTutorial()
    {
        // The gacha tutorial starts only after the basic one and is the only case that hides the
        // play button; otherwise the basic tutorial starts if unfinished.
        if (Game.Instance.IsFinishTutorial(Game.TutorialStep.BASIC_TUTORIAL) && !Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            Game.Instance.StartTutorial(Game.TutorialStep.GACHA_TUTORIAL);
            playButton.gameObject.SetActive(false);
        }
        else
        {
            if (!Game.Instance.IsFinishTutorial(Game.TutorialStep.BASIC_TUTORIAL))
            {
                Game.Instance.StartTutorial(Game.TutorialStep.BASIC_TUTORIAL);
            }

            playButton.gameObject.SetActive(true);
        }
    }

    public override void OnStartCloseMenu()
    {
        base.OnStartCloseMenu();

        // Pairs with the registration in OnStartOpenMenu so the inventory stops calling into this
        // menu once it closes.
        ProfileMgr.Instance.Inventory.UnRegisterGoldChangeCallback( UpdateGachaParticle );
    }

    void UpdateGachaParticle()
    {
        // E.g. the particle shows when gold equals the gacha price exactly.
        bool available = ProfileMgr.Instance.Inventory.TotalGold >= GachaShopMgr.Instance.GachaPrice;
        gachaAvaiableParticle.SetActive(available);
    }

    void CheckLimitedAdsActive()
    {
        // Needs the shop flag, the ads flag and a finished gacha tutorial; if any is missing the
        // whole button object is hidden.
        bool bActivate = GachaShopMgr.Instance.IsNeedCheckLimitedAds() && Game.Instance.HasADS;
                       

        if(!Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            bActivate = false;
        }

        Ads_MainMenu.gameObject.SetActive(bActivate);
        if (bActivate)
        {
            // LimitedAdsButton invokes this from DoAction only when its DontShowAds flag is set
            // and its walk is DONE.
            Ads_MainMenu.SetCallback(ShowPopupWatchAdsQuestion);
        }
    }

    void ShowPopupWatchAdsQuestion()
    {
        var popup = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_LIMITED_OFFER) as LimitedOfferPopup;
        popup.SetCallback(AcceptWatchLimitedAds);
    }

    void AcceptWatchLimitedAds()
    {
        // Set before playing so that a rewarded finish lands in AfterWatchLimitedAdsFinish.
        Ads_MainMenu.SetCallbackAfterWatch(AfterWatchLimitedAdsFinish);
        Ads_MainMenu.PlayIVAds();
    }

    void AfterWatchLimitedAdsFinish()
    {
        Debug.Log("AfterWatchLimitedAdsFinish!");
        GachaShopMgr.Instance.GotTheLimitedAdsReward();

        // The reward is recorded and the next show time scheduled before the gacha menu opens.
        GachaShopMgr.Instance.SetNextTimeLimitedGachaShow();

        Action spinAfterAdsWatch = delegate ()
        {
            var menuGacha = UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_GACHA, null, true) as MenuGacha;
            menuGacha.SetAutoSpinGacha(GachaShopMgr.GachaType.GachaLimit);
        };
        spinAfterAdsWatch();
    }

	public void OnCheatPressed()
    {
	}
	
	public void OnPlayGamePressed()
	{
        // The game starts in the pop completion, after the main menu is removed; the tracking
        // event below is sent right away, before that.
        UIManager.Instance.PopMenu(delegate
        {
            if (Game.Instance.IsFinishTutorial(Game.TutorialStep.BASIC_TUTORIAL))
            {
                UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.ACTION_PHASE);
            }

            Game.Instance.GameCamera.SetCameraGamePlayStartPosition();
            Game.Instance.StartNewGame();
        });

		TrackingMgr.Instance.SendTrackingLoading( TrackingEvents.TRACKING_ACTION_NAME.TRACKING_ACTION_NAME_MAIN_MENU_REACH_ACTION_PHASE, 0 );
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Acts only on resume, re-reading the login state for the top buttons.
		if (!pauseStatus)
		{
			TopButtonGroupType type = TopButtonGroupType.GP_DISCONNECTED;

			if (LoopWrapper.Instance.IsGameServiceLoggedIn())
			{
	                type = TopButtonGroupType.GP_CONNECTED;
			}

			UpdateTopButtonGroupType( type );
		}
	}

	public void OnGoogleLoginPressed()
	{
		// logging...
		// Send google login
		LoopWrapper loop = LoopWrapper.Instance;
		// OnLoginStatusChanged is both the registered listener and the direct callback of the
		// login or logout call.
		loop.RegisterGameServiceLogInCallback( OnLoginStatusChanged );

		if (loop.IsGameServiceLoggedIn())
		{
			loop.GameServiceLogOut(OnLoginStatusChanged);
		}
		else
		{
			loop.GameServiceLogIn(OnLoginStatusChanged);
		}
	}

	void OnLoginStatusChanged(LoopWrapper.SocialResultCode res, bool isLoggedIn, string errorMsg)
	{
		// Unsuccessful results leave the button layout unchanged.
		if (res == LoopWrapper.SocialResultCode.SUCCESSFUL)
		{
			if (isLoggedIn == true)
			{
				UpdateTopButtonGroupType( MenuMain.TopButtonGroupType.GP_CONNECTED );
			}
			else
			{
				UpdateTopButtonGroupType( MenuMain.TopButtonGroupType.GP_DISCONNECTED );
			}
		}
	}

	public void OnAboutPressed()
	{
		UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_ABOUT, null, true);
	}

	public void OnOptionPressed()
	{
		UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_OPTION, null, true);
	}

	public void OnShopPressed()
	{
        Debug.Log("Go to shop!");
        UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_SHOP, null, true );
    }
		
	public void SetEnabledMainButtons(bool isEnable)
    {
		buttonsContainer.SetActive(isEnable);
	}

    public override void OnBackPressed()
    {
        // Back is ignored until the gacha tutorial is finished.
        if (!Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            return;
        }
        
		var popup = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG, null) as DialogPopup;
		popup.SetContent( PopupScene.PopupType.POPUP_QUESTION, Localization.Instance.GetString("QUIT_POP_UP_TITLE"), Localization.Instance.GetString("QUIT_POP_UP_DES"), false );

		popup.SetAction(QuitGame, null, null);
    }

    void QuitGame()
    {
		StartCoroutine(QuitGameDelay());
    }

	IEnumerator QuitGameDelay()
	{
        
        PushNotificationMgr.Instance.RegisterLocalPushNotifications();
        
		// For finishing register notification duty.
		yield return null;
		Application.Quit();
	}

    /// <summary>
    /// Unregisters itself on its first call, whatever the location, and changes nothing else.
    /// </summary>
    void EnableAdsButton( string location, bool isAvailable )
    {
        LoopWrapper.Instance.UnRegisterIVAdsAvailableCallback( EnableAdsButton );
    }

    void CheckAdsAvailable()
    {
        // When an ad is already available nothing happens.
        if (LoopWrapper.Instance.IsIVAdsAvailable(IVlocation ) == false)
        {
            LoopWrapper.Instance.RegisterIVAdsAvailableCallback( EnableAdsButton );
            LoopWrapper.Instance.TriggerPointcut( IVlocation );
            return;
        }
        else
        {
        }
    }

    void CheckPendingReward()
    {
        if (UIManager.Instance.IsInTransition())
        {
            return;
        }

        // A reward shows only with a positive amount; the gold goes into the inventory through the
        // delegate passed to PushPopup, not here.
        LoopWrapper.RewardInfo rewardInfo = LoopWrapper.Instance.GetPendingReward();
        if (rewardInfo != null && rewardInfo.amount > 0)
        {
            ShowRewardPopup(rewardInfo.amount);
        }
    }

    void ShowRewardPopup(int gold)
    {
        DialogPopup dialog = (DialogPopup)UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG, delegate
        {
            ProfileMgr.Instance.Inventory.PutGoldToInventory(gold, true, true);
        });

        string description = string.Format(Localization.Instance.GetString("MIG_R_DES"), gold);

        dialog.SetContent(PopupScene.PopupType.POPUP_OK, Localization.Instance.GetString("MIG_R_TITLE"), description, false);
    }

	public void OnCoinAdsPressed()
	{
        UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_GACHA, null, true);
    }

    public void OnLimitedAdsPressed()
    {
        Debug.Log("OnLimitedAdsPressed");
    }

    public void OnLeaderboardPressed()
    {
		// Leaderboard, achievements and IGP all run through UIManager's online gate.
		UIManager.Instance.DoOnlineAction(Singleton<GameServiceMgr>.Instance.ShowLeaderboard);
    }

    public void OnAchievementPressed()
	{
		UIManager.Instance.DoOnlineAction(Singleton<GameServiceMgr>.Instance.ShowAchievement);

		TrackingMgr.Instance.SendTrackingVisitScreen(TrackingEvents.TRACKING_SCREEN.TRACKING_SCREEN_MAIN_MENU,
													 TrackingEvents.TRACKING_SCREEN.TRACKING_SCREEN_ACHIEVEMENT);
    }
	
	public void OnIGPButtonPressed()
	{
        UIManager.Instance.DoOnlineAction(Singleton<GameServiceMgr>.Instance.ShowIGP);
    }

    public void OnGachaPressed()
    {
        // The delegate is invoked at once, so this acts like a direct PushMenu.
        Action goGacha = delegate ()
        {
            UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_GACHA, null, true);
        };
        goGacha();
    }

    public void OnHelpPressed()
    {
        UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_HELP);
    }

    public override MenuScene.MenuType GetMenuType()
	{
		return MenuType.MENU_MAIN;
	}
}
