/*
 * Drives the end-of-run screen in two modes. One is a revive offer, paid with an ad or with gold
 * under a countdown that skips on expiry. The other is a result screen with replay, back, gacha
 * and a share screenshot that appears later. SetState picks a ContentElement bit mask and shows
 * each ContentElementObjs entry whose bit is set. Update tracks the countdown, the screenshot and
 * the fail line, and buttons pass their outcome to Game in pop callbacks.
 */
using System;
using UnityEngine;
using LoopFramework;
using UnityEngine.UI;
using System.Collections;
using System.Text;

public class MenuEndScreen : MenuScene
{
    public RawImage Screenshot;
    public Image loadingCircle;
    public Image reviveGoldLoadingCircle;
    public GameObject[] adsStatus;
    public GameObject ScoreLayout;
    public Text RemainScore;
    public Text RemainText;
    public Text RevivePriceText;

    /// <summary>
    /// Bit n of a value maps to ContentElementObjs[n], so that array must follow this bit order;
    /// e.g. PAY_TO_REVIVE 0x080 is index 7.
    /// </summary>
    [System.Flags]
    enum ContentElement
    {
        FAILEDLINE   = 0x001,
        ADS          = 0x002,
        SKIP         = 0x004,
        REPLAY       = 0x008,
        SHARE        = 0x010,
        BACK         = 0x020,
        GACHA        = 0x040,
        PAY_TO_REVIVE= 0x080,
        SCORE        = 0x100,

        /// <summary>
        /// Composite states: REVIVE 0x007 shows indices 0 to 2, REVIVE_WITH_GOLD 0x085 shows 0, 2
        /// and 7, RESULT 0x069 shows 0, 3, 5 and 6, and IN_TUTORIAL 0x009 shows 0 and 3.
        /// </summary>
        REVIVE          = (FAILEDLINE | ADS | SKIP),
        REVIVE_WITH_GOLD = (FAILEDLINE | PAY_TO_REVIVE | SKIP),
        RESULT          = (FAILEDLINE | REPLAY | BACK | GACHA),
        IN_TUTORIAL     = (FAILEDLINE | REPLAY),
    }

    public GameObject[] ContentElementObjs;
    public RectTransform RectTransformFailedLine;
    public IVAdsButton adsButton;
    public CustomButton gachaButton;
    public Text gachaText;

    /// <summary>
    /// Seconds left on the revive countdown: 0 means idle, and a negative value signals expiry to
    /// Update.
    /// </summary>
    float countdownTimer;
    bool waitForScreenShot;
    int state;
    RedLineData data;

    public MenuEndScreen()
    {
    }

    public void SetState(bool canRevive)
    {
        // Cancels any countdown left over from an earlier call before the new state is chosen.
        countdownTimer = 0;

        UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.END_SCREEN);
        if (canRevive)
        {
            if (Game.Instance.HasADS)
            {
                state = (int)ContentElement.REVIVE;
                adsButton.SetCallback(Revive);
            }
            else
            {
                state = (int)ContentElement.REVIVE_WITH_GOLD;
                StartCountdownReviveGold();
                RevivePriceText.text = Game.Instance.RevivePrice.ToString();
            }
            UpdateRemainScore();
        }
        else
        {
            if (!Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
            {
                state = (int)ContentElement.IN_TUTORIAL;
                if(Game.Instance.IsFinishTutorial(Game.TutorialStep.BASIC_TUTORIAL))
                {
                    // This branch runs only before the gacha tutorial is finished, so
                    // CheckGachaButton hides the gacha button here.
                    CheckGachaButton();
                    StartCoroutine(StartOpenRecommandPopup());
                }
            }
            else
            {
                state = (int)ContentElement.RESULT;
                waitForScreenShot = true;
                // Index 4 is the SHARE slot. RESULT lacks that bit as well, and Update turns the
                // slot on once the screenshot exists.
                ContentElementObjs[4].SetActive(false);
                LocationTrigger.Fire(AdsLocation.ENTER_SECTION_RESULTS);
                // ShowIVOnResult is set to true by Revive, so an interstitial plays on the result
                // screen that follows a revive.
                if (DropManager.Instance.ShowIVOnResult)
                {
                    adsButton.SetCallback(null);
                    adsButton.PlayIVAds();
                }
                Singleton<GameSaveMgr>.Instance.Save();
            }
        }

        for (int i = 0; i < ContentElementObjs.Length; ++i)
        {
            // Shifts state right by i and tests the low bit; e.g. REVIVE 0x007 with i = 1 gives
            // 0x003, whose low bit shows the ADS object. Entries past index 8 are always hidden
            // because no flag reaches them.
            ContentElementObjs[i].SetActive(((state >> i) & 0x1) == 0x1);
        }
        if(state == (int)ContentElement.RESULT)
        {
            CheckGachaButton();
        }
        
        // failed line
        if (canRevive)
        {
            RectTransformFailedLine.gameObject.SetActive(true);
        }
        else
        {
            RectTransformFailedLine.gameObject.SetActive(false);
            Game.Instance.WaterIndi.HideWhiteLayer();
        }
    }

