using UnityEngine;

/// <summary>
/// Screen information and control of the device.
/// </summary>
public class DisplayDevice : Singleton<DisplayDevice>
{
    public float GetDPI()
    {
        return Screen.dpi;
    }

    /// <summary>
    /// Lowers the render resolution by scale (below 1); e.g. 0.5 on 1080x1920 renders at 540x960.
    /// </summary>
    public void SetScreenScale(float scale)
    {
        Screen.SetResolution((int)(Screen.width * scale), (int)(Screen.height * scale), true);
    }
}
