/*
 * Asset describing a theme: colour filter texture, background images, a maximum height, height
 * rows with flower colour settings, and environments.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ThemeRow
{
    public float Height;
    public FlowerColorDef FlowerSetting;
}
public class ThemeDef : ScriptableObject
{
    // WaterFall
    public Texture2D FilterColorTex;

    // Image
    public Sprite BackgroundSpr = null;
    public Sprite BackgroundLoopSpr = null;
    public Texture2D BackgroundTex = null;

    public float MaxThemeHeight;

    public List<ThemeRow> Rows;
    public List<EnvironmentDef> Environments;
}
