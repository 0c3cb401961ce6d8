/*
 * Switches a guide popup's tail among three child objects, so that at most one of center, left and
 * right is visible. Awake hides all three, and each Show method activates one and deactivates the
 * other two. All three fields must be assigned, since every method uses them.
 */
using UnityEngine;

public class GuidePopupSideHandle : MonoBehaviour {

    public GameObject CenterTail;
    public GameObject RightTail;
    public GameObject LeftTail;

    void Awake() {
        CenterTail.SetActive(false);
        RightTail.SetActive(false);
        LeftTail.SetActive(false);
    }

    public void ShowCenterTail() {
        CenterTail.SetActive(true);
        RightTail.SetActive(false);
        LeftTail.SetActive(false);
    }

    public void ShowLeftTail() {
        CenterTail.SetActive(false);
        RightTail.SetActive(false);
        LeftTail.SetActive(true);
    }

    public void ShowRightTail() {
        CenterTail.SetActive(false);
        RightTail.SetActive(true);
        LeftTail.SetActive(false);
    }
}
