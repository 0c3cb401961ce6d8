/*
 * A popup with a single OK button. The optional OK callback runs only after the popup has been
 * popped.
 */
using UnityEngine;
using UnityEngine.UI;
using LoopFramework;

public class RankingPetPopup : PopupScene
{
    public Button m_btnOK;

    protected System.Action m_okCallback;
    PopupType m_dialogType;

    public void OnButtonOKPress()
    {
        // The callback runs in PopMenu's completion action, after this popup is gone.
        UIManager.Instance.PopMenu(() =>
        {
            if (m_okCallback != null)
            {
                m_okCallback();
            }
        });
    }

    /// <summary>
    /// Clears the callback so a later OK press runs nothing.
    /// </summary>
    public void ResetPopupAction()
    {
        m_okCallback = null;
    }
}
