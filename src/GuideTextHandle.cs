/*
 * Shows guide text in two Text components, split at the <O> marker into a normal part and a bold
 * part.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class GuideTextHandle : MonoBehaviour
{
    public Text GuideText;
    public Text BoldGuideText;

    /// <summary>
    /// Only the first two pieces are used, so A&lt;O&gt;B&lt;O&gt;C shows A and B and drops C.
    /// Without the marker, the whole string goes to GuideText and the bold text is cleared.
    /// </summary>
    public void SetText(string val)
    {
        string[] stringList = val.Split(new string[] { "<O>" }, StringSplitOptions.None);
        if (stringList.Length >= 2)
        {
            GuideText.text = stringList[0];
            BoldGuideText.text = stringList[1];
        }
        else
        {
            GuideText.text = val;
            BoldGuideText.text = string.Empty;
        }
    }
}
