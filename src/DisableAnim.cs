/*
 * Turns Anim on at each enable, and off whenever OnFinishAnimation is called.
 */
using UnityEngine;

public class DisableAnim : MonoBehaviour {
    public Animator Anim;

    public void OnEnable() {
        Anim.enabled = true;
    }

    public void OnFinishAnimation() {
        Anim.enabled = false;
    }
}
