/*
 * Relays animation moments to UnityEvents set in the inspector: OnAnimationStart fires
 * AnimationStartCall, and OnButtonAnimFinish fires AnimationCallBack, each through its Trigger
 * method.
 */
using UnityEngine;

using UnityEngine.Events;


public class ButtonEventCatch : MonoBehaviour
{
	
    public UnityEvent AnimationCallBack;
    public UnityEvent AnimationStartCall;

    public void OnAnimationStart()
    {
        TriggerAnimationStart();
         
    }

    public void OnButtonAnimFinish()
    {
        TriggerCallBack();

    }

    public void TriggerAnimationStart()
    {
        AnimationStartCall.Invoke();
        
    }

    public void TriggerCallBack()
    {
        AnimationCallBack.Invoke();
         
    }
}
