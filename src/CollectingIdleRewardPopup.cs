using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pushed by Game.CheckIdleReward when fireflies gathered gold while the game was closed.
/// </summary>
class CollectingIdleRewardPopup : PopupScene
{
    public Text goldText;

    public override PopupType GetPopupType()
    {
        return PopupType.POPUP_COLLECTING_IDLE_REWARD;
    }

    public override void OnCreateMenu()
    {
        base.OnCreateMenu();
        goldText.text = ProfileMgr.Instance.IdleReward.CalculateCurrentIdleReward().ToString();
    }

    /// <summary>
    /// Moves the stacked gold to the inventory, then closes. Backing out leaves the gold stacked
    /// for a later collection.
    /// </summary>
    public void OnCollectPressed()
    {
        ProfileMgr.Instance.IdleReward.PutIdleRewardToInventory();
        UIManager.Instance.PopMenu();
    }
}
