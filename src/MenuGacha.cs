/*
 * Gacha menu. In CHOOSE_GACHA the player spins by paying gold, by watching a rewarded ad or,
 * during the gacha tutorial, with a free roll. SetSpinData then draws a reward from GachaShopMgr,
 * drives the spin animator with type and rarity triggers, fills the result text and switches to
 * SPIN, where only collect and skip are usable. Collect moves the reward into the inventory and
 * pops the menu. An auto-spin set by SetAutoSpinGacha skips CHOOSE_GACHA and spins the given type
 * when the menu opens, while tutorial progress removes buttons, blocks back and sends UI events.
 */
using BaseCallback;
using LoopFramework;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuGacha : MenuScene
{
    private enum State
    {
        NONE,
        CHOOSE_GACHA,
        SPIN
    }

    /// <summary>
    /// Starts at NONE so the first SetState(CHOOSE_GACHA) is not skipped by SetState's same-state
    /// guard.
    /// </summary>
    private State m_state = State.NONE;
    private bool m_isAutoSpin = false;
    private GachaShopMgr.GachaType m_AutoSpinGachaType;
    /// <summary>
    /// The enum member's name lowercased, e.g. ENTER_SECTION_MAIN_MENU_GACHA becomes
    /// enter_section_main_menu_gacha; every ads query here uses this string.
    /// </summary>
    private string IVlocation = AdsLocation.ENTER_SECTION_MAIN_MENU_GACHA.ToString().ToLower();

    [SerializeField]
    public Animator m_spinAnimator;

    [SerializeField]
    public Image resultImage;

    [SerializeField]
    public Image shadowResultImage;

    [SerializeField]
    public Text resultText;

    [SerializeField]
    public Button collectButton;

    [SerializeField]
    public Button freeGachaButton;

    [SerializeField]
    public CustomButton watchAdsButton;
    [SerializeField]
    public CustomButton payCoinsButton;
    [SerializeField]
    public Text payCoinText;
    [SerializeField]
    public Button skipButton;
    [SerializeField]
    public GameObject SoftCurrencyIcon;
    

    /// <summary>
    /// Kept so OnSkipPressed can stop the spin sound early.
    /// </summary>
    private AudioSource m_spinAudio;

    public override void OnCreateMenu()
    {
        base.OnCreateMenu();
        
        // Reads m_isAutoSpin, so the top bar is hidden only if SetAutoSpinGacha ran before the
        // menu was created.
        UIManager.Instance.GetHUD().SetInventoryInfoShowType(m_isAutoSpin == true ? HUDMgr.TopBarType.NONE : HUDMgr.TopBarType.INVENTORY_GOLD);
        string payText = Localization.Instance.GetString("GACHA_SC");
        // The localized GACHA_SC string is used as a format string with the gold price as {0}.
        payText = string.Format(payText,GachaShopMgr.Instance.GachaPrice);
        payCoinText.text = payText;

        GachaShopMgr.Instance.UpdateGachaConfig();

        // Between the basic and the gacha tutorials both paid buttons are removed, and the free
        // button, labeled with the gold price, stays hidden until the tutorial popup is confirmed.
        if (Game.Instance.IsFinishTutorial(Game.TutorialStep.BASIC_TUTORIAL) && !Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            UIManager.Instance.NotifyUIEvent("opengachamenu");
            UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.INVENTORY_GOLD);
            //close ADS button
            Destroy(watchAdsButton.gameObject);
            Destroy(payCoinsButton.gameObject);
            //change free gacha button to normal
            freeGachaButton.transform.Find("txt_PayCoins").GetComponent<Text>().text = GachaShopMgr.Instance.GachaPrice.ToString();
            freeGachaButton.gameObject.SetActive(false);
        }
        else if (!Game.Instance.HasADS)
        {
            // Without ads only the ad button is removed; Unity objects compare equal to null once
            // destroyed, which the watchAdsButton and payCoinsButton null checks below rely on.
            Destroy(watchAdsButton.gameObject);
        }
        // Hidden until SetSpinData rolls a GOLD reward.
        SoftCurrencyIcon.SetActive(false);
    }

    public override void OnStartOpenMenu()
    {
        base.OnStartOpenMenu();
        // Game camera rendering stops while the menu is open and resumes in OnStartCloseMenu.
        GameCamera.Instance.StopRender();
        if (m_isAutoSpin)
        {
            SetSpinData(m_AutoSpinGachaType);
        }
        else
        {
            SetState(State.CHOOSE_GACHA);
        }
    }

    public override void OnFinishOpenMenu()
    {
        base.OnFinishOpenMenu();
        if (Game.Instance.IsFinishTutorial(Game.TutorialStep.BASIC_TUTORIAL) && !Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            // Only between the basic and gacha tutorials, matching the branch in OnCreateMenu that
            // hid the free button.
            StartCoroutine(StartOpenTutorialPopup());
        }
    }

    private IEnumerator StartOpenTutorialPopup()
    {
        // Waits frame by frame until the UI transition ends, so the popup is not pushed
        // mid-transition.
        while (UIManager.Instance.IsInTransition())
        {
            yield return null;
        }
        DialogPopup popupReason = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG) as DialogPopup;
        popupReason.SetContent(PopupScene.PopupType.POPUP_OK, Localization.Instance.GetString("GACHA_TUTO_POP_UP_Title"), Localization.Instance.GetString("GACHA_TUTO_POP_UP"), false);
        // Confirming the popup raises closePopupInstruction and reveals the free roll button.
        popupReason.SetAction(null, null, () =>
        {
            UIManager.Instance.NotifyUIEvent("closePopupInstruction");
            freeGachaButton.gameObject.SetActive(true);
        });

    }

    public override void OnStartCloseMenu()
    {
        base.OnStartCloseMenu();
        GameCamera.Instance.ActiveRender();
    }

    public void SetSpinData(GachaShopMgr.GachaType gachaType)
    {
        // A null reward leaves everything untouched: no gold is spent and the state stays as it
        // was.
        GachaShopMgr.GachaReward rewardItem = GachaShopMgr.Instance.GetGachaItem(gachaType);
        { 
            if (rewardItem != null)
            {
                if (gachaType == GachaShopMgr.GachaType.GachaCoins)
                {
                    // Gold is taken only for the paid type, and the BUY_GACHA record is added only
                    // when SpendGold reports success.
                    bool success = ProfileMgr.Instance.Inventory.SpendGold(GachaShopMgr.Instance.GachaPrice);
                    if (success)
                    {
                        Singleton<RunRecord>.Instance.Add(RecordElement.BUY_GACHA, 1);
                    }
                }
                shadowResultImage.sprite = rewardItem.icon;
                shadowResultImage.preserveAspect = true;
                resultImage.sprite = rewardItem.icon;
                resultImage.preserveAspect = true;
                string spinParam;
                // The animator gets one type trigger and one rarity trigger; any type other than
                // FLOWER or THEME, GOLD included, uses SpinToSeed, and any rarity other than RARE
                // or EPIC uses Common.
                if (rewardItem.type == GlobalDefine.ItemType.FLOWER)
                {
                    spinParam = "SpinToFlower";
                }
                else if (rewardItem.type == GlobalDefine.ItemType.THEME)
                {
                    spinParam = "SpinToTheme";
                }
                else
                {
                    spinParam = "SpinToSeed";
                }
                string raritParam;
                if (rewardItem.rarity == GlobalDefine.Rarity.RARE)
                {
                    raritParam = "Rare";
                }
                else if (rewardItem.rarity == GlobalDefine.Rarity.EPIC)
                {
                    raritParam = "Epic";
                }
                else
                {
                    raritParam = "Common";
                }
                // Auto-spins jump straight to the AutoStartSpin state; manual spins raise
                // IsManualStartSpin, which OnCollectButtonPressed clears.
                if (m_isAutoSpin)
                {
                    m_spinAnimator.Play("AutoStartSpin");
                }
                else
                {
                    m_spinAnimator.SetBool("IsManualStartSpin", true);
                }

                // Clearing both triggers first drops any left over from an earlier spin before the
                // new pair is set.
                m_spinAnimator.ResetTrigger(spinParam);
                m_spinAnimator.ResetTrigger(raritParam);
                m_spinAnimator.SetTrigger(spinParam);
                m_spinAnimator.SetTrigger(raritParam);
                m_spinAudio = SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.GACHA_START);

                // Fallback text for types not handled below, built from amount, rarity name and
                // type name; FLOWER shows the item name, while THEME and GOLD use localized
                // formats.
                string resultTextString = rewardItem.amount.ToString() + " " + rewardItem.rarity.ToString() + " " + rewardItem.type.ToString();
                string localizeRarity = GetLocalizeForRality(rewardItem.rarity);
                switch (rewardItem.type)
                {
                    case GlobalDefine.ItemType.FLOWER:
                        resultTextString = rewardItem.name;
                        break;

                    case GlobalDefine.ItemType.THEME:
                        resultTextString = string.Format(Localization.Instance.GetString("GACHA_RESULT_THEME"), rewardItem.amount, localizeRarity);
                        break;

                    case GlobalDefine.ItemType.GOLD:
                        resultTextString = string.Format(Localization.Instance.GetString("GACHA_RESULT_BUDS"), rewardItem.amount);
                        SoftCurrencyIcon.SetActive(true);
                        break;
                }

                resultText.text = resultTextString;
                // The first child of resultText holds one child per rarity, indexed by the
                // rarity's integer value. Every child except the one for this rarity is destroyed,
                // and all of them for GOLD; e.g. rarity value 1 with three children keeps only
                // child 1. Destroy is deferred to the end of the frame, so childCount and the
                // indices stay stable during the loop.
                var rarityText = resultText.transform.GetChild(0);
                for (int i = 0; i < rarityText.childCount; i++)
                {
                    if ((int)rewardItem.rarity != i || rewardItem.type == GlobalDefine.ItemType.GOLD)
                    {
                        Destroy(rarityText.GetChild(i).gameObject);
                    }
                }

                SetState(State.SPIN);
            }
        }
    }

    public override void Update()
    {
        base.Update();
        // Sent every frame while the gacha tutorial is unfinished and the collect button is
        // active.
        if(!Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL) && collectButton.gameObject.activeSelf)
        {
            UIManager.Instance.NotifyUIEvent("claimbuttonappear");
        }
    }

    private void SetState(State state)
    {
        // Same-state calls are ignored, so re-entering CHOOSE_GACHA does not reset the buttons.
        if (m_state == state)
        {
            return;
        }
        if (state == State.CHOOSE_GACHA)
        {
            collectButton.interactable = false;
            // The ad button starts disabled and is enabled by CheckAdsAvailable, either directly
            // or through the availability callback.
            if (Game.Instance.HasADS)
            {
                if (watchAdsButton != null)
                {
                    watchAdsButton.SetInteractable(false);
                }
                CheckAdsAvailable();
            }
            if (payCoinsButton != null)
            {
                // Example: a price of 100 with 80 gold disables paying; so does IsGachable
                // returning false.
                payCoinsButton.SetInteractable(GachaShopMgr.Instance.GachaPrice <= ProfileMgr.Instance.Inventory.TotalGold && GachaShopMgr.Instance.IsGachable());
            }
            skipButton.interactable = false;
        }
        else if (state == State.SPIN)
        {
            // In SPIN only collect and skip are usable; every way to start another spin is
            // disabled.
            freeGachaButton.interactable = false;

            UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.INVENTORY_GOLD);
            if (watchAdsButton != null)
            {
                watchAdsButton.SetInteractable(false);
            }
            if (payCoinsButton != null)
            {
                payCoinsButton.SetInteractable(false);
            }
            collectButton.interactable = true;
            skipButton.interactable = true;
        }
        m_state = state;
    }

    public void OnCollectButtonPressed()
    {
        ProfileMgr.Instance.Inventory.PutRewardToInventory();
        UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.MENU);
        // Clears whichever start bool this spin mode uses before firing Collect.
        m_spinAnimator.SetBool(m_isAutoSpin ? "IsAutoStartSpin" : "IsManualStartSpin", false);
        m_spinAnimator.SetTrigger("Collect");
        if (!Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            UIManager.Instance.NotifyUIEvent("getreward");
        }

        //pop
        UIManager.Instance.PopMenu();
    }

    private void EnableAdsButton(string location, bool isAvailable)
    {
        // Before the gacha tutorial ends, notifications are ignored and the ad button stays
        // disabled.
        if(!Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            return;
        }
        // A one-shot registration: it is removed on the first notification for this location.
        if (location == IVlocation)
        {
            Singleton<LoopWrapper>.Instance.UnRegisterIVAdsAvailableCallback(EnableAdsButton);
            if (watchAdsButton != null)
            {
                // Available ads alone are not enough: IsGachable must also hold.
                watchAdsButton.SetInteractable(isAvailable && GachaShopMgr.Instance.IsGachable());
            }
        }
    }

    private void CheckAdsAvailable()
    {
        // Registers for the next availability notice and asks LoopWrapper to load the ad at
        // IVlocation; when it is already available the button is enabled now, subject to
        // IsGachable.
        if (!Singleton<LoopWrapper>.Instance.IsIVAdsAvailable(IVlocation))
        {
            Singleton<LoopWrapper>.Instance.RegisterIVAdsAvailableCallback(EnableAdsButton);
            Singleton<LoopWrapper>.Instance.TriggerPointcut(IVlocation);
        }
        else
        {
            if (watchAdsButton != null)
            {
                watchAdsButton.SetInteractable(GachaShopMgr.Instance.IsGachable());
            }
        }
    }

    public void OnWatchAdsButtonPressed()
    {
        UIManager.Instance.DoOnlineAction(() =>
        {
            // Availability is checked again inside the online action, since it may have changed
            // after the button was enabled.
            if (Singleton<LoopWrapper>.Instance.IsIVAdsAvailable(IVlocation))
            {
                if (watchAdsButton != null)
                {
                    watchAdsButton.SetInteractable(false);
                }
                UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_ADS_LOADING);
                LoopWrapper.AdsIvPointcutRequest request = new LoopWrapper.AdsIvPointcutRequest(IVlocation, false);
                // A successful reward starts a spin of the ad gacha type; finish and error both
                // call PopMenu after the loading popup and recheck availability for the next spin.
                request.onIncentivizedAdReward = ((bool res, string rewardName, int amount, string localtion) =>
                {
                    if (res)
                    {
                        SetSpinData(GachaShopMgr.GachaType.GachaIV);
                    }
                });
                request.onAdFinished = (isWaitingForDelivery) =>
                {
                    UIManager.Instance.PopMenu();
                    CheckAdsAvailable();
                };
                request.onAdError = () =>
                {
                    UIManager.Instance.PopMenu();
                    CheckAdsAvailable();
                };
                Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
            }
        });
    }

    public void OnSkipPressed()
    {
        if (m_spinAudio != null)
        {
            m_spinAudio.Stop();
        }
        // Only the sound and animation are cut short; the state stays SPIN until collect.
        m_spinAnimator.Play("BeginReveal");
    }

    public void OnPayToSpinPressed()
    {
        SetSpinData(GachaShopMgr.GachaType.GachaCoins);
    }

    public void OnFreeGachaRoll()
    {
        freeGachaButton.gameObject.SetActive(false);
        // The tutorial roll spends the gold price here, then spins the tutorial gacha type, whose
        // SetSpinData path does not charge again.
        ProfileMgr.Instance.Inventory.SpendGold(GachaShopMgr.Instance.GachaPrice);
        SetSpinData(GachaShopMgr.GachaType.GachaTutorial);
        UIManager.Instance.NotifyUIEvent("rollgacha");
    }

    public void SetAutoSpinGacha(GachaShopMgr.GachaType type)
    {
        // Both fields are read by OnStartOpenMenu, so a menu that has not opened yet spins once it
        // opens.
        m_isAutoSpin = true;
        m_AutoSpinGachaType = type;
        // A menu without an open animation has already opened when the caller sets this: spin now.
        if (m_state == State.CHOOSE_GACHA)
        {
            SetSpinData(type);
        }
    }

    private string GetLocalizeForRality(GlobalDefine.Rarity type)
    {
        switch(type)
        {
            case GlobalDefine.Rarity.COMMON:
                return Localization.Instance.GetString("GACHA_COMMON");
            case GlobalDefine.Rarity.EPIC:
                return Localization.Instance.GetString("GACHA_EPIC");
            case GlobalDefine.Rarity.RARE:
                return Localization.Instance.GetString("GACHA_RARE");
        }
        // Any other rarity yields an empty string for the THEME result format.
        return string.Empty;
    }

    public override void OnBackPressed()
    {
        // Back is refused during a spin and until the gacha tutorial is done.
        if(m_state == State.SPIN || !Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            LoopFramework.Utility.ShowCannotGoBack();
            return;
        }
        UIManager.Instance.PopMenu();
    }

    public void GachaAdsDisableReason()
    {
        if(!Game.Instance.IsFinishTutorial(Game.TutorialStep.GACHA_TUTORIAL))
        {
            return;
        }
        UIManager.Instance.DoOnlineAction(() =>
        {
            string title = string.Empty;
            string content = string.Empty;
            // A missing ad takes precedence over everything being unlocked; if neither holds,
            // content stays empty and no popup opens.
            if (!Singleton<LoopWrapper>.Instance.IsIVAdsAvailable(IVlocation))
            {
                title = Localization.Instance.GetString("GACHA_NO_ADS_TITLE");
                content = Localization.Instance.GetString("GACHA_NO_ADS");
            }
            else if (!GachaShopMgr.Instance.IsGachable())
            {
                title = Localization.Instance.GetString("GACHA_ALL_ITEM_UNLOCKED_TITLE");
                content = Localization.Instance.GetString("GACHA_ALL_ITEM_UNLOCKED");
            }
            if (!string.IsNullOrEmpty(content))
            {
                DialogPopup popupReason = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG) as DialogPopup;
                if (popupReason != null)
                    popupReason.SetContent(PopupScene.PopupType.POPUP_OK, title, content, false);
            }

        });
    }

    public void GachaCoinDisableReason()
    {
        string title = string.Empty;
        string content = string.Empty;
        // Lack of gold takes precedence; e.g. 50 gold against a price of 100 shows the not-enough
        // message even when nothing is left to roll.
        if (ProfileMgr.Instance.Inventory.TotalGold < GachaShopMgr.Instance.GachaPrice)
        {
            title = Localization.Instance.GetString("GACHA_NOT_ENOUGH_SC_TITLE");
            content = Localization.Instance.GetString("GACHA_NOT_ENOUGH_SC");
        }
        else if (!GachaShopMgr.Instance.IsGachable())
        {
            title = Localization.Instance.GetString("GACHA_ALL_ITEM_UNLOCKED_TITLE");
            content = Localization.Instance.GetString("GACHA_ALL_ITEM_UNLOCKED");
        }
        if (!string.IsNullOrEmpty(content))
        {
            DialogPopup popupReason = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG) as DialogPopup;
            if (popupReason != null)
                popupReason.SetContent(PopupScene.PopupType.POPUP_OK, title, content, false);
        }
    }
}
