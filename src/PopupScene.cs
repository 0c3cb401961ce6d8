/// <summary>
/// Base class for popups. Every popup reports MenuType.POPUP and returns true from CanSeeThrough.
/// GetPopupType returns PopupType.NONE (-1) unless a subclass overrides it, and the other PopupType
/// values count up from 0 in declaration order. OnCreateMenu and OnStartCloseMenu only call through
/// to MenuScene.
/// </summary>
public class PopupScene : MenuScene
{
    public enum CommonPopupButton
    {
        BUTTON_CANCEL,
        BUTTON_CONFIRM,
        BUTTON_OK
    }

    public enum PopupType
    {
        NONE = -1,

        POPUP_QUESTION,
        POPUP_OK,
        POPUP_RATEGAME,
        POPUP_NOTUSE,
		POPUP_COLLECTING_IDLE_REWARD,
		POPUP_BASIC_TUTORIAL,

        POPUP_COUNT_DOWN,
        POPUP_ADS_LOADING,
        POPUP_DIALOG,
        POPUP_LOADING,
        POPUP_LIMITED_OFFER,
        POPUP_HELP,
        POPUP_CONSENT
    }

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP;
    }

    public override bool CanSeeThrough() { return true; }
    public virtual PopupType GetPopupType() { return PopupType.NONE; }

    public override void OnCreateMenu()
    {
        base.OnCreateMenu();
    }

    public override void OnStartCloseMenu()
    {
        base.OnStartCloseMenu();
    }
}
