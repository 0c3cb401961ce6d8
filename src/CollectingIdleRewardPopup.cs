using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pushed by Game.CheckIdleReward when fireflies gathered gold while the game was closed.
/// </summary>
class CollectingIdleRewardPopup : PopupScene
{
    public Text goldText;
    public Button collectButton;

    public override PopupType GetPopupType()
    {
        return PopupType.POPUP_COLLECTING_IDLE_REWARD;
    }

    public override void Awake()
    {
        base.Awake();
        collectButton.onClick.AddListener(OnCollectPressed);
    }

    public override void OnCreateMenu()
    {
        base.OnCreateMenu();
        goldText.text = ProfileMgr.Instance.IdleReward.CalculateCurrentIdleReward().ToString();
    }

    /// <summary>
    /// Backing out leaves the gold stacked for a later collection.
    /// </summary>
    public void OnCollectPressed()
    {
        ProfileMgr.Instance.IdleReward.PutIdleRewardToInventory();
        UIManager.Instance.PopMenu();
    }
}
