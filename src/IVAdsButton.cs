/*
 * Button that plays an interstitial ad at IVLocation, or only runs the registered callback when
 * DontShowAds is set, once a readiness check has finished. Update walks that check at most one
 * step per frame: wait to be online, wait for IsGaiaInit and IsHestiaInit, ask LoopWrapper for the
 * ad, then wait until it reports available. The enum values double as the percentage shown in the
 * notify text. Awake and any application pause or resume restart the check at START.
 */
using BaseCallback;
using LoopFramework;
using System;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/IVAdsButton")]
[RequireComponent(typeof(Image))]
public class IVAdsButton : CustomButton
{
    private enum AdsCheckingProgress
    {
        /// <summary>
        /// Each value is also the progress percentage printed; e.g. HESTIAINIT shows 70%.
        /// </summary>
        START = 10,
        ONLINE = 30,
        GAIAINIT = 50,
        HESTIAINIT = 70,
        ADSAVAILABLE = 90,
        DONE = 100,
    }
    
    public string IVLocation;
    public bool WaitingForDelivery = false;
    public bool ForceCheckInternetStatus = false;
    public bool DontShowAds = false;

    /// <summary>
    /// Run when the ad grants its reward with a true result, or directly on click when DontShowAds
    /// is set.
    /// </summary>
    private Action Callback;

    private Text progressTxt;
    private AdsCheckingProgress initProgress;

    protected override void Awake()
    {
        base.Awake();
        // Resets the readiness check to START and makes the button clickable, so each instance
        // starts the check from scratch.
        OnApplicationPause(false);
        if (notify != null)
        {
            progressTxt = notify.GetComponent<Text>();
        }
        // The listener is chosen once in Awake; changing ForceCheckInternetStatus later does not
        // swap it.
        if(ForceCheckInternetStatus)
        {
            onClick.AddListener(OnCheckAdsPressed);
        }
        else
        {
            onClick.AddListener(DoAction);
        }
    }

    public void SetCallback(Action func)
    {
        Callback = func;
    }

    /// <summary>
    /// Both parameters are ignored; DoAction is handed to UIManager.DoOnlineAction.
    /// </summary>
    private void CheckInternetStatusCallback(bool isOnline, DateTime date)
    {
        UIManager.Instance.DoOnlineAction(() =>
        {
            DoAction();
        });
    }

