/*
 * Captures the screen's autorotation flags and orientation when constructed, lets callers lock the
 * display to portrait or landscape, and later puts the captured settings back. LockOrientation
 * dispatches on the enum, and None or any unlisted value restores the snapshot. A restore returns
 * to the intended state only if the instance was created before any lock changed the Screen
 * settings.
 */
using UnityEngine;

public class OnlineLibsOrientationHelper
{
    /// <summary>
    /// The snapshot is taken once here and no lock updates it, so every restore returns to this
    /// state.
    /// </summary>
    public OnlineLibsOrientationHelper()
    {
        m_autorotateToLandscapeLeft = Screen.autorotateToLandscapeLeft;
        m_autorotateToLandscapeRight = Screen.autorotateToLandscapeRight;
        m_autorotateToPortrait = Screen.autorotateToPortrait;
        m_autorotateToPortraitUpsideDown = Screen.autorotateToPortraitUpsideDown;
        m_orientation = Screen.orientation;
    }

    public void LockOrientation(Orientation val)
    {
        switch (val)
        {
            case Orientation.None: RestoreOrientation(); break;
            case Orientation.Portrait: LockPortrait(); break;
            case Orientation.Landscape: LockLandscape(); break;
            default: RestoreOrientation(); break;
        }
    }

    private void RestoreOrientation()
    {
        Screen.autorotateToLandscapeLeft = m_autorotateToLandscapeLeft;
        Screen.autorotateToLandscapeRight = m_autorotateToLandscapeRight;
        Screen.autorotateToPortrait = m_autorotateToPortrait;
        Screen.autorotateToPortraitUpsideDown = m_autorotateToPortraitUpsideDown;
        Screen.orientation = m_orientation;
    }

    private void LockLandscape()
    {
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        // Forcing LandscapeLeft first rotates a portrait screen at once, and switching to
        // AutoRotation then lets it turn between the two enabled landscape sides.
        Screen.orientation = ScreenOrientation.LandscapeLeft;

        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    private void LockPortrait()
    {
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        // This uses the same two steps as LockLandscape, but with only the portrait sides enabled.
        Screen.orientation = ScreenOrientation.Portrait;

        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    public enum Orientation
    {
        None,
        Portrait,
        Landscape,
    }

    private bool m_autorotateToLandscapeLeft, m_autorotateToLandscapeRight, m_autorotateToPortrait, m_autorotateToPortraitUpsideDown;
    private ScreenOrientation m_orientation;
}
