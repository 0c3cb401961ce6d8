/*
 * Drives a colored, looping backdrop for a climbing camera. Update keeps two loop objects
 * leapfrogging above the camera once its top nears StarHeight, and a replay hides them again.
 * ChangeTheme swaps sprites, sets each component's saturation texture and caches that texture's
 * pixels as a gradient. That has to happen before ChangeEnvironment, because recoloring an element
 * samples the gradient. ChangeEnvironment places one renderer per element and starts a coroutine
 * per renderer that loads the texture and either shows it as is or recolors it through
 * BackgroundWorker, naming each made sprite so DestroyMadeSprite knows what to free.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable pair of a resource path and a world size for one background element.
/// </summary>
[Serializable]
public class EnvEleData
{
    public string TexturePath;

    public Vector2 Size;
}

public class SaturationBG : MonoBehaviour
{
    private static readonly string BG_ELEMENTS_DYNAMIC = "dynamic";
    private static readonly string BG_ELEMENTS_COMMON = "common";
    public List<SpriteRenderer> Components;

    public SpriteRenderer Background;

    public SpriteRenderer BackgroundLoop;

    public GameObject Loop1;

    public GameObject Loop2;


    /// <summary>
    /// World height that divides element positions and sizes into the fractions used to place them
    /// on the gradient.
    /// </summary>
    public float MaxHeight = 100;

    public float StarHeight = 80;

    public float LoopSize = 40;
    /// <summary>
    /// Added to the camera's y to get the height its top edge is tested at.
    /// </summary>
    public float CameraHeight = 10;

    private GameObject curLoop;
    private bool isLoop;
    public Color[] gradientBGColors;

    private EnvironmentDef currentEnviroment;
    private ThemeDef currentTheme;

    void Start()
    {
        isLoop = false;

        // On replay the loops are hidden and isLoop is cleared, so Update waits for StarHeight
        // again.
        Game.Instance.OnLateReplay += () =>
       {
           isLoop = false;
           Loop1.SetActive(false);
           Loop2.SetActive(false);
       };
    }

    void Update()
    {

        if (!isLoop)
        {
            // Example with StarHeight 80 and LoopSize 40: Loop1 goes to 80, Loop2 goes to 120, and
            // Loop2 becomes curLoop.
            if (Game.Instance.GameCamera.transform.position.y + CameraHeight >= StarHeight)
            {
                isLoop = true;
                Loop1.SetActive(true);
                Loop2.SetActive(true);
                Loop1.transform.position = new Vector3(0, StarHeight, 110);
                Loop2.transform.position = new Vector3(0, StarHeight + LoopSize, 110);
                curLoop = Loop2;
            }
        }
        else
        {
            // When the camera top reaches curLoop's y plus LoopSize, the other object is moved one
            // LoopSize above curLoop and takes its place. With Loop2 at 120 this fires at 160 and
            // moves Loop1 to 160, then at 200 Loop2 goes to 200; z stays 110.
            if (Game.Instance.GameCamera.transform.position.y + CameraHeight >= curLoop.transform.position.y + LoopSize)
            {
                if (curLoop == Loop1)
                {
                    Loop2.transform.position = new Vector3(0, Loop1.transform.position.y + LoopSize, 110);
                    curLoop = Loop2;
                }
                else
                {
                    Loop1.transform.position = new Vector3(0, Loop2.transform.position.y + LoopSize, 110);
                    curLoop = Loop1;
                }
            }
        }
    }

    public void ChangeTheme(ThemeDef theme)
    {
        // The same theme returns early, so the material updates and GetPixels run only when the
        // theme changes.
        if (currentTheme == theme)
        {
            return;
        }

        currentTheme = theme;
        for (int i = 0; i < Components.Count; i++)
        {
            // Reading material gives each renderer its own material instance, so the texture is
            // set per renderer.
            Components[i].material.SetTexture("_SaturationTex", theme.FilterColorTex);
        }

        Background.sprite = theme.BackgroundSpr;
        BackgroundLoop.sprite = theme.BackgroundLoopSpr;

        // GetPixels needs a readable texture; these colors are the gradient that
        // LinearSampleVerticle reads.
        gradientBGColors = theme.FilterColorTex.GetPixels();
    }

    /// <summary>
    /// Records the environment and returns the iterator without running it; the caller has to
    /// iterate it, as ThemeMgr does by yielding it from a coroutine.
    /// </summary>
    public IEnumerator ChangeEnvironment(EnvironmentDef def)
    {
        currentEnviroment = def;
        return ChangeEnvironmentInternal(def);
    }

    private IEnumerator ChangeEnvironmentInternal(EnvironmentDef def)
    {
        for (int i = 0; i < Components.Count; i++)
        {
            SpriteRenderer rend = Components[i];
            // Surplus renderers are hidden; sprites named "common" have their loaded texture
            // unloaded, and the sprites made here are destroyed with any texture made here.
            if (i >= def.Elements.Count)
            {
                rend.gameObject.SetActive(false);
                // The sprite's texture is read here, before DestroyMadeSprite may destroy the
                // sprite.
                if (rend.sprite != null && rend.sprite.name.StartsWith(BG_ELEMENTS_COMMON))
                {
                    Resources.UnloadAsset(rend.sprite.texture);
                }
                DestroyMadeSprite(rend.sprite);
                rend.sprite = null;
                continue;
            }

            EnvironmentEle ele = def.Elements[i];
            if (ele == null)
            {
                continue;
            }
            rend.transform.localPosition = ele.Position;
            rend.transform.localScale = ele.Scale;
            rend.transform.localRotation = Quaternion.Euler(ele.Rotation);

            rend.transform.gameObject.SetActive(true);

            rend.sortingOrder = ele.SortingOrder;

            // bound.y is the element's bottom edge and bound.w its height, both divided by
            // MaxHeight: Position.y 50, Size.y 10, Scale.y 2 and MaxHeight 100 give 0.4 and 0.2.
            Vector4 bound;
            bound.x = 0;
            bound.y = (ele.Position.y - (ele.Size.y * ele.Scale.y / 2)) / MaxHeight;
            bound.z = 1;
            bound.w = (ele.Size.y * ele.Scale.y) / MaxHeight;
            // Each element loads and recolors on its own coroutine; the single yield below does
            // not wait for them, so sprites can appear after ChangeEnvironment has ended.
            StartCoroutine(ApplyShaderColor(rend, ele, bound));
        }

        yield return null;
    }

    private IEnumerator ApplyShaderColor(SpriteRenderer render, EnvironmentEle envData, Vector4 bound)
    {
        ResourceRequest req = Resources.LoadAsync<Texture2D>(envData.TexturePath);
        yield return req;
        Texture2D baseTex = req.asset as Texture2D;
        if (envData.IgnoreColor)
        {
            // This reduces to texture height over Size.y, so the sprite is Size.y world units
            // tall: a 512 pixel texture with Size.y 4 gives 128.
            float pixelPerUnit = 100.0f / ((envData.Size.y * 100) / baseTex.height);
            DestroyMadeSprite(render.sprite);
            render.sprite = Sprite.Create(baseTex, new Rect(0, 0, baseTex.width, baseTex.height), new Vector2(0.5f, 0.5f),
                pixelPerUnit);
            // The common prefix marks a sprite on a loaded texture, which DestroyMadeSprite frees
            // without destroying the texture.
            render.sprite.name = BG_ELEMENTS_COMMON + "_" + envData.Name;
        }
        else
        {
            Texture2D finalTex;
            finalTex = new Texture2D(baseTex.width, baseTex.height);
            Color[] outputs = null;

            // Pixels are read here and the loop runs through BackgroundWorker; the filter height
            // passed in is the span that gradient positions are scaled by.
            BackgroundWorker.SpawnJob(ShaderColorThread(baseTex.width, baseTex.height, Game.Instance.ThemeMgr.CurTheme.FilterColorTex.height,
                baseTex.GetPixels(), bound, (outputCol) => {
                outputs = outputCol;
            }));

            // Polls once a frame until the job's callback hands back the recolored pixels.
            while (outputs == null)
            {
                yield return null;
            }

            finalTex.SetPixels(outputs);
            finalTex.Apply();
            // Once its pixels are copied into finalTex, the loaded source texture is unloaded.
            Resources.UnloadAsset(baseTex);
            float pixelPerUnit = 100.0f / ((envData.Size.y * 100) / finalTex.height);
            DestroyMadeSprite(render.sprite);
            render.sprite = Sprite.Create(finalTex, new Rect(0, 0, finalTex.width, finalTex.height), new Vector2(0.5f, 0.5f),
                pixelPerUnit);
            // The dynamic prefix makes DestroyMadeSprite destroy finalTex along with the sprite.
            render.sprite.name = BG_ELEMENTS_DYNAMIC + "_" + envData.Name;
        }

        yield return null;
    }

    /// <summary>
    /// Destroys a sprite that ApplyShaderColor made, and its texture too when that was made here
    /// ("dynamic"); a "common" texture is a loaded asset. Other sprites are assets and stay.
    /// </summary>
    private void DestroyMadeSprite(Sprite sprite)
    {
        if (sprite == null || !(sprite.name.StartsWith(BG_ELEMENTS_DYNAMIC) || sprite.name.StartsWith(BG_ELEMENTS_COMMON)))
        {
            return;
        }
        if (sprite.name.StartsWith(BG_ELEMENTS_DYNAMIC))
        {
            Destroy(sprite.texture);
        }
        Destroy(sprite);
    }

    private IEnumerator ShaderColorThread(int maxWidth, int maxHeight, int filterHeight, Color[] bufferBaseText, 
        Vector4 bound, Action<Color[]> onDone)
    {
        Color[] outputCol = new Color[maxWidth * maxHeight];

        for (int x = 0; x < maxWidth; x++)
        {
            for (int y = 0; y < maxHeight; y++)
            {
                // Source and output share the row-major index, width times y plus x.
                Color baseCol = bufferBaseText[maxWidth * y + x];
                // Maps the pixel's row to a place on the gradient: bound values 0.4 and 0.2 with
                // filter height 10 give 4 at the bottom row, rising toward 6 at the top.
                float percent = (bound.y + (bound.w * y / maxHeight)) * filterHeight;

                Color filter = LinearSampleVerticle(percent);

                float h, s, l;

                Color.RGBToHSV(filter, out h, out s, out l);

                Color extreme = Color.HSVToRGB(h, 1, 1);

                // The filter's HSV value, held in l, becomes -1..1 around 0.5; its saturation,
                // scaled by 0.8, pulls the midpoint color from grey toward the filter's fully
                // saturated hue.
                float exP = (l - 0.5f) * 2;

                float sFactor = s * 0.8f;

                Color.RGBToHSV(baseCol, out h, out s, out l);

                float beforeCol = l;

                Color target = Color.Lerp(new Color(0.5f, 0.5f, 0.5f), extreme, sFactor);

                Color final;

                // Blend3 maps the source value onto black, target and white. With exP 0 the else
                // branch gives pos 2l-1, so value 0 gives black, 0.5 the target and 1 white; a
                // positive exP lifts dark values toward target and white, a negative one pulls
                // bright values toward black.
                if (exP > 0)
                {
                    final = Blend3(Color.black, target, Color.white, 2 * (1 - exP) * (beforeCol - 1) + 1);
                    final.a = baseCol.a;
                }
                else
                {
                    final = Blend3(Color.black, target, Color.white, 2 * (1 + exP) * (beforeCol) - 1);
                    final.a = baseCol.a;
                }
                outputCol[y * maxWidth + x] = final;
            }
        }
        onDone(outputCol);
        yield break;
    }

    Color LinearSampleVerticle(float y)
    {
        // Blends the two gradient entries around y, with indices clamped to the array: y 4.25
        // gives 75 percent of entry 4 and 25 percent of entry 5.
        int floor = Mathf.FloorToInt(y);
        int ceil = Mathf.CeilToInt(y);

        float t = y - floor;

        Color floorCol = gradientBGColors[Mathf.Clamp(floor, 0, gradientBGColors.Length - 1)];
        Color ceilCol = gradientBGColors[Mathf.Clamp(ceil, 0, gradientBGColors.Length - 1)];

        return Color.Lerp(floorCol, ceilCol, t);
    }

    Color Blend3(Color left, Color main, Color right, float pos)
    {
        // pos from -1 to 0 runs from left to main, and from 0 to 1 from main to right; Color.Lerp
        // clamps its factor, so values past the ends give left or right.
        if (pos < 0)
        {
            return Color.Lerp(left, main, pos + 1);
        }
        if (pos > 0)
        {
            return Color.Lerp(main, right, pos);
        }

        return main;
    }
}
