using UnityEngine;

public class LoadingPopup : PopupScene
{
    public override PopupType GetPopupType()
    {
        return PopupType.POPUP_LOADING;
    }

    /// <summary>
    /// Left empty so back never dismisses loading.
    /// </summary>
    public override void OnBackPressed()
    {
        // Loading popup trigger only from system
        // FORCE DISABLE BACK BTN
    }
}