    private void OnCheckAdsPressed()
    {
        Singleton<LoopWrapper>.Instance.CheckInternetStatus(CheckInternetStatusCallback);
    }
    /// <summary>
    /// Runs for pause and resume alike, so returning to the app redoes the whole readiness check.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        initProgress = AdsCheckingProgress.START;
        interactable = true;
    }

    public virtual void DoAction()
    {
        // Only DONE and START act: a click in an intermediate state is ignored, and at START the
        // click goes through DoOnlineAction.
        if (initProgress == AdsCheckingProgress.DONE)
        {
            if (DontShowAds)
            {
                if(Callback != null)
                    Callback();
            }
            else
            {
                PlayIVAds();
            }
        } else if (initProgress == AdsCheckingProgress.START)
        {
            CheckInternetStatusCallback(false, DateTime.Now);
        }
    }

    public void PlayIVAds()
    {
        if (Singleton<LoopWrapper>.Instance.IsIVAdsAvailable(IVLocation))
        {
            // The button stays disabled until the ad finishes or fails; both paths re-enable it
            // and call PopMenu after the loading popup pushed here.
            interactable = false;     
            UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_ADS_LOADING);
            LoopWrapper.AdsIvPointcutRequest request = new LoopWrapper.AdsIvPointcutRequest(IVLocation, WaitingForDelivery);
            // Callback fires only when the reward result is true; the other arguments are unused.
            request.onIncentivizedAdReward = ((bool res, string rewardName, int amount, string localtion) =>
            {
                if (res)
                {
                    if(Callback != null)
                        Callback();
                }
            });
            request.onAdFinished = (isWaitingForDelivery) =>
            {
                interactable = true;
                UIManager.Instance.PopMenu();
            };
            request.onAdError = () =>
            {
                interactable = true;
                UIManager.Instance.PopMenu();
            };
            Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
        }
    }

    private void EnableAdsButton(string location, bool isAvailable)
    {
        // A one-shot callback, the same as in MenuGacha: it is removed on the first notification
        // for its location, or when the button is destroyed.
        if (location == IVLocation)
        {
            Singleton<LoopWrapper>.Instance.UnRegisterIVAdsAvailableCallback(EnableAdsButton);
            interactable = isAvailable;
        }
    }

    private void CheckAdsAvailable()
    {
        // When the ad is already available the button is enabled at once; otherwise
        // EnableAdsButton sets interactable from the first availability notice for IVLocation.
        if (!Singleton<LoopWrapper>.Instance.IsIVAdsAvailable(IVLocation))
        {
            // Registered once, however often a resume restarts the readiness check.
            Singleton<LoopWrapper>.Instance.UnRegisterIVAdsAvailableCallback(EnableAdsButton);
            Singleton<LoopWrapper>.Instance.RegisterIVAdsAvailableCallback(EnableAdsButton);
            Singleton<LoopWrapper>.Instance.TriggerPointcut(IVLocation);
        }
        else
        {
            interactable = true;
        }
    }

    private void OnDestroy()
    {
        Singleton<LoopWrapper>.Instance.UnRegisterIVAdsAvailableCallback(EnableAdsButton);
    }

    private void Update()
    {
       // Once DONE the check stops, leaving the 100% text written on the frame it got there.
       if (initProgress == AdsCheckingProgress.DONE)
        {
             return;
        }

        switch (initProgress)
        {
            case AdsCheckingProgress.START:
                // Waiting for get online
                if (Singleton<LoopWrapper>.Instance.IsOnline)
                {
                    initProgress = AdsCheckingProgress.ONLINE;
                }
                break;

            case AdsCheckingProgress.ONLINE:
                // Waiting for init gaia
                if (Singleton<LoopWrapper>.Instance.IsGaiaInit())
                {
                    initProgress = AdsCheckingProgress.GAIAINIT;
                }
                break;

            case AdsCheckingProgress.GAIAINIT:
                // Wating for init hestia
                if (Singleton<LoopWrapper>.Instance.IsHestiaInit())
                {
                    initProgress = AdsCheckingProgress.HESTIAINIT;
                }
                break;

            case AdsCheckingProgress.HESTIAINIT:
                // Check weather ads is available
                CheckAdsAvailable();
                // CheckAdsAvailable runs once per check, because the state moves on in the same
                // frame.
                initProgress = AdsCheckingProgress.ADSAVAILABLE;
                break;

            case AdsCheckingProgress.ADSAVAILABLE:
                // StartCountdown on the parent MenuEndScreen is called once, on the frame
                // availability is confirmed.
                if (Singleton<LoopWrapper>.Instance.IsIVAdsAvailable(IVLocation))
                {
                    initProgress = AdsCheckingProgress.DONE;

                    //code is for saving cooldown in case other ads is showing
                    GetComponentInParent<MenuEndScreen>().StartCountdown();
                }
                break;
        }

        // Update progress indicator
       if (progressTxt != null)
       {
           
           // At START the text asks the player to go online and the first child is hidden; past
           // START the percentage shows, the first child is shown and the txt_loc_RE_NOW child is
           // hidden.
           if(initProgress == AdsCheckingProgress.START)
           {
               progressTxt.text = Localization.Instance.GetString("UI_GO_ONLINE");
               progressTxt.transform.GetChild(0).gameObject.SetActive(false);
           }
           else
            {
                progressTxt.text = ((int)initProgress).ToString() + '%';
                progressTxt.transform.GetChild(0).gameObject.SetActive(true);
                progressTxt.transform.Find("txt_loc_RE_NOW").gameObject.SetActive(false);
            }
       }
    }
}
