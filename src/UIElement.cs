/*
 * Base for UI components. On Start it applies font settings and localized strings to every
 * CustomText under its object, including inactive ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIElement : MonoBehaviour {
    string Localization_Detect = "txt_loc_"; 
    string Localization_Prefix = "UI_";

    // Use this for initialization
    public virtual void Awake () {
    }

    public virtual void Start() {
        UpdateLocalization();
    }
	
	// Update is called once per frame
	public virtual void Update () 
    {
	}

    public void UpdateLocalization() 
    {
        CustomText [] textList = this.gameObject.GetComponentsInChildren<CustomText>(true);
        foreach (CustomText ct in textList)
        {
            HeaderStyle hs = ct.GetComponent<HeaderStyle>();
            if (hs != null) {
                FontSettingMgr.Instance.ApplySetting(ct);
            }
            if (ct.name.Contains(Localization_Detect))
            {
                // The key is the name with "txt_loc_" replaced by "UI_", upper-cased, so a text
                // named "txt_loc_title" looks up "UI_TITLE".
                string key = ct.name.Replace(Localization_Detect, Localization_Prefix).ToUpper();
                string value = Localization.Instance.GetString(key);
                if (string.IsNullOrEmpty(value)) {
                    Debug.LogWarning("Localization : Can't find text key " + key);    
                    continue;
                }
                
                // A value equal to a backslash followed by zero blanks the text and disables the
                // component. A missing value only logs a warning and leaves the text as it was.
                if (value.CompareTo("\\0") == 0) {
                    value = string.Empty;
                    ct.enabled = false;
                }
                ct.text = value;
            }
            
        }
    }
}
