/*
 * Picks a graphics quality level at startup and turns it into option levels for each feature, a
 * shader LOD cap, a Unity quality preset, a screen-scale cap and a vsync setting. Init starts from
 * the graphics tier and lets a match in a bundled per-device text list replace it; that lookup is
 * cached in PlayerPrefs. It then applies screen scaling and the option values. Next,
 * ApplyGPUOverride lowers the flower level on older Adreno GPUs, and the vsync setting is derived
 * from the FPS option last. Other code reads the results through GetQualityLevel and
 * GetGameOption.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using System.Text.RegularExpressions;

public static class GraphicProfiler
{
    /// <summary>
    /// PlayerPrefs key: -1 (absent) means no lookup has been done yet, -2 means the lookup found no
    /// match, and any other value is a cached QualityLevel.
    /// </summary>
    private static readonly string OVERRIDE_PROFILE_CACHE = "OverrideGraphicProfile";
    public enum GameOption
    {
        FPS_LEVEL = 0, //30 or 60 fps
        GAME_EFFECT_LEVEL,
        BACKGROUND_LEVEL,
        FLOWER_LEVEL,
        DECORATION_LEVEL,
        FONT_LEVEL,
        MUSIC_LEVEL,
        BLOOM_LEVEL,
        COUNT
    }

    public enum QualityLevel
    {
        LOW = 0,
        HIGH,
        VERY_HIGH
    }

    private static QualityLevel qualityLevel;

    public static int LOW_SHADER_LOD = 300;
    public static int HIGH_SHADER_LOD = 2000;

    /// <summary>
    /// One slot for each GameOption, indexed by the enum value; every slot is 0 until Init sets it.
    /// </summary>
    private static int[] gameOptions = new int[(int)GameOption.COUNT];

    public static QualityLevel GetQualityLevel()
    {
        return qualityLevel;
    }

    static void SetGameOption(GameOption option, int value)
    {
        gameOptions[(int)option] = value;
    }

    public static int GetGameOption(GameOption option)
    {
        return gameOptions[(int)option];
    }

    public static void Init()
    {
        // Tier1 is Unity's lowest graphics tier; every other tier starts as HIGH.
        GraphicsTier tier = Graphics.activeTier;
        if (tier == GraphicsTier.Tier1)
        {
            qualityLevel = QualityLevel.LOW;
        }
        else
        {
            qualityLevel = QualityLevel.HIGH;
        }
        
        QualityLevel lookupQuality = QualityLevel.LOW;
        if(LookupOverride(ref lookupQuality))
        {
            qualityLevel = lookupQuality;
        }

        float dpi = Singleton<DisplayDevice>.Instance.GetDPI();
        // Physical size in inches. For example, 1080x1920 pixels at 480 dpi gives 2.25 by 4 inches
        // and a diagonal of about 4.59.
        float width = Screen.width / Screen.dpi;
        float height = Screen.height / Screen.dpi;

        float screenSize = Mathf.Sqrt(width * width + height * height);


        // True for diagonals over 6.5 inches, which get the lower pixel-density caps.
        bool largeScreen = screenSize > 6.5f;
        float maxPixel = largeScreen ? 290 : 326;

        if (qualityLevel == QualityLevel.LOW)
        {
            maxPixel = largeScreen ? 132 : 196; 
        }

        // With the 4.59-inch example, HIGH quality and a device DPI of 480, the scale is 326 / 480
        // ≈ 0.68 and the screen is scaled down; a scale of 1 or more leaves it unchanged, so this
        // only ever lowers resolution.
        float scale = maxPixel / dpi;

        if (scale < 1.0f)
        {
            Singleton<DisplayDevice>.Instance.SetScreenScale(scale);
        }

        if (qualityLevel == QualityLevel.LOW)
        {
            SetGameOption(GameOption.FPS_LEVEL, 0);
            SetGameOption(GameOption.GAME_EFFECT_LEVEL, 0);
            SetGameOption(GameOption.BACKGROUND_LEVEL, 0);
            SetGameOption(GameOption.FLOWER_LEVEL, 0);
            SetGameOption(GameOption.DECORATION_LEVEL, 0);
            SetGameOption(GameOption.FONT_LEVEL, 0);
            SetGameOption(GameOption.MUSIC_LEVEL, 0);
            SetGameOption(GameOption.BLOOM_LEVEL, 0);            
            Shader.globalMaximumLOD = LOW_SHADER_LOD;
            QualitySettings.SetQualityLevel(0);
        }
        else
        {
            SetGameOption(GameOption.FPS_LEVEL, 1);
            SetGameOption(GameOption.GAME_EFFECT_LEVEL, 1);
            SetGameOption(GameOption.BACKGROUND_LEVEL, 1);
            SetGameOption(GameOption.FLOWER_LEVEL, 1);
            SetGameOption(GameOption.DECORATION_LEVEL, 1);
            SetGameOption(GameOption.FONT_LEVEL, 1);
            SetGameOption(GameOption.MUSIC_LEVEL, 1);
            SetGameOption(GameOption.BLOOM_LEVEL, 1); 
            Shader.globalMaximumLOD = HIGH_SHADER_LOD;
            QualitySettings.SetQualityLevel(2);
        }

        // Runs after the options are set, so the flower level it lowers is not overwritten.
        ApplyGPUOverride();

        // Level 0 sets vSyncCount 2, which renders on every second vertical blank (30 fps on a 60
        // Hz display); level 1 renders on every blank.
        int fps = GetGameOption(GameOption.FPS_LEVEL);
        if (fps == 0)
        {
            QualitySettings.vSyncCount = 2;
        }
        else
        {
            QualitySettings.vSyncCount = 1;
        }
    }

    //applied when not updated yet hardware profiler list	
    private static void ApplyGPUOverride()
    {
        // Matches "Adreno" with exact casing. For example, "Adreno (TM) 306" is cut to start at
        // "Adreno", its first run of digits is 306, and 306 ≤ 320 sets the flower level to 0.
        int indexAdreano = SystemInfo.graphicsDeviceName.IndexOf("Adreno");
        if (indexAdreano != -1)
        {
            string adrenoStr = SystemInfo.graphicsDeviceName.Substring(indexAdreano);
            int adrenoGPUModel = GetNumberFromString(adrenoStr);
            if (adrenoGPUModel != -1 && adrenoGPUModel <= 320)
            {
                SetGameOption(GameOption.FLOWER_LEVEL, 0);
            }
        }
    }

    /// <summary>
    /// Returns the first run of digits in the string, or -1 when there is none or it does not fit
    /// in an int.
    /// </summary>
    private static int GetNumberFromString(string str)
    {
        string text = Regex.Match(str, @"\d+").Value;
        int number;
        return int.TryParse(text, out number) ? number : -1;
    }

    /// <summary>
    /// Returns the cached result when there is one. Otherwise it scans "model;quality" lines from
    /// the bundled text asset and compares each model with the lower-cased device model, so entries
    /// must be lower-case exact matches. A quality of "1" means HIGH and any other value means LOW.
    /// Trim removes a trailing '\r' before the split, and lines that do not split into exactly two
    /// fields are skipped.
    /// </summary>
    private static bool LookupOverride(ref QualityLevel output)
    {
        int cached = PlayerPrefs.GetInt(OVERRIDE_PROFILE_CACHE, -1);
        if (cached == -2)
        {
            return false;
        }
        if (cached != -1)
        {
            output = (QualityLevel)cached;
            return true;
        }

        string deviceModel = SystemInfo.deviceModel.ToLower();

        TextAsset content = Resources.Load("GraphicProfiler/customDevice") as TextAsset;
        if (content == null)
        {
            return false;
        }

        string[] lines = content.text.Split('\n');

        int lineCount = lines.Length;
        int index = 0;
        while (index < lineCount)
        {
            string line = lines[index].Trim();
            string[] parsedLine = line.Split(';');

            if(parsedLine.Length == 2)
            {
                string device = parsedLine[0];
                string quality = parsedLine[1];
                if(deviceModel.Equals(device))
                {
                    if(quality.Equals("1"))
                    {
                        output = QualityLevel.HIGH;
                    }
                    else
                    {
                        output = QualityLevel.LOW;
                    }
                    PlayerPrefs.SetInt(OVERRIDE_PROFILE_CACHE, (int)output);
                    Resources.UnloadAsset(content);
                    return true;
                }
            }
            ++index;
        }

        // Caching the no-match result as -2 lets later launches skip reading the file.
        PlayerPrefs.SetInt(OVERRIDE_PROFILE_CACHE, -2);
        Resources.UnloadAsset(content);
        return false;
    }

    /// <summary>
    /// Meant to run as a coroutine. Every 2 seconds it sets the target frame rate to a random value
    /// from 60 - downOffset to 59, because the integer Random.Range excludes its upper bound. The
    /// default of 30 gives 30 to 59. It never ends on its own, so it must be stopped from outside.
    /// </summary>
    public static IEnumerator SimulateNotStableFPS(int downOffset = 30)
    {
        while (true)
        {
            Application.targetFrameRate = Random.Range(60 - downOffset, 60);  
            yield return new WaitForSeconds(2);
        } 
    }
}
