/*
 * Each frame, moves this UI element to the game's current top-trunk screen position, measured
 * relative to an assigned start rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowGameplayPositionHandle : MonoBehaviour {

    public RectTransform startRectTransform;
    private RectTransform rectTransform;

    // Use this for initialization
    void Start () {

        rectTransform = GetComponent<RectTransform>();

    }

    void Update() {

        // Without a start rect, the element keeps its last position.
        if (startRectTransform != null) {

            rectTransform.anchoredPosition = Game.Instance.GetCurrentTopTrunkScreenPos(startRectTransform);

        }

    }

}
