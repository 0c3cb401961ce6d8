/*
 * A limited-offer popup whose confirm button pops the menu through UIManager and passes along the
 * callback stored by SetCallback; back handling comes from the base popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using LoopFramework;


class LimitedOfferPopup : PopupScene
{
    System.Action okCallback;
    public override PopupScene.PopupType GetPopupType()
    {
        return PopupScene.PopupType.POPUP_LIMITED_OFFER;
    }

    public override void OnCreateMenu()
    {
        
    }
    
    public override void OnBackPressed()
    {
         base.OnBackPressed();
    }

    public void SetCallback(System.Action callback)
    {
        // A later call replaces the earlier callback; with null, confirm only closes the popup.
        okCallback = callback;
    }

    public void OnConfirmPressed()
    {
        UIManager.Instance.PopMenu(() =>
        {
            if (okCallback != null)
            {
                okCallback();
            }
        });
    }

     
}
