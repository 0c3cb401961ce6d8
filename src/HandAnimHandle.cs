/*
 * Drives a hand guide through three states using an Animator on the hand object, one on the effect
 * panel, and hold and release captions. Awake caches both animators and hides the captions. Each
 * Trigger method clears TouchDown and TouchRelease before setting one, so only the latest state
 * request stays pending.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandAnimHandle : MonoBehaviour
{
    public RectTransform StartRectTransform;
    public Transform EffectPanel;
    public Transform HandObj;
    public Transform ReleaseTxt;
    public Transform HoldTxt;

    private Animator m_handAnim;
    private Animator m_effectAnim;

    void Awake()
    {
        m_handAnim = HandObj.GetComponent<Animator>();
        m_effectAnim = EffectPanel.GetComponent<Animator>();
        ReleaseTxt.gameObject.SetActive(false);
        HoldTxt.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the effect panel and restarts TouchEffectBG from its beginning on layer 0. It then
    /// fires TouchDown and shows only the hold caption.
    /// </summary>
    public void TriggerDownState()
    {
        EffectPanel.gameObject.SetActive(true);
        m_effectAnim.gameObject.SetActive(true);

        m_effectAnim.Play("TouchEffectBG", 0, 0);

        m_handAnim.ResetTrigger("TouchDown");
        m_handAnim.ResetTrigger("TouchRelease");
        m_handAnim.SetTrigger("TouchDown");
        ReleaseTxt.gameObject.SetActive(false);
        HoldTxt.gameObject.SetActive(true);
    }

    /// <summary>
    /// Release and init both hide the effect panel and fire TouchRelease. They differ only in
    /// captions: release shows the release text, and init shows neither.
    /// </summary>
    public void TriggerReleaseState()
    {
        EffectPanel.gameObject.SetActive(false);

        m_handAnim.ResetTrigger("TouchDown");
        m_handAnim.ResetTrigger("TouchRelease");
        m_handAnim.SetTrigger("TouchRelease");
        ReleaseTxt.gameObject.SetActive(true);
        HoldTxt.gameObject.SetActive(false);
    }

    public void TriggerInitState()
    {
        EffectPanel.gameObject.SetActive(false);

        m_handAnim.ResetTrigger("TouchDown");
        m_handAnim.ResetTrigger("TouchRelease");
        m_handAnim.SetTrigger("TouchRelease");
        ReleaseTxt.gameObject.SetActive(false);
        HoldTxt.gameObject.SetActive(false);
    }

    void Update()
    {
    }
}
