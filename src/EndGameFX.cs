using UnityEngine;

/// <summary>
/// The full-screen fail effect on the game camera: an overlay sprite in front of the camera whose
/// alpha fades in when the player misses and out on revive or reset.
/// </summary>
public class EndGameFX : MonoBehaviour
{
    public SpriteRenderer Overlay;
    [Range(0f, 1f)]
    public float MaxAlpha = 0.6f;
    /// <summary>
    /// Seconds for a whole fade.
    /// </summary>
    public float FadeTime = 0.5f;

    /// <summary>
    /// 0 hidden, 1 fully shown.
    /// </summary>
    private float fade = 0f;
    private float targetFade = 0f;

    void Awake()
    {
        ApplyFade();
    }

    public void FadeIn()
    {
        targetFade = 1f;
    }

    public void FadeOut(bool immediately = false)
    {
        targetFade = 0f;
        if (immediately)
        {
            fade = 0f;
            ApplyFade();
        }
    }

    void Update()
    {
        if (fade == targetFade)
        {
            return;
        }

        // Unscaled time, so the fade also runs while a tutorial holds the game at time scale 0.
        float step = Time.unscaledDeltaTime / FadeTime;
        if (fade < targetFade)
        {
            fade = Mathf.Min(fade + step, targetFade);
        }
        else
        {
            fade = Mathf.Max(fade - step, targetFade);
        }
        ApplyFade();
    }

    private void ApplyFade()
    {
        Color color = Overlay.color;
        color.a = MaxAlpha * fade;
        Overlay.color = color;
        Overlay.enabled = fade > 0f;
    }
}
