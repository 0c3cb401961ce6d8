/*
 * A generic dialog that fills in a title and description and shows only the child objects that the
 * popup type's bitmask selects. Its buttons and back press go to stored callbacks. With the keep
 * flag set, a handler calls its callback and the dialog stays up; otherwise it pops the menu and
 * passes the callback to PopMenu. Three more handlers open legal pages in the browser.
 */
using UnityEngine;
 

using UnityEngine.UI;
using System;


public class DialogPopup : PopupScene
{
    public Text m_dialogTitle;
    public Text m_dialogDescription;
 

    public GameObject[] PopupContents;
    /// <summary>
    /// Bit i decides whether PopupContents[i] is active, so the inspector array must be in the
    /// order title, yes, no, OK. QUESTION = 1|2|4 = 7 turns on indices 0 to 2, and OK = 1|8 = 9
    /// turns on indices 0 and 3.
    /// </summary>
    private enum DialogPopupContent
    {
        TITTLE = 1 << 0,
        YES_BTN = 1 << 1,
        NO_BTN = 1 << 2,
        OK_BTN = 1 << 3,

        QUESTION = TITTLE | YES_BTN | NO_BTN,
        OK = TITTLE | OK_BTN,
    }

    protected Action m_confirmCallback = null;
    protected Action m_cancelCallback = null;
    protected Action m_okCallback = null;

    private PopupType m_dialogType;

    /// <summary>
    /// SetContent sets this flag; when it is true, the handlers run their callbacks without popping
    /// the dialog.
    /// </summary>
    private bool keepPopupOnScreen;

    public void SetContent(PopupType type, String title,String description, bool keepPopup = false)
    {
        m_dialogTitle.text = title;
        m_dialogDescription.text = description;
        keepPopupOnScreen = keepPopup;
        // Any type other than question or OK leaves content at 0, which hides every entry.
        int content = 0;
        switch (type)
        {
            case PopupType.POPUP_QUESTION:
                content = (int)DialogPopupContent.QUESTION;
                break;
            case PopupType.POPUP_OK:
                content = (int)DialogPopupContent.OK;
                break;
        }

        for (int i = 0; i < PopupContents.Length; i++)
        {
            // No combination sets a bit above 3, so entries past index 3 are always hidden.
            PopupContents[i].SetActive((((content >> i) & 1) == 1));
        }
    }
    
    /// <summary>
    /// Replaces all three callbacks at once; omitted ones become null, and the handlers skip a null
    /// callback.
    /// </summary>
    public void SetAction(Action actionConfirm, Action actionCancel = null, Action actionOK = null)
    {
        Debug.Log("set common popup action");
        m_confirmCallback = actionConfirm;
        m_cancelCallback = actionCancel;
        m_okCallback = actionOK;
    }

    public void OnButtonOKPress()
    {

        if (keepPopupOnScreen)
        {
            if (m_okCallback != null)
            {
                m_okCallback();
            }
        }
        else
        {
            // The callback goes to PopMenu instead of being called here, so UIManager decides when
            // it runs.
            UIManager.Instance.PopMenu(() =>
            {
                if (m_okCallback != null)
                {
                    m_okCallback();
                }
            });
        }
    }
    public void OnButtonConfirmPressed()
    {

        if (keepPopupOnScreen)
        {
            if (m_confirmCallback != null)
            {
                m_confirmCallback();
            }
        }
        else
        {
            UIManager.Instance.PopMenu(() =>
            {
                if (m_confirmCallback != null)
                {
                    m_confirmCallback();
                }
            });
        }
    }

    public void OnButtonCancelPressed()
    {
        if (keepPopupOnScreen)
        {
            if (m_cancelCallback != null)
            {
                m_cancelCallback();
            }
        }
        else
        {
            UIManager.Instance.PopMenu(() =>
                {
                    if (m_cancelCallback != null)
                    {
                        m_cancelCallback();
                    }
                });
        }
    }

    /// <summary>
    /// Back acts as cancel and falls back to the OK callback when no cancel callback is set; it
    /// never uses the confirm callback.
    /// </summary>
    public override void OnBackPressed()
    {
        if (keepPopupOnScreen)
        {
            if (m_cancelCallback != null)
            {
                m_cancelCallback();
            }
            else
            {
                if (m_okCallback != null)
                {
                    m_okCallback();
                }
            }
        }
        else
        {
            UIManager.Instance.PopMenu(() =>
                {
                    if (m_cancelCallback != null)
                    {
                        m_cancelCallback();
                    }
                    else
                    {
                        if (m_okCallback != null)
                        {
                            m_okCallback();
                        }
                    }
                });
        }
    }

    /// <summary>
    /// Clears every callback, so later presses run nothing.
    /// </summary>
    public void ResetPopupAction()
    {
        m_confirmCallback = null;
        m_cancelCallback = null;
        m_okCallback = null;
    }

    public void OnTermsOfUseClick()
    {
        Application.OpenURL("https://www.studio.example/en/tos/");
    }
    public void OnIxtarexPrivacyPolicyClick()
    {
        Application.OpenURL("https://www.studio.example/en/pp/");
    }
    public void OnEndUserLicenseAgreementClick()
    {
        Application.OpenURL("https://www.studio.example/en/eula/");
    }
}
