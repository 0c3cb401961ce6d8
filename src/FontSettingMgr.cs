using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the font set of the current language and applies the header styles of CustomText.
/// The sets come from the FontHeaderSettingDef at Resources/Configs/FontHeaderSetting; fonts
/// are loaded from Resources/Fonts/&lt;fontName&gt;.
/// </summary>
public class FontSettingMgr : Singleton<FontSettingMgr>
{
    const string SETTING_PATH = "Configs/FontHeaderSetting";
    const string FONT_PATH = "Fonts/";

    FontHeaderSettingDef settingDef;
    Language currentLanguage;
    SettingLanguage languageSetting;
    Font languageFont;
    SettingLanguage lowSetting;
    Font lowFont;

    /// <summary>
    /// Starts with the English set, so texts shown before BootLoader sets the language are styled.
    /// </summary>
    public FontSettingMgr()
    {
        settingDef = Resources.Load<FontHeaderSettingDef>(SETTING_PATH);
        lowSetting = GetSetting(FontModular.LOW_SETTING);
        lowFont = Resources.Load<Font>(FONT_PATH + lowSetting.fontName);
        InitLanguage(Language.English);
    }

    public void InitLanguage(Language language)
    {
        currentLanguage = language;
        languageSetting = GetSetting(GetModular(language));
        languageFont = Resources.Load<Font>(FONT_PATH + languageSetting.fontName);
    }

    /// <summary>
    /// Sets font, colour and size from the text's header, and the colour and distance of its
    /// Outline (stroke) and Shadow (drop shadow) effects. A header the set does not list, such as
    /// FontStyle.None, changes nothing.
    /// </summary>
    public void ApplySetting(CustomText text)
    {
        HeaderStyle style = text.GetComponent<HeaderStyle>();
        SettingLanguage setting = languageSetting;
        Font font = languageFont;
        FontStyle header = style.header;
        // On the low font level a text marked for it takes its low header from the low set.
        if (style.IsApplyLowSetting && style.headerLowSetting != FontStyle.None &&
            GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.FONT_LEVEL) == 0)
        {
            setting = lowSetting;
            font = lowFont;
            header = style.headerLowSetting;
        }

        HeaderStyleSetting headerSetting = System.Array.Find(setting.headers, h => h.fontHeader == header);
        if (headerSetting == null)
            return;

        text.font = font;
        text.fontStyle = setting.FontStyleType;
        text.color = headerSetting.color;
        text.fontSize = Mathf.RoundToInt(headerSetting.size * GetScale(style));
        // Outline derives from Shadow: an Outline takes the stroke, any other Shadow the drop shadow.
        foreach (Shadow effect in text.GetComponents<Shadow>())
        {
            DropShadowSetting effectSetting = effect is Outline ? headerSetting.stroke : headerSetting.dropShadow;
            effect.effectColor = effectSetting.color;
            effect.effectDistance = effectSetting.distance;
        }
    }

    /// <summary>
    /// The size scale the style gives the current language; 1 when it lists none.
    /// </summary>
    float GetScale(HeaderStyle style)
    {
        foreach (ScaleLanguageTextSetting scale in style.scaleText)
        {
            if (scale.language == currentLanguage)
                return scale.scale;
        }
        return 1f;
    }

    SettingLanguage GetSetting(FontModular modular)
    {
        return System.Array.Find(settingDef.Settings, s => s.fontModular == modular);
    }

    /// <summary>
    /// Follows the script groups named in FontModular.
    /// </summary>
    static FontModular GetModular(Language language)
    {
        switch (language)
        {
            case Language.French:
            case Language.German:
            case Language.Spanish:
            case Language.Russian:
                return FontModular.EUROPE;
            case Language.Thai:
                return FontModular.ASIAN_THAI;
            case Language.Chinese:
                return FontModular.ASIAN_CHINESE;
            case Language.Korean:
                return FontModular.ASIAN_KOREAN;
            default:
                return FontModular.ENGLISH;
        }
    }
}
