 
/*
 * A help popup that, when confirmed, sends a helpClosed UI event and then closes through its
 * normal back handling.
 */
using LoopFramework;


using UnityEngine;
using UnityEngine.UI;

class HelpPopup : PopupScene
{
    public override PopupType GetPopupType()
    {
        return PopupType.POPUP_HELP;
    }

    public void OnConfirmPressed()
    {
        UIManager.Instance.NotifyUIEvent("helpClosed");
        OnBackPressed();
    }
}
