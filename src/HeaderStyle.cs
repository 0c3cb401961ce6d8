using UnityEngine;


[System.Serializable]
public class ScaleLanguageTextSetting
{
    public Language language;
    [Range(0f, 2f)]
    public float scale;
}


public class HeaderStyle : MonoBehaviour
{
 
    public FontStyle header;
    public ScaleLanguageTextSetting[] scaleText;
    public bool IsApplyLowSetting = false;

    
    

    /// <summary>
    /// Applied only when IsApplyLowSetting is set; None means no change.
    /// </summary>
    public FontStyle headerLowSetting = FontStyle.None;


    // Use this for initialization
	void Start () {	
	}

	// Update is called once per frame
	void Update () {
	}


}
