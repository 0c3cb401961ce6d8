using UnityEngine;

using UnityEngine.UI;
using System;
[AddComponentMenu("UI/CustomText")]
[RequireComponent(typeof(HeaderStyle))]
public class CustomText : Text {
    
    public Color disableColor;
    public Color enableColor;



    /// <summary>
    /// Setting passes the raw string to base first, then replaces m_Text with the wrapped version.
    /// </summary>
    public override string text
    {

        get { return m_Text; }
        set
        {
            base.text = value;
            m_Text = WordWrapItem(value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // The colour set in the inspector becomes the enabled colour.
        enableColor = this.color;
    }

    /// <summary>
    /// Only Thai goes through WordWrap; other languages are returned unchanged.
    /// </summary>
    public string WordWrapItem(string text)
    {        
        if (Localization.Instance.GetCurrentLanguage() == Language.Thai)
        {
            return WordWrap(text);
        }
        else
        {
            return text;
        }
    }
  
    public void SetInteractable(bool interactable)
    {
        this.color = interactable ? enableColor : disableColor;
    }
    /// <summary>
    /// The input uses '|' as break points and the separators are dropped. Each segment is added to
    /// m_Text until preferredWidth reaches the rect width, and a newline goes before the segment
    /// that overflowed. m_Text is overwritten during measuring, and a single segment wider than the
    /// rect still stays on its own line.
    /// </summary>
    public string WordWrap(string text)
    {
        if (text == null)
            return String.Empty;

        var result = new System.Text.StringBuilder();
        string[] wordsplit = text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        int index = 0;
        while (index < wordsplit.Length)
        {
            // try to write something in the line
            m_Text = string.Empty;
            m_Text += wordsplit[index];

            result.Append(wordsplit[index++]);
            // if there's more words (don't want to add a space at the end of the text)
            while (preferredWidth < rectTransform.rect.width && index < wordsplit.Length)
            {
                m_Text += wordsplit[index];
                // if we go over the width
                if (preferredWidth >= rectTransform.rect.width)
                {
                    // add a line break
                    result.Append('\n');
                    m_Text = wordsplit[index];
                }
                result.Append(wordsplit[index++]);
                // at the end we loop and check if we have more words or if we're at the end of the whole text
            }
            if (index < wordsplit.Length)
                result.Append('\n');
           
        }

        return result.ToString();
    }
}
