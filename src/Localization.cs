using UnityEngine;
using SimpleJSON;

/// <summary>
/// String table of the current language, read from Resources/Localization/&lt;Language&gt; (one
/// JSON object of key to text). Some texts are string.Format templates.
/// </summary>
public class Localization : Singleton<Localization>
{
    const string TABLE_PATH = "Localization/";

    Language currentLanguage;
    JSONNode table;

    /// <summary>
    /// English is loaded at once, so texts shown before BootLoader sets the language are filled.
    /// </summary>
    public Localization()
    {
        SetLanguage(Language.English);
    }

    public void SetLanguage(Language language)
    {
        currentLanguage = language;
        TextAsset asset = Resources.Load<TextAsset>(TABLE_PATH + language.ToString());
        table = JSON.Parse(asset.text);
    }

    public Language GetCurrentLanguage()
    {
        return currentLanguage;
    }

    /// <summary>
    /// A key the table lacks gives the empty string.
    /// </summary>
    public string GetString(string key)
    {
        return table[key].Value;
    }
}
