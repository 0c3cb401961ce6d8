/*
 * Loads theme assets, applies them to the background and shader globals, and chooses which row and
 * sprites new flowers get. The constructor picks a low or full theme folder from the graphics
 * option. SetTheme loads a ThemeDef from that folder and, on the full profile, picks a random
 * environment and runs ApplyTheme, which hands the theme to SaturationBG before its environment.
 * UpdateTreeHeight tracks the tree's height against the theme's rows to set the odds that
 * ApplyTheme(Flower) uses the lower or upper row, and SetFlower sets the flower elements it draws
 * from.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

public class ThemeMgr
{
    private int rowIndex;
    private float rowFlowerPercent;
    private int secondFlowerIndex;
    private int curThemeIndex;
    private int curEnviromentIndex;

    private SaturationBG bg;

    private float treeHeight;

    private FlowerData flowerData;
    private List<FlowerDataEle> flowerEles;
    private List<string> selectedFlower;

    private bool isLowProfile;

    private ThemeDef curTheme;
    public ThemeDef CurTheme
    {
        get { return curTheme; }
    }

    public EnvironmentDef CurrentEnv
    {
        // Reads curTheme, so a theme must be loaded first.
        get { return curTheme.Environments[curEnviromentIndex]; }
    }

    public FlowerData Flowers
    {
        get { return flowerData; }
    }

    private string path;


    public ThemeMgr(SaturationBG bg, FlowerData flowerData)
    {
        isLowProfile = GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.BACKGROUND_LEVEL) == 0;
        if (isLowProfile)
        {
            // The low profile copies the y scale into x and gives the background the opaque
            // material.
            bg.Background.transform.localScale = new Vector3(bg.Background.transform.localScale.y,
                bg.Background.transform.localScale.y,
                bg.Background.transform.localScale.z);
            bg.Background.material = Game.Instance.OpaqueTex;
            path = "Configs/Low_Themes/";
        }
        else
        {
            path = "Configs/Themes/";
        }
        curThemeIndex = -1;
        flowerEles = new List<FlowerDataEle>();
        selectedFlower = new List<string>();
        this.bg = bg;
        rowIndex = 0;
        rowFlowerPercent = 1;
        secondFlowerIndex = 1;
        this.flowerData = flowerData;
    }

    public void Reset()
    {
        rowIndex = 0;
        secondFlowerIndex = 1;
        UpdateTreeHeight(0);
    }

    public void UpdateTreeHeight(float height)
    {
        // Above MaxThemeHeight the value 20 passes the over-10 test in ApplyTheme(Flower), which
        // then picks any row with equal odds.
        if (height > curTheme.MaxThemeHeight)
        {
            rowFlowerPercent = 20;
            return;
        }
        treeHeight = height / curTheme.MaxThemeHeight;
        // Row heights are fractions of MaxThemeHeight; below the current row every flower comes
        // from that row.
        if (treeHeight < curTheme.Rows[rowIndex].Height)
        {
            rowFlowerPercent = 1;
            return;
        }

        // The pair moves up at most one row per call and stops at the last row.
        if (treeHeight > curTheme.Rows[secondFlowerIndex].Height)
        {
            rowIndex = Mathf.Min(rowIndex + 1, curTheme.Rows.Count - 1);
            secondFlowerIndex = Mathf.Min(rowIndex + 1, curTheme.Rows.Count - 1);
        }

        float change = curTheme.Rows[secondFlowerIndex].Height - curTheme.Rows[rowIndex].Height;
        if (Mathf.Approximately(change, 0))
        {
            rowFlowerPercent = 1;
        }
        else
        {
            // The odds of the lower row fall linearly across the gap: rows at 0.2 and 0.5 with
            // treeHeight 0.35 give 1 - 0.15/0.3 = 0.5.
            float curP = treeHeight - curTheme.Rows[rowIndex].Height;
            float max = curTheme.Rows[secondFlowerIndex].Height - curTheme.Rows[rowIndex].Height;
            rowFlowerPercent = 1 - curP / max;
        }
    }

    public IEnumerator SetTheme(string name, Action finishApplyThemeCallback = null)
    {

        if (curTheme != null)
        {
            Resources.UnloadAsset(curTheme);
        }

        // Loads only when no theme is held or the name differs, from the folder chosen in the
        // constructor.
        if (curTheme == null || !curTheme.name.Equals(name))
        {
            curTheme = Resources.Load<ThemeDef>(path + name);
        }

        // The low profile swaps only the two background sprites and skips the environment.
        if (isLowProfile)
        {
            bg.Background.sprite = curTheme.BackgroundSpr;
            bg.BackgroundLoop.sprite = curTheme.BackgroundLoopSpr;
            yield return null;
        }
        else
        {
            curEnviromentIndex = UnityEngine.Random.Range(0, curTheme.Environments.Count);
            yield return (ApplyTheme());
        }
        if (finishApplyThemeCallback != null)
        {
            finishApplyThemeCallback();
        }
        yield return null;
    }

    public IEnumerator SetTheme(int index)
    {
        curThemeIndex = index;
        curEnviromentIndex = UnityEngine.Random.Range(0, curTheme.Environments.Count);
        yield return ApplyTheme();
    }

    public void SetFlower(List<string> names)
    {
        List<int> newFlower = new List<int>(names.Count);
        List<FlowerDataEle> newFlowerEle = new List<FlowerDataEle>(names.Count);
        List<string> newSelectedFlower = new List<string>(names.Count);

        for (int i = 0; i < names.Count; i++)
        {
            // Names already selected keep their loaded element, while new names are looked up
            // after the loop and appended; with [b] selected and names [a, b, c] the list becomes
            // b, a, c.
            int find = selectedFlower.FindIndex(x => x.Equals(names[i]));
            if (find != -1)
            {
                newFlowerEle.Add(flowerEles[find]);
                newSelectedFlower.Add(names[i]);
            }
            else
            {
                newFlower.Add(i);
            }
        }

        for (int i = 0; i < newFlower.Count; i++)
        {
            newFlowerEle.Add(flowerData.FindByKey(names[newFlower[i]], FlowerRarity.Any));
            newSelectedFlower.Add(names[newFlower[i]]);
        }
        selectedFlower = newSelectedFlower;
        flowerEles = newFlowerEle;
    }

    IEnumerator ApplyTheme()
    {
        // The theme goes first, because recoloring the environment samples the gradient that
        // ChangeTheme caches.
        bg.ChangeTheme(curTheme);
        Shader.SetGlobalTexture("_BackgroundTex", curTheme.BackgroundTex);
        Shader.SetGlobalColor("GroundCol", curTheme.BackgroundTex.GetPixel(0, 0));
        yield return bg.ChangeEnvironment(CurrentEnv);
        // Assets no longer referenced after the switch are unloaded before row tracking restarts.
        yield return Resources.UnloadUnusedAssets();
        rowIndex = 0;
        rowFlowerPercent = 1;
        secondFlowerIndex = 1;
    }

    public void ApplyTheme(Flower flower)
    {
        ThemeRow curRow;
        // Only the 20 set past MaxThemeHeight exceeds 10 here; otherwise rowFlowerPercent is the
        // chance of picking the lower row.
        if (rowFlowerPercent > 10)
        {
            int index = UnityEngine.Random.Range(0, curTheme.Rows.Count);
            curRow = curTheme.Rows[index];
        }
        else
        {
            float rand = UnityEngine.Random.Range(0, 1f);
            if (rand < rowFlowerPercent)
            {
                curRow = curTheme.Rows[rowIndex];
            }
            else
            {
                curRow = curTheme.Rows[secondFlowerIndex];
            }
        }

        int flowerIndex = UnityEngine.Random.Range(0, flowerEles.Count);

        // Flower.Renders needs at least LayerCount entries; each layer sprite comes from the
        // element in order.
        for (int i = 0; i < flowerEles[flowerIndex].LayerCount; i++)
        {
            flower.Renders[i].sprite = flowerEles[flowerIndex].Get(i);
        }
        flower.ParticleColor = flowerEles[flowerIndex].ParticleColor;

        flower.SetFlowerRarity(flowerEles[flowerIndex].Rarity);
    }


    public bool IsThemeSuffleSetting()
    {
        // Any nonzero PlayerPrefs value under Shuffle counts as on, and a missing key counts as
        // off.
        return PlayerPrefs.GetInt("Shuffle", 0) != 0;
    }
    public string GetSelectedThemeID()
    {
        return ProfileMgr.Instance.Inventory.SelectedTheme;
    }
    public List<string> GetSelectedFlowerID()
    {
        return ProfileMgr.Instance.Inventory.SelectedFlowerList;
    }
}