    public override void OnStartOpenMenu()
    {
        base.OnStartOpenMenu();
        // Re-runs the gold and gacha check each time the result screen starts opening, so the
        // button matches the inventory at that moment.
        if (state == (int)ContentElement.RESULT)
        {
            UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.END_SCREEN);
            CheckGachaButton();
        }
    }

    void CheckGachaButton()
    {
        bool isEnoughGold = ProfileMgr.Instance.Inventory.TotalGold >= GachaShopMgr.Instance.GachaPrice;
        string locationGacha = LocationTrigger.GetLocationString(AdsLocation.ENTER_SECTION_MAIN_MENU_GACHA);
        // The button shows only after the gacha tutorial, when the shop is gachable, and when the
        // player can pay either with gold or through an interstitial at the main-menu gacha
        // location.
        bool canGacha = Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL) &&
            GachaShopMgr.Instance.IsGachable() &&
            (isEnoughGold || Singleton<LoopWrapper>.Instance.IsIVAdsAvailable(locationGacha));
        gachaButton.gameObject.SetActive(canGacha);
        gachaText.text = isEnoughGold ? Localization.Instance.GetString("UI_RE_SPIN_NOW") : Localization.Instance.GetString("UI_RE_MORE_BUDS");
    }

    void Revive()
    {
        DropManager.Instance.ShowIVOnResult = true;
        // The revive runs in the pop callback, after the menu has closed, with the top bar hidden.
        UIManager.Instance.PopMenu(() =>
        {
            UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.NONE);
            Game.Instance.ReviveResult(true);
        });
    }

    public void OnPayToRevivePressed()
    {
        // Gold is spent before the pop, and the top bar then switches to the gold view.
        ProfileMgr.Instance.Inventory.SpendGold(Game.Instance.RevivePrice);
        UIManager.Instance.PopMenu(() =>
        {
            UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.INVENTORY_GOLD);
            Game.Instance.ReviveResult(true);
        });
    }

    public void StartCountdown()
    {
        countdownTimer = 3;
        loadingCircle.gameObject.SetActive(true);
        adsStatus[0].SetActive(true);
        adsStatus[1].SetActive(false);
    }

    public void StartCountdownReviveGold()
    {
        countdownTimer = 3;
        // Points loadingCircle at the gold circle so Update drains that one; the field keeps this
        // reference afterwards.
        loadingCircle = reviveGoldLoadingCircle;
        loadingCircle.gameObject.SetActive(true);
    }

    public override MenuType GetMenuType() { return MenuType.MENU_ENDSCREEN; }
    
    public void OnSharePressed()
    {
        string fileName = GameCamera.Instance.SaveScreenShotToFile();
        string link = Singleton<LoopWrapper>.Instance.GetLoopConfig().shareLink;
        string gameName = Localization.Instance.GetString("ABOUT_GAME_NAME");
        string content = Localization.Instance.GetString("RS_SHARE_01");
        string subject = string.Empty;
        content = string.Format(content, (int)ProfileMgr.Instance.ScoreRecorder.Score);
        NativeShare.Share(content, fileName, link, gameName, "image/*", true, subject);
        Singleton<TrackingMgr>.Instance.SendTrackingVisitScreen(
            TrackingEvents.TRACKING_SCREEN.TRACKING_SCREEN_RESULT,
            TrackingEvents.TRACKING_SCREEN.TRACKING_SCREEN_SHARE);
    }

    public void OnSkipPressed()
    {
        UIManager.Instance.PopMenu(() =>
        {
            Game.Instance.ReviveResult(false);
        });
    }

    IEnumerator StartOpenRecommandPopup()
    {
        while (UIManager.Instance.IsInTransition())
            yield return null;
        // Grants gold equal to one gacha price through the reward box; PutRewardToInventory in the
        // OK callback moves it into the inventory before returning to the main menu.
        ProfileMgr.Instance.Inventory.PutGoldToRewardBox(GachaShopMgr.Instance.GachaPrice);
        Singleton<TrackingMgr>.Instance.SendTrackingIncome(TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_TUTORIAL_GIFT,
                    0,
                    0,
                    0,
                    0, 0, (int)   ProfileMgr.Instance.ScoreRecorder.GetHighScore(),
            GachaShopMgr.Instance.GachaPrice);
        UIManager.Instance.ShowOKPopup(Localization.Instance.GetString("GACHA_AP_TUTO_POP_UP_Title"),
            string.Format(Localization.Instance.GetString("GACHA_AP_TUTO_POP_UP"), GachaShopMgr.Instance.GachaPrice.ToString()), () =>
            {
                ProfileMgr.Instance.Inventory.PutRewardToInventory();
                BackToMainMenu();
            });
    }

    public void OnReplayPressed()
	{
		Game.Instance.SendTrackingEndGame(TrackingEvents.TRACKING_RESULT_PARAM.TRACKING_RESULT_PARAM_RESTART_LEVEL);
        UIManager.Instance.PopMenu(() =>
        {
            if (Game.Instance.IsFinishTutorial(Game.TutorialStep.BASIC_TUTORIAL))
                UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.ACTION_PHASE);
            else
                UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.NONE);
            Game.Instance.GameCamera.SetCameraGamePlayStartPosition();
            Game.Instance.ResetNewGame();
        });
    }

    public override void OnBackPressed()
    {
        // Only the ad revive state treats Back as a skip; REVIVE_WITH_GOLD, RESULT and IN_TUTORIAL
        // all go back to the main menu.
        if (state == (int)ContentElement.REVIVE)
        {
            OnSkipPressed();
            return;
        }
        else
        {
            BackToMainMenu();
        }
    }

    void BackToMainMenu()
    {
        Game.Instance.SendTrackingEndGame(TrackingEvents.TRACKING_RESULT_PARAM.TRACKING_RESULT_PARAM_BACK_TO_MAIN_MENU_YES);
        Game.Instance.ResetOnlyTree();
        UIManager.Instance.PopAllMenu(() =>
        {
            UIManager.Instance.PushMenu(MenuType.MENU_MAIN, Game.Instance.DoWorkWhenBackToMainMenu, true);
        });
        Game.Instance.HideEndScreen();
        Game.Instance.OnLateReplay();
        LocationTrigger.Fire(AdsLocation.EXIT_SECTION_RESULTS);
    }

    public void OnGachaPressed()
    {
        UIManager.Instance.PushMenu(MenuType.MENU_GACHA);
    }
    
    void UpdateFailedLine()
    {
        if (RectTransformFailedLine.gameObject.activeSelf)
        {
            Game.Instance.TreeGenerator.CurrentTrunk.GetFailLinePos(out data);
            Vector3 linePos = data.Position;
            linePos.y += 0.025f;
            Vector3 screenPos = Game.Instance.GameCamera.GetCamera().WorldToScreenPoint(linePos);
            Vector3 uiPos = UIManager.Instance.UICamera.ScreenToWorldPoint(screenPos);
            RectTransformFailedLine.position = uiPos;
            RectTransformFailedLine.rotation = Quaternion.Euler(0, 0, data.Rotation) ;
        }
    }

    void UpdateRemainScore()
    {
        int currentScore = (int)(ProfileMgr.Instance.ScoreRecorder.Score);
        int highestScore = (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore();
        // The gap shows only when the score is below the high score; e.g. a score of 120 against
        // 150 gives "30m". Otherwise ScoreLayout is left as it was.
        if(currentScore < highestScore)
        {
            RemainScore.text = (highestScore-currentScore).ToString() + 'm';
            RemainText.text = Localization.Instance.GetString("RE_MISS");
            ScoreLayout.SetActive(true);
        }
    }

    public override void Update()
    {
        UpdateFailedLine();

        if (countdownTimer > 0)
        {
            countdownTimer -= Time.deltaTime;
            // The fill runs from 1 down to 0 over three seconds; e.g. 1.5 s left gives 0.5.
            loadingCircle.fillAmount = countdownTimer / 3.0f;
        }
        else if (countdownTimer < 0)
        {
            // Expiry is handled once: the timer is pinned back to 0, and the skip fires only while
            // this menu is on top.
            countdownTimer = 0;
            if (UIManager.Instance.GetTopMenuType() == GetMenuType())	
                OnSkipPressed();
        }

        // The share slot stays hidden until GameCamera has a screenshot, which is then assigned
        // once.
        if (waitForScreenShot && Game.Instance.GameCamera.ScreenShot != null)
        {
            ContentElementObjs[4].SetActive(true);
            Screenshot.texture = Game.Instance.GameCamera.ScreenShot;
            waitForScreenShot = false;
        }
    }
}
