/*
 * A Button that plays a UI sound on each click and can grey out its label or show a notify marker.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;


[AddComponentMenu("UI/CustomButton")]
[RequireComponent (typeof (Image))]
public class CustomButton :  Button
{

    public GameObject notify;
    public CustomText text;
    public SoundDefine.UI sfx = SoundDefine.UI.CLICK_BUTTON;

    protected override void Awake()
    {
        base.Awake();  

        this.onClick.AddListener(OnButtonClick);
    }

    public void OnButtonClick()
    {                 
        PlaySoundIfAvailable();
    }

    public void SetInteractable(bool isEnabled)
    {
        interactable = isEnabled;
        // text must be assigned, because its colour switches between its enabled and disabled
        // colours here.
        text.SetInteractable(isEnabled);
    }

    public void NotifyStatusChanged(bool isHighlight)
    {
        notify.SetActive(isHighlight);
    }

    void PlaySoundIfAvailable()
    {
        // Setting sfx to NONE turns off the click sound for this button.
        if (sfx != SoundDefine.UI.NONE)
        {
            SoundMgr.Instance.PlaySFX_UI(sfx);
        }
    }
}
