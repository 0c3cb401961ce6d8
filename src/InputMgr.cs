using UnityEngine;

/// <summary>
/// Reads the player's tap once per frame. Game.Update ticks it, and gameplay, menus and the
/// tutorial script read the phase it found. The first touch is used when the screen is touched,
/// otherwise the left mouse button.
/// </summary>
public class InputMgr : Singleton<InputMgr>
{
    public enum TouchState
    {
        NONE,       // nothing pressed
        DOWN,       // the press began this frame
        DRAG,       // the press is held
        RELEASE     // the press ended this frame
    }

    private TouchState m_touchState = TouchState.NONE;

    public void Update()
    {
        if (Input.touchCount > 0)
        {
            switch (Input.GetTouch(0).phase)
            {
                case TouchPhase.Began:
                    m_touchState = TouchState.DOWN;
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    m_touchState = TouchState.DRAG;
                    break;
                default:
                    // Ended or Canceled
                    m_touchState = TouchState.RELEASE;
                    break;
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            m_touchState = TouchState.DOWN;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_touchState = TouchState.RELEASE;
        }
        else if (Input.GetMouseButton(0))
        {
            m_touchState = TouchState.DRAG;
        }
        else
        {
            m_touchState = TouchState.NONE;
        }
    }

    /// <summary>
    /// The phase found by the last Update.
    /// </summary>
    public TouchState GetTouchState()
    {
        return m_touchState;
    }

    /// <summary>
    /// True while the player holds a press. It reads the input itself: menus such as About ask
    /// while Game.Update does not tick this class (the main menu's INIT state).
    /// </summary>
    public bool HasInteraction()
    {
        if (Input.touchCount > 0)
        {
            TouchPhase phase = Input.GetTouch(0).phase;
            return phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
        }
        return Input.GetMouseButton(0);
    }
}
