/*
 * Drives the hourly free-chest button through a per-frame state machine. SET_DATA disables it and
 * reads the next chest time, COOLDOWN shows a countdown, END_COOLDOWN enables it with a collect
 * label, and OFFLINE locks it until the connection returns. Pressing it while a chest is free
 * opens the gacha menu as an auto-spin of the hourly type and restarts the cycle at SET_DATA.
 * Remaining time is the profile's next chest time minus LoopWrapper's synced clock.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseCallback;
using LoopFramework;
using System;

public class HourlyRewardButton : MonoBehaviour {

    private enum State
    {
	    SET_DATA ,
	    COOLDOWN ,
	    END_COOLDOWN,
        OFFLINE
    }

    public Text TimerText;
    private DateTime m_endTime;
    private TimeSpan m_cooldownTime;
    /// <summary>
    /// Starts at 0.1, so the first countdown text appears about 0.1 s after entering COOLDOWN;
    /// afterwards it is reloaded to 1 s, so the label changes once per second.
    /// </summary>
    private float m_timerToUpdateText = 0.1f;
    private State m_state = State.SET_DATA;

    /// <summary>
    /// State to go back to when the connection returns; SetState(OFFLINE) stores the state that was
    /// active just before it.
    /// </summary>
    private State m_previousState ;
	// Use this for initialization

	void Start () 
	{
        SetState(State.SET_DATA);
    }
	
    public void OnClaimPressed()
    {
        if(ProfileMgr.Instance.HourlyReward.IsFreeChestAvailable())
        {
            MenuGacha menu = UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_GACHA,null, true) as MenuGacha;
            if(menu != null)
            {
                // The gacha menu is pushed first; the chest is opened and the auto-spin set only
                // if the pushed menu is a MenuGacha.
                if(ProfileMgr.Instance.HourlyReward.OpenFreeChest())
                {
                    menu.SetAutoSpinGacha(GachaShopMgr.GachaType.GachaHourlyReward);
                    SetState(State.SET_DATA);
                }
            }
        }
    }

    private void SetData(DateTime endTime)
    {
        m_endTime = endTime;
    }

    private void SetState(State state)
    {
        switch(state)
        {
            case State.SET_DATA:
                SetData(ProfileMgr.Instance.HourlyReward.GetNextChestTime());
                GetComponent<CustomButton>().interactable = false;
                break;
            case State.END_COOLDOWN:
                GetComponent<CustomButton>().interactable = true;
                GetComponent<CustomButton>().image.SetNativeSize();
                TimerText.text = Localization.Instance.GetString("UI_GACHA_COLLECT");
                break;
            case State.OFFLINE:
                m_previousState = m_state;
                GetComponent<CustomButton>().interactable = false;
                TimerText.text = Localization.Instance.GetString("CONNECTION_STATUS_OFF");
                break;
        }
        m_state = state;
    }

    void Update()
    {
        float deltaTime = Time.unscaledDeltaTime;
        // The offline check runs before the switch, so the OFFLINE case already runs on the frame
        // the connection drops.
        if (m_state != State.OFFLINE && !Singleton<LoopWrapper>.Instance.IsOnline)
        {
            SetState(State.OFFLINE);
        }
       
        switch (m_state)
        {
            case State.SET_DATA:
                SetState(State.COOLDOWN);
                break;
            case State.COOLDOWN:
                m_cooldownTime = ProfileMgr.Instance.HourlyReward.GetNextChestTime() - Singleton<LoopWrapper>.Instance.GetDateTimeNowSync();
                if (m_cooldownTime.TotalSeconds <= 0)
                {
                    SetState(State.END_COOLDOWN);
                }
                else
                {
                    m_timerToUpdateText -= deltaTime;
                    if (m_timerToUpdateText < 0)
                    {
                        m_timerToUpdateText = 1f;
                        // Example: 90 min left gives 1h30m, 61 s gives 1m1s, and 45 s gives 45s.
                        if(m_cooldownTime.TotalMinutes > 60)
                        {
                            TimerText.text = string.Format("{0}h{1}m",m_cooldownTime.Hours,m_cooldownTime.Minutes);
                        }
                        else if (m_cooldownTime.TotalSeconds > 60)
                        {
                            TimerText.text = string.Format("{0}m{1}s", m_cooldownTime.Minutes, m_cooldownTime.Seconds);
                        }
                        else
                        {
                            TimerText.text = string.Format("{0}s", m_cooldownTime.Seconds);
                        }
                       

                    }
                }
                break;
            case State.OFFLINE:
                if (Singleton<LoopWrapper>.Instance.IsOnline)
                {
                    SetState(m_previousState);
                }
                break;
            default:
            break;

        }
    }

    public void ShowDisableReason()
    {
        UIManager.Instance.DoOnlineAction(() =>
        {
        });
    }
}
