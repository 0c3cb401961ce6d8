/*
 * The rate-game popup. Going back saves and tracks a "later" answer. Confirming records that the
 * game was rated, opens the store review, saves, closes the popup and tracks the redirect.
 */
using UnityEngine;

class RateGamePopup : PopupScene
{
    public override PopupType GetPopupType()
    {
        return PopupType.POPUP_RATEGAME;
    }

    /// <summary>
    /// The empty override keeps MenuScene's OnCreateMenu from running for this popup.
    /// </summary>
    public override void OnCreateMenu()
    {

    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();

        GameSaveMgr.Instance.Save();
        TrackingMgr.Instance.SendTrackingRateGame(TrackingEvents.TRACKING_RATE_OPTIONS.TRACKING_RATE_OPTIONS_LATER_);
    }

    public void OnConfirmPressed()
    {
        // The flag is set before Save so the rated state is written to disk.
        GameSaveMgr.Instance.AlreadyRateGame = true;
        LoopFramework.LoopWrapper.Instance.ShowGameReview(true);

        GameSaveMgr.Instance.Save();

        UIManager.Instance.PopMenu();
        TrackingMgr.Instance.SendTrackingRateGame(TrackingEvents.TRACKING_RATE_OPTIONS.TRACKING_RATE_OPTIONS_YES_REDIRECTED_TO_SHOP);
    }

    public void OnToggleChange(bool isOn)
    {
        SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.CLICK_BUTTON);
    }

}
