/*
 * A button that stays non-interactable while Update walks a readiness state machine (online, two
 * service inits, ad availability) one step per frame, then plays an interstitial ad or runs a
 * callback when clicked. Awake reads ForceCheckInternetStatus to decide whether clicks go through
 * an internet check or straight to DoAction. PlayIVAds shows a loading popup and records the
 * reward flag from the reward callback. When the ad finishes, it pops the popup and then either
 * calls CallbackAfterWatch or re-checks availability. Pausing or resuming resets progress to START
 * so the walk repeats, and interactability also depends on GachaShopMgr's limited-offer state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using LoopFramework;

[RequireComponent(typeof(Image))]
public class LimitedAdsButton : CustomButton
{
	/// <summary>
	/// The numeric values double as the percentage shown in progressTxt, since Update prints
	/// (int)initProgress; e.g. GAIAINIT shows "50%".
	/// </summary>
	private enum AdsCheckingProgress
	{
		START = 10,
		ONLINE = 30,
		GAIAINIT = 50,
		HESTIAINIT = 70,
		ADSAVAILABLE = 90,
		DONE = 100,
	}

	public string IVLocation;
	public bool WaitingForDelivery;
	/// <summary>
	/// Read only once, in Awake, to choose the click listener; changing it afterwards does not swap
	/// the listener already added.
	/// </summary>
	public bool ForceCheckInternetStatus = false;
	public bool DontShowAds = false;

	public Text timerText;
	/// <summary>
	/// Holds the last seconds component shown (0 to 59), not a total; UpdateTimerText compares
	/// against it to skip rewriting the same text.
	/// </summary>
	private int totalSeconds;
	private Action Callback;
	private Action CallbackAfterWatch;

    private Text progressTxt;

    [SerializeField]
    private AdsCheckingProgress initProgress;

    /// <summary>
    /// Set by the reward callback and read, then cleared, inside the PopMenu completion of
    /// onAdFinished, so CallbackAfterWatch fires only if the reward callback arrived before that
    /// completion runs.
    /// </summary>
    private bool m_isGotReward = false;
	
    protected override void Awake()
    {
        base.Awake();
        
		initProgress = AdsCheckingProgress.START;

        //lets make this uninteractable first
        interactable = false;
        // notify comes from the CustomButton base; when it exists, its Text shows the readiness
        // percentage each frame.
        if (notify != null)
        {
            progressTxt = notify.GetComponent<Text>();
        }

        if (ForceCheckInternetStatus)
        {
            onClick.AddListener(OnCheckAdsPressed);
        }
        else
        {
            onClick.AddListener(DoAction);
        }

		// Needs a child at "btn_video/TimerText" with a Text component, since the result is used
		// without a null check.
		timerText = transform.Find ("btn_video/TimerText").GetComponent<Text> ();
		timerText.text = string.Empty;
    }

	public void SetCallback( Action func )
	{
		Callback = func;
	}

	public void SetCallbackAfterWatch( Action func )
	{
		CallbackAfterWatch = func;
	}

    void CheckInternetStatusCallback(bool isOnline, DateTime date)
    {
		// isOnline and date are not used; whether DoAction runs is left to UIManager's online
		// gate.
		UIManager.Instance.DoOnlineAction(() => {
			DoAction();
		});
    }

    void OnCheckAdsPressed()
    {
        LoopWrapper.Instance.CheckInternetStatus(CheckInternetStatusCallback);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Runs on both pause and resume, so every return from background restarts the readiness
        // walk and Update makes the button non-interactable again.
        initProgress = AdsCheckingProgress.START;
    }

    /// <summary>
    /// Only DONE and START do anything, so a click during an intermediate stage is ignored; from
    /// START the call goes back into DoAction through UIManager's online gate.
    /// </summary>
    public virtual void DoAction()
    {
        if (initProgress == AdsCheckingProgress.DONE)
        {
			if(DontShowAds)
			{
				if(Callback != null)
					Callback();	
			}
			else
			{
            	PlayIVAds();
			}
        }
        else if (initProgress == AdsCheckingProgress.START)
        {
            CheckInternetStatusCallback(false, DateTime.Now);
        }
    }

	/// <summary>
	/// Waits one frame at a time while the loading popup is on top, then calls CallbackAfterWatch,
	/// which must have been set.
	/// </summary>
	private IEnumerator Coroutine_WaitUntilLoadingPopupDisappear()
	{
		while (UIManager.Instance.GetTopPopupType() == PopupScene.PopupType.POPUP_LOADING)
		{
			yield return null;
		}

		CallbackAfterWatch();
	}

    public void PlayIVAds()
    {
        // When no ad is ready for IVLocation the call does nothing: no popup, no request and no
        // callback.
        if (LoopWrapper.Instance.IsIVAdsAvailable(IVLocation) == true)
        {
			interactable = false;
			UIManager.Instance.PushPopup (PopupScene.PopupType.POPUP_ADS_LOADING);

			LoopWrapper.AdsIvPointcutRequest request = new LoopWrapper.AdsIvPointcutRequest(IVLocation, WaitingForDelivery);
			// Only res is kept; reward name, amount and location are not used here.
			request.onIncentivizedAdReward = (bool res, string rewardName, int amount, string localtion) =>
			{
                Debug.Log("LimitedAdsButton onIncentivizedAdReward ");
				m_isGotReward = res;
			};

			request.onAdFinished = (bool isWaitingForDelivery) =>
			{
                Debug.Log("LimitedAdsButton onAdFinished ");

                // The delegate runs once the ads-loading popup is popped; without a reward the
                // button re-queries availability, which may register EnableAdsButton.
                UIManager.Instance.PopMenu(
				delegate {
					if (m_isGotReward )
					{
						CallbackAfterWatch();
					}
					else
					{
						CheckAdsAvailable();
					}
					
					// Cleared so the next ad starts with no reward recorded.
					m_isGotReward = false;
				}
                );
            };

			request.onAdError = () =>
			{
                Debug.Log("LimitedAdsButton onAdError ");
                // Only the popup is dismissed; interactable stays false until Update's DONE branch
                // finds an ad available again.
                UIManager.Instance.PopMenu();
            };

			LoopWrapper.Instance.TriggerIVPointcut(request );
        }
    }

    /// <summary>
    /// One-shot availability listener: it unregisters itself on the first call for its location,
    /// or when the button is destroyed.
    /// </summary>
    void EnableAdsButton(string location, bool isAvailable)
    {
        // Calls for other locations are ignored and leave the listener registered.
        if(location == IVLocation)
		{
			LoopWrapper.Instance.UnRegisterIVAdsAvailableCallback(EnableAdsButton);
			// Called before reading IsLimitGachableAvailable, the same order used in
			// CheckAdsAvailable and Update.
			GachaShopMgr.Instance.SetLimitedGachaDisappear();
            interactable = isAvailable && GachaShopMgr.Instance.IsLimitGachableAvailable();
        }
    }

    void CheckAdsAvailable()
    {
        if (LoopWrapper.Instance.IsIVAdsAvailable(IVLocation) == false)
        {
            // Registered once, however often a resume restarts the readiness walk.
            LoopWrapper.Instance.UnRegisterIVAdsAvailableCallback(EnableAdsButton);
            LoopWrapper.Instance.RegisterIVAdsAvailableCallback(EnableAdsButton);
            // Asks for an ad at this location; the answer arrives through EnableAdsButton.
            LoopWrapper.Instance.TriggerPointcut(IVLocation);
            return;
        }
        else
        {
			GachaShopMgr.Instance.SetLimitedGachaDisappear();
            interactable = GachaShopMgr.Instance.IsLimitGachableAvailable();
        }
    }

    void OnDestroy()
    {
        // Removes the listener so LoopWrapper no longer calls into this button after it is
        // destroyed.
        LoopWrapper.Instance.UnRegisterIVAdsAvailableCallback(EnableAdsButton);
    }

    void Update()
    {
        // Once DONE, each frame re-derives interactable and the countdown while an ad is
        // available; when none is, interactable keeps its last value.
        if (initProgress == AdsCheckingProgress.DONE)
        {
            if(LoopWrapper.Instance.IsIVAdsAvailable(IVLocation) )
            {
                interactable = GachaShopMgr.Instance.IsLimitGachableAvailable();

				if(interactable)
					UpdateTimerText(GachaShopMgr.Instance.GetLimitedTime());
            }
            return;
        }

        switch(initProgress)
        {
		// Each case advances at most one stage per frame, so going from START to DONE takes at
		// least five frames.
		case AdsCheckingProgress.START:
            interactable = false;

				if (LoopWrapper.Instance.IsOnline == true)
				{
					initProgress = AdsCheckingProgress.ONLINE;
				} 
                break;
		case AdsCheckingProgress.ONLINE:
				if (LoopWrapper.Instance.IsGaiaInit() == true)
				{
					initProgress = AdsCheckingProgress.GAIAINIT;
				}
                break;
		case AdsCheckingProgress.GAIAINIT:
				if (LoopWrapper.Instance.IsHestiaInit() == true)
				{
					initProgress = AdsCheckingProgress.HESTIAINIT;
				}
                break;
		// Advances unconditionally: CheckAdsAvailable either sets interactable now or registers
		// EnableAdsButton, and ADSAVAILABLE then polls until an ad is ready.
		case AdsCheckingProgress.HESTIAINIT:
                CheckAdsAvailable();
					initProgress = AdsCheckingProgress.ADSAVAILABLE;
                break;
		case AdsCheckingProgress.ADSAVAILABLE:
                if (LoopWrapper.Instance.IsIVAdsAvailable(IVLocation) == true)
                {
						initProgress = AdsCheckingProgress.DONE;
						GachaShopMgr.Instance.SetLimitedGachaDisappear();
						interactable = GachaShopMgr.Instance.IsLimitGachableAvailable();
                }
                break;
        }

        // The frame that reaches DONE writes "100%"; later frames return early above, so that text
        // stays.
        if (progressTxt != null)
            progressTxt.text = ((int)initProgress).ToString() + '%';
    }

	/// <summary>
	/// Rewrites the text only when the seconds component changes; e.g. 90 min shows "1h30m",
	/// 125 s shows "2m5s", 60 s shows "1m0s", 45 s shows "45s".
	/// </summary>
	public void UpdateTimerText(TimeSpan timeSpan)
	{
		// On the first call totalSeconds is 0, so a span whose seconds part is 0, e.g. exactly 2h,
		// leaves the text empty until the seconds change.
		if (timeSpan.Seconds != totalSeconds)
		{
			totalSeconds = timeSpan.Seconds;

			// Hours come from truncated TotalHours, so 26h5m shows "26h5m" rather than days.
			if(timeSpan.TotalHours>=1)
				timerText.text = string.Format ("{0}h{1}m", (int)timeSpan.TotalHours, timeSpan.Minutes);
			else if(timeSpan.TotalSeconds>=60)
				timerText.text = string.Format ("{0}m{1}s", timeSpan.Minutes, timeSpan.Seconds);
			else
				timerText.text = string.Format ("{0}s", timeSpan.Seconds);
		}
	}
}
