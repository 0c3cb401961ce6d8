/*
 * Animates a loading bar toward the most recently requested fraction. SetLoadingPercentage only
 * records the target. Each Update moves the shown fraction toward it, and UpdateLoadingBar then
 * fills the bar, slides the indicator along its width and prints a rounded-up percent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashScreen : UIElement {
    public Image loadingBar;
    public Text percentage;
    float loadingBarWidth;
    public Image loadingIndicator;
    Vector3 indicatorCachePos;
    float currentFillPercent;
    float nextFillPercent;
    float percentInscreaseSpeed = 1f;
	// Use this for initialization
	public override void Awake () {
        currentFillPercent = 0;
        nextFillPercent = 0;
        // Width and start position are cached only when an indicator is set, which matches the
        // check in UpdateLoadingBar.
        if (loadingIndicator != null) {
            loadingBar.fillAmount = 0f;
            loadingBarWidth = loadingBar.GetComponent<RectTransform>().rect.width;
            indicatorCachePos = loadingIndicator.rectTransform.anchoredPosition;
        }
    }

    public override void Start() {
        base.Start();
    }

    public void SetLoadingPercentage(float value)
    {
        nextFillPercent = value;
    }

	// Update is called once per frame
	public override void Update () {
        // A target below the shown value leaves the bar where it is, so the bar only moves
        // forward.
        if (currentFillPercent < nextFillPercent)
        {
            // Example: at 60 fps each frame adds about 0.0167, so going from 0 to 0.5 takes about
            // half a second. Min stops it at the target.
            currentFillPercent = Mathf.Min(currentFillPercent + (percentInscreaseSpeed * Time.unscaledDeltaTime), nextFillPercent);
            UpdateLoadingBar();
        }
	}

    public void UpdateLoadingBar()
    {
        if (loadingIndicator != null)
        {
            loadingBar.fillAmount = currentFillPercent;
            if (!loadingIndicator.gameObject.activeSelf) {
                loadingIndicator.gameObject.SetActive(true);
            }
            float newPos = loadingBar.fillAmount * loadingBarWidth;
            loadingIndicator.rectTransform.anchoredPosition = new Vector3(indicatorCachePos.x + newPos, indicatorCachePos.y, indicatorCachePos.z);
        }
        // Ceil rounds up, so a fill of 0.001 shows as 1%.
        percentage.text = ((int)Mathf.Ceil(currentFillPercent * 100f)).ToString() + "%";

    }
}
