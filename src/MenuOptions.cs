/*
 * Runs the settings menu. On Start it sets the Facebook label and both sound toggles from the
 * current login state and volumes. While the menu is open, game camera rendering is stopped, and
 * it is restored when the menu finishes closing. A Facebook press registers a login-status
 * callback before asking to connect or disconnect. That callback removes itself and updates the
 * label, so it runs once per press.
 */
using UnityEngine;
using UnityEngine.UI;
using LoopFramework;

public class MenuOptions : MenuScene {
    public Text connectStatus;
    public Toggle Music;
    public Toggle Sound;

    public override void Start()
    {
        base.Start();

        // The label names the action the player can take, so a logged-in player sees the log-out
        // key.
        string facebookStatusText = LoopWrapper.Instance.IsFacebookLoggedIn() ? "SET_SOCIAL_OUT" : "SET_SOCIAL_IN";
        connectStatus.text = Localization.Instance.GetString(facebookStatusText);
        // A toggle is on whenever its volume is above zero, so a volume of 0.3 shows as on.
        Music.isOn = SoundMgr.Instance.musicVolume > 0;
        Sound.isOn = SoundMgr.Instance.sfxVolume> 0;
    }

    public override void OnCreateMenu()
    {
        base.OnCreateMenu();
        UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.BACK_BTN);
    }

    public override void OnFinishCloseMenu()
    {
        base.OnFinishCloseMenu();
        GameCamera.Instance.ActiveRender();
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        LocationTrigger.Fire(AdsLocation.EXIT_SECTION_OPTIONS);
        // Writes to disk any PlayerPrefs changes made while the menu was open.
        PlayerPrefs.Save();
    }

    public override void OnStartOpenMenu()
    {
        base.OnStartOpenMenu();
        // Paired with ActiveRender in OnFinishCloseMenu.
        GameCamera.Instance.StopRender();
        LocationTrigger.Fire(AdsLocation.ENTER_SECTION_OPTIONS_BANNER);
    }

    public void OnLanguagePressed()
    {
        Debug.Log("Language ");
    }

    public void ToggleVibration(bool isOn)
    {
        Debug.Log("Vibration is " + isOn);
    }

    public void OnAboutPressed()
    {
        UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_ABOUT);
        Debug.Log("About ");
    }

    public void OnCustomerCare()
    {
        UIManager.Instance.DoOnlineAction(LoopWrapper.Instance.ShowCustomerCare);
        Debug.Log("Customer Care ");
    }

    public void OnSoundChange(bool isOn)
    {
        // A toggle that is on means unmuted, hence the negation; music follows the same rule
        // below.
        SoundMgr.Instance.SetSFXMute(!isOn);
        Debug.Log("Sound Change");
    }

    public void OnMusicChange(bool isOn)
    {
        SoundMgr.Instance.SetMusicMute(!isOn);
        Debug.Log("Sfx Change");
    }

    public void OnFacebookPressed()
    {
        LoopWrapper loopWrapper = LoopWrapper.Instance;
        // Registered before the connect call so the status change that follows reaches
        // OnLoginStatusChanged.
        loopWrapper.RegisterFacebookLoginStatusChangedCallback(OnLoginStatusChanged);
        if (loopWrapper.IsFacebookLoggedIn())
        {
            // Passing false while logged in and true otherwise flips the current connection state.
            loopWrapper.ConnectFacebook(false);
        }
        else
        {
            loopWrapper.ConnectFacebook(true);
        }
    }

    private void OnLoginStatusChanged(bool isLoggedIn, string errorMsg)
    {
        LoopWrapper loopWrapper = LoopWrapper.Instance;
        // Unregistering here keeps repeated presses from stacking callbacks.
        loopWrapper.UnregisterFacebookLoginStatusChangedCallback(OnLoginStatusChanged);
        string facebookStatusText = isLoggedIn ? "SET_SOCIAL_OUT" : "SET_SOCIAL_IN";

        connectStatus.text = Localization.Instance.GetString(facebookStatusText);
    }
}
