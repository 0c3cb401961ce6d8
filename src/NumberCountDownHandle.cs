/*
 * Shows one countdown digit at a time. TriggerNumber swaps the Image sprite, restarts the
 * animation from its first frame and plays the countdown sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberCountDownHandle : MonoBehaviour {
    public Sprite[] NumberImages;

    Image image;
    Animator animator;
   
    void Start()
    {
        image = GetComponent<Image>();
        animator = GetComponent<Animator>();
    }
    
    public void TriggerNumber(int val)
    {
        // val is 1-based, so 3 picks NumberImages[2]. A val of 0 or one past the array's length
        // throws.
        image.sprite = NumberImages[val - 1];
        // Layer 0, normalized time 0 restarts the clip even when it is already playing.
        animator.Play("CountDownAnim", 0, 0);
        SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.COUNTDOWN);
    }

    void Update()
    {

    }
}
