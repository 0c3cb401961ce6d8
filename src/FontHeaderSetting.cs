/*
 * Serializable data for per-language fonts: a FontHeaderSettingDef asset holds SettingLanguage
 * entries, and each entry has a font, a style and an array of header styles with colour, size,
 * stroke and drop shadow.
 */
using UnityEngine;

[System.Serializable]
public class DropShadowSetting
{
    public Color color;
    public Vector2 distance;
}

[System.Serializable]
public class HeaderStyleSetting
{
    public FontStyle fontHeader;
    public Color color;
    public int size;
    public DropShadowSetting stroke;
    public DropShadowSetting dropShadow;
}

[System.Serializable]
public class SettingLanguage
{
    public FontModular fontModular;
    public string fontName;
    public UnityEngine.FontStyle FontStyleType;
    public HeaderStyleSetting[] headers;
}

public class FontHeaderSettingDef : ScriptableObject
{
    public SettingLanguage[] Settings;
}
