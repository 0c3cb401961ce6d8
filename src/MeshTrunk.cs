/*
 * Builds and animates a trunk as a six-vertex mesh of unit height, stretched by the transform's Y
 * scale and leaning by xMod at the top. Awake makes private material copies. SetSize builds the
 * geometry and places the white touch indicator. StartGrowing and UpdateWaterPercent drive the
 * water shader during play. PlayFX and SuccessGrowing react to the timing result, and PlayGrowAnim
 * raises the top vertices. HibrateAmount sways the mesh, SpawnFlower scatters pooled flowers
 * around it, and ReturnToPool gives those flowers back. trunkVector, the base-to-top offset, is
 * shared by every positioning helper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeshTrunk : MonoBehaviour {
    public Color32 LeftColor;
    public Color32 MiddleColor;
    public Color32 RightColor;
    public Color32 TouchColor;

    [Header("Misc")]
    public MeshFilter Filter;
    public MeshRenderer Render;
    public Material WaterGrow;
    public Material SuccessGrow;
    public Material Transition;
    public SpriteRenderer WhiteRenderer;
    public SpriteRenderer RoundTop;
    public List<ParticleSystem> PerfectParticles, GreatParticles;

    /// <summary>
    /// The reset value for the shader's _WaterPercent, written by Awake, StartGrowing, SetSize and
    /// ReturnToPool.
    /// </summary>
    private const int waterPercentStart = -1;
    private int waterPercentID = 0;

    /// <summary>
    /// Indices 0-2 are the bottom row (right, middle, left) at y 0, and 3-5 are the top row in the
    /// same order at y 1.
    /// </summary>
    private List<Vector3> vertices;
    /// <summary>
    /// Holds a swayed copy of vertices. The mesh shows either this list or vertices, so swaying
    /// never alters the base shape.
    /// </summary>
    private List<Vector3> hibrateVertices;
    private List<int> indices;
    private List<Vector2> uvs;
    private List<Vector2> uv2s;
    private List<Flower> flowers;
    private Mesh mesh;
    /// <summary>
    /// The local offset from the base to the top middle vertex after Y scaling, equal to (xMod,
    /// height).
    /// </summary>
    private Vector2 trunkVector;

    /// <summary>
    /// Holds 1 minus the value passed to SetSize.
    /// </summary>
    private float touchPercent;

    private float trunkHeight;
    private Game.TimingResult playResult;

    public int PerfectCombo { get; set; }

    public Vector2 TrunkVector
    {
        get { return trunkVector; }
    }
    
    /// <summary>
    /// uv.y is world height divided by this, so the bark texture tiles every 8 units and continues
    /// across stacked trunks.
    /// </summary>
    private readonly float TrunkTexHeight = 8f;

    void Awake()
    {
        vertices = new List<Vector3>(6);
        hibrateVertices = new List<Vector3>(6);
        indices = new List<int>();
        uvs = new List<Vector2>();
        uv2s = new List<Vector2>();
        mesh = new Mesh();
        flowers = new List<Flower>();

        // Copies are made so SetFloat and SetColor on this trunk do not change the shared asset or
        // other trunks.
        this.Transition = new Material(this.Transition);
        this.WaterGrow = new Material(this.WaterGrow);

        this.Filter.mesh = mesh;
        this.Render.enabled = false;
        this.Render.material = this.WaterGrow;

        ChangeSortingBeforeBranch();

        this.waterPercentID = Shader.PropertyToID("_WaterPercent");
        this.WaterGrow.SetFloat(this.waterPercentID, waterPercentStart);

        if(this.WhiteRenderer != null) {
            this.WhiteRenderer.gameObject.SetActive(false);
        }
        this.RoundTop.gameObject.SetActive(false);
    }

    /// <summary>
    /// The trunk sorts in the Branch layer at order 1 until success, when ChangeSortingToBase moves
    /// it to the Trunk layer at order 10.
    /// </summary>
    private void ChangeSortingBeforeBranch()
    {
        this.Render.sortingLayerName = "Branch";
        this.Render.sortingOrder = 1;
    }

    private void ChangeSortingToBase()
    {
        this.Render.sortingLayerName = "Trunk";
        this.Render.sortingOrder = 10;
    }

    public void SmallTop() {
        // Narrows the top row to 35% of its x, including the xMod lean. For example, an x of 0.6
        // becomes 0.21. Repeated calls compound, and hibrateVertices is not updated.
        for(int i=3;i<vertices.Count;i++) {
            vertices[i] = new Vector3(vertices[i].x * 0.35f, vertices[i].y, vertices[i].z);
        }
        mesh.SetVertices(this.vertices);
    }

    public void HideShoot() {
    }

    public void ZeroTouchSize() {
        if(this.WhiteRenderer != null) {
            WhiteRenderer.enabled = false;
        }
    }

    public void StartGrowing() {
        this.WaterGrow.SetFloat(this.waterPercentID, waterPercentStart);
        this.Render.material = this.WaterGrow;
        if(this.WhiteRenderer != null) {
            this.WhiteRenderer.gameObject.SetActive(true);
            this.WhiteRenderer.enabled = true;
        }
    }

    public void PlayFX(Game.TimingResult rs) {
        bool isParticleOn = true;

        // At effect level 0, particles and camera shake are skipped, but the perfect text and the
        // combo reset still happen.
        if (GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.GAME_EFFECT_LEVEL) == 0)
        {
            isParticleOn = false;
        }

        playResult = rs;
        switch(rs) {
            case Game.TimingResult.PERFECT:
                ShowPerfectText();
                PerfectCombo = 0;

                if (isParticleOn)
                {
                    int len = this.PerfectParticles.Count;
                    for (int i = 0; i < len; i++)
                    {
                        this.PerfectParticles[i].Play(false);
                    }

                    Game.Instance.GameCamera.ShakeCamera();
                }
                break;
            case Game.TimingResult.GREAT:
                if (isParticleOn)
                {
                    for (int i = 0; i < this.GreatParticles.Count; i++)
                    {
                        this.GreatParticles[i].Play(false);
                    }
                }
                break;
            default :
                break;
        }
    }

    public void SuccessGrowing(Game.TimingResult rs) {
        this.Render.material = this.SuccessGrow;
        if(this.WhiteRenderer != null) {
            this.WhiteRenderer.gameObject.SetActive(false);
        }
        ChangeSortingToBase();
    }

    public void ResetIndicatorColor() {
    }

    public void UpdateWaterPercent(float percent, bool isHighLight) {
        this.WaterGrow.SetFloat(this.waterPercentID, percent);
        if(isHighLight) {
            Game.Instance.WaterIndi.ShowWhiteLayer();
        } else {
            Game.Instance.WaterIndi.HideWhiteLayer();
        }

        // Percent runs along trunkVector from the world position without applying the transform's
        // rotation. For example, percent 0.5, trunkVector (0.2, 3) and a base at (1, 2) give (1.1,
        // 3.5).
        Vector2 highLightPos = this.trunkVector * percent + (Vector2)this.transform.position;
        Game.Instance.SetWaterDistordPos(highLightPos);
    }

    public void InitTrunkMesh(float btmWidth, float topWidth, float height, float xMod, float touchPercent) {
        // SetSize must run first because it fills the lists and trunkVector that the other methods
        // read.
        this.SetSize(btmWidth, topWidth, height, xMod, touchPercent);
        this.InitIndicator(btmWidth, topWidth);
    }

    public void SetSize(float btmWidth, float topWidth, float height, float xMod, float touchPercent) {
        this.touchPercent = 1 - touchPercent;
        this.Render.enabled = true;

        vertices.Clear();
        hibrateVertices.Clear();
        indices.Clear();
        uvs.Clear();
        uv2s.Clear();

        // uv2.x marks bottom (0) or top (1), and uv2.y is world height normalised by the
        // background's MaxHeight.
        float maxHeight = Game.Instance.Background.MaxHeight;

        // Geometry is built at unit height and then stretched by localScale.y = height. Because
        // the x scale stays 1, widths and xMod stay in unscaled local units.
        vertices.Add(new Vector3(btmWidth / 2, 0, 0));
        // uv.x runs 1, 0.5, 0 from right to left. For example, a base at y 4 with height 2 gives a
        // bottom uv.y of 0.5 and a top uv.y of 0.75.
        uvs.Add(new Vector2(1, transform.position.y / TrunkTexHeight));
        uv2s.Add(new Vector2(0, transform.position.y / maxHeight));

        vertices.Add(new Vector3(0, 0, 0));
        uvs.Add(new Vector2(0.5f, transform.position.y / TrunkTexHeight));
        uv2s.Add(new Vector2(0, transform.position.y / maxHeight));

        vertices.Add(new Vector3(-btmWidth / 2, 0, 0));
        uvs.Add(new Vector2(0, transform.position.y / TrunkTexHeight));
        uv2s.Add(new Vector2(0, transform.position.y / maxHeight));

        vertices.Add(new Vector3(topWidth / 2 + xMod, 1, 0));
        uvs.Add(new Vector2(1, (height + transform.position.y) / TrunkTexHeight));
        uv2s.Add(new Vector2(1, (transform.position.y + height) / maxHeight));

        vertices.Add(new Vector3(xMod, 1, 0));
        uvs.Add(new Vector2(0.5f, (height + transform.position.y) / TrunkTexHeight));
        uv2s.Add(new Vector2(1, (transform.position.y + height) / maxHeight));

        vertices.Add(new Vector3(-topWidth / 2 + xMod, 1, 0));
        uvs.Add(new Vector2(0, (height + transform.position.y) / TrunkTexHeight));
        uv2s.Add(new Vector2(1, (transform.position.y + height) / maxHeight));



        // There are two quads, a right strip 0-1-4-3 and a left strip 1-2-5-4, each split into two
        // triangles that share the middle column.
        indices.Add(0);
        indices.Add(1);
        indices.Add(4);
        indices.Add(0);
        indices.Add(4);
        indices.Add(3);

        indices.Add(1);
        indices.Add(2);
        indices.Add(5);
        indices.Add(1);
        indices.Add(5);
        indices.Add(4);

        this.mesh.SetVertices(vertices);
        this.mesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, 0);
        this.mesh.SetUVs(0, this.uvs);
        this.mesh.SetUVs(1, this.uv2s);
        this.transform.localScale = new Vector3(1, height, 1);
        
        trunkHeight = height;

        // A top position of 1 matches the unit-height top row.
        WaterGrow.SetFloat("_TopVertexPos", 1);
        WaterGrow.SetFloat(this.waterPercentID, waterPercentStart);

        this.trunkVector = new Vector2(xMod, height);

        // The sway copy starts identical to the new shape, so HibrateAmount has every index to
        // write.
        for(int i = 0; i < vertices.Count; i++) {
            hibrateVertices.Add(vertices[i]);
        }

        if(this.WhiteRenderer != null) {
            this.WhiteRenderer.enabled = true;
            // This uses the touchPercent parameter, which shadows the field, so the length is the
            // original fraction times height, not 1 minus it.
            this.WhiteRenderer.transform.localScale = new Vector3(this.WhiteRenderer.transform.localScale.x,
                touchPercent * height, this.WhiteRenderer.transform.localScale.z);
            // The indicator sits at the top of the trunk.
            this.WhiteRenderer.transform.localPosition = new Vector3(
                trunkVector.x, trunkVector.y, this.WhiteRenderer.transform.localPosition.z
            );

            // The angle is signed with counterclockwise positive. A trunk leaning right, such as
            // trunkVector (1, 1), gives -45 degrees, which is also passed to the game's water
            // rotation.
            float zRotate = Vector2.SignedAngle(Vector2.up, trunkVector.normalized);
            this.WhiteRenderer.transform.localRotation = Quaternion.Euler(0, 0, zRotate);
            Game.Instance.SetWaterRotation(zRotate);

            this.WhiteRenderer.gameObject.SetActive(true);
        }

        ChangeSortingBeforeBranch();
    }

    /// <summary>
    /// Fades the Transition material's _Color alpha from 1 to 0 over 0.583 seconds at 80% grey,
    /// then switches to SuccessGrow. It does not assign Transition to the renderer itself.
    /// </summary>
    private IEnumerator TransitionTrunkColor() {
        float time = 0.583f;
        float counter = 0;
        Color col = Color.white * 0.8f;
        col.a = 1f;

        yield return new WaitForEndOfFrame();
        while(counter < time) {
            counter += Time.deltaTime;
            col.a = 1f - counter/time;
            this.Transition.SetColor("_Color", col);
            yield return new WaitForEndOfFrame();
        }

        this.Render.material = this.SuccessGrow;
    }

    public void InitIndicator(float btmW, float topW) {
    }

    public void ShowRoundTop() {
        // The cap sits at the trunk top. _UVData packs vertex 3's uv2 and its uv.y so the cap's
        // shader can line its texture up with the trunk's top.
        this.RoundTop.transform.localPosition = this.trunkVector;
        this.RoundTop.material.SetVector("_UVData", 
            new Vector4(this.uv2s[3].x, this.uv2s[3].y, this.uvs[3].y, 0f));

        this.RoundTop.gameObject.SetActive(true);
    }

    public void ReturnToPool() {
        // Resets the renderer and shader to the pre-growth state, then releases every spawned
        // flower and clears the list so none is returned twice.
        this.Render.enabled = false;
        this.Render.material = this.WaterGrow;
        this.WaterGrow.SetFloat(waterPercentID, waterPercentStart);

        for(int i=0;i<flowers.Count;i++) {
            Game.Instance.ObjectSpawner.ReturnAFlower(this.flowers[i].gameObject);
        }
        this.flowers.Clear();
        this.RoundTop.gameObject.SetActive(false);
    }

    /// <summary>
    /// Blanks the pooled perfect-text object's TextMesh and plays it 1.5 units beyond the trunk
    /// top.
    /// </summary>
    public void ShowTextPerfectShoot() {
        Animator anim = Game.Instance.PerfectTexTrunkFX;
        TextMesh text = Game.Instance.PerfectTexTrunkFX.GetComponentInChildren<TextMesh>();
        text.text = string.Empty;
        anim.transform.position = GetMainPosition(1f, 1.5f);
        anim.gameObject.SetActive(true);
        anim.Play("Perfect_Text", -1, 0);
    }

    public void ShowPerfectText() {
        Animator anim = Game.Instance.PerfectTexTrunkFX;
        TextMesh text = Game.Instance.PerfectTexTrunkFX.GetComponentInChildren<TextMesh>();
        text.text = string.Empty;
        anim.transform.position = GetMainPosition(1f, 1.5f);
        anim.gameObject.SetActive(true);
        anim.Play("Perfect_Text", -1, 0);
    }

    public void ShowPerfectBonus() {
        TextMesh text = Game.Instance.HeighBonusFX.GetComponentInChildren<TextMesh>();
        // The bonus shows the combo height value for PerfectCombo divided by 10, followed by "m",
        // placed 0.5 beyond the top.
        text.text = "+" + (GameSetting.Instance.GetHeightComboValue(this.PerfectCombo) / 10).ToString() + "m";

        Animator anim = Game.Instance.HeighBonusFX;
        anim.transform.position = GetMainPosition(1f, 0.5f);
        anim.gameObject.SetActive(true);
        anim.Play("BonusAnim", -1, 0);

        ShowPerfectText();
    }

    public Vector3 GetMainPosition(float percent, float addAmount) {
        // The distance is the trunk length times percent plus addAmount, along the trunk direction
        // rotated by the transform's Z angle. For example, trunkVector (0, 3), percent 1 and add
        // 1.5 give a point 4.5 above the base. A z of -5 draws it in front.
        float magnitude = this.trunkVector.magnitude * percent + addAmount;

        Vector3 fxPos = this.transform.position + (Vector3)(Vector2Extension.Rotate(this.trunkVector.normalized * magnitude, this.transform.localRotation.eulerAngles.z));
        fxPos.z = -5f;

        return fxPos;
    }

    public void SetFinishMaterial() {
        this.Render.material = this.SuccessGrow;
    }

    public void PlayGrowAnim(float heightFrom, bool isStickBonus, System.Action finishCallback = null) {
        // The start fraction is heightFrom over the full height. For example, 1 of 4 starts the
        // top row at 0.25.
        StartCoroutine(this.GrowTrunkAnim(heightFrom / trunkHeight, isStickBonus, finishCallback));
    }

    private IEnumerator GrowTrunkAnim(float startPercent, bool isStickBonus, System.Action finishCallback = null) {
        float speed = 1.5f;
        float counter = startPercent;
        // The counter grows 1.5 per second, so growing from 0 takes about 0.67 seconds. Raising
        // the top row's y makes the trunk extend from the base while keeping its lean.
        while(counter < 1f) {
            counter += Time.deltaTime * speed;
            Vector2 tempPos = this.trunkVector * counter;

            vertices[3] = new Vector3(vertices[3].x, counter, 0);
            vertices[4] = new Vector3(vertices[4].x, counter, 0);
            vertices[5] = new Vector3(vertices[5].x, counter, 0);

            mesh.SetVertices(vertices);
            // The bounds are recalculated so culling uses the new extent.
            mesh.RecalculateBounds();

            if(this.WhiteRenderer != null) {
                this.WhiteRenderer.transform.localPosition = new Vector3(tempPos.x, tempPos.y, this.WhiteRenderer.transform.localPosition.z);
            }

            // With a stick bonus, the bonus and perfect texts ride the growing top.
            if(isStickBonus) {
                Game.Instance.HeighBonusFX.transform.position = GetMainPosition(counter, 0.5f);
                Game.Instance.PerfectTexTrunkFX.transform.position = GetMainPosition(counter, 1.5f);
            }

            yield return null;
        }

        // The last frame can overshoot 1, so the top row is snapped to exactly 1 before the
        // callback runs.
        vertices[3] = new Vector3(vertices[3].x, 1, 0);
        vertices[4] = new Vector3(vertices[4].x, 1, 0);
        vertices[5] = new Vector3(vertices[5].x, 1, 0);

        mesh.SetVertices(vertices);
        mesh.RecalculateBounds();

        if (this.WhiteRenderer != null)
        {
            this.WhiteRenderer.transform.localPosition = 
                new Vector3(this.trunkVector.x, this.trunkVector.y, this.WhiteRenderer.transform.localPosition.z);
        }

        if(finishCallback != null) finishCallback();
    }

    public void HibrateAmount(float btm, float top) {
        // Shifts the bottom row by btm and the top row by top along local x, using the base
        // vertices each time so offsets never accumulate. DoneHibrate shows the unshifted shape
        // again.
        Vector3 btmS = Vector3.right * btm;
        hibrateVertices[0] = vertices[0] + btmS;
        hibrateVertices[1] = vertices[1] + btmS;
        hibrateVertices[2] = vertices[2] + btmS;

        Vector3 topS = Vector3.right * top;
        hibrateVertices[3] = vertices[3] + topS;
        hibrateVertices[4] = vertices[4] + topS;
        hibrateVertices[5] = vertices[5] + topS;
        mesh.SetVertices(hibrateVertices);
    }

    public void DoneHibrate() {
        mesh.SetVertices(vertices);
    }

    public void SpawnFlower(float amount) {
        StartCoroutine(SpawnFlowerCoroutine(amount));
    }

    private IEnumerator SpawnFlowerCoroutine(float amount) {
        float distanceFromBranch = 0.75f;
        // The scatter area starts a quarter trunk below the base, runs 1.5 trunk lengths along it,
        // and spans 0.75 to each side.
        Vector2 startMiddlePoint = (Vector2)transform.position - 0.25f * trunkVector;
        Vector2 mainVector = trunkVector * 1.5f;
        float length = mainVector.magnitude;
        Vector2 nor = mainVector.normalized;

        // The flower count is ceil(amount * length), and the grid is numCol by numCol with numCol
        // = ceil(sqrt(count)), so there are always enough cells. For example, amount 2 with
        // trunkVector (0, 2) gives length 3, 6 flowers, a 3x3 grid, stepX 0.5 and stepY 1. An
        // amount of 0 spawns nothing.
        int numFlowers = Mathf.CeilToInt(amount * length);
        float sqrNumFlowers = Mathf.Sqrt(numFlowers);
        int numCol = Mathf.CeilToInt(sqrNumFlowers);
        Vector2 perpenMain = new Vector2(-nor.y, nor.x);
        Vector2 basePointMatrix = 
            startMiddlePoint - perpenMain * distanceFromBranch;

        float stepX = distanceFromBranch * 2 / numCol;
        float stepY = length / numCol;

        List<Vector2> matrix = new List<Vector2>(numCol*numCol);

        for(int i=0;i<numCol;i++) {
            for(int j=0;j<numCol;j++) {
                matrix.Add(new Vector2(i,j));
            }
        }

        // Random Matrix & Spawn Flower
        for(int i=0;i<numFlowers;i++) {
            // Removing the chosen cell keeps two flowers out of the same cell, and each flower is
            // placed randomly within its cell.
            int matrixIndex = Random.Range(0, matrix.Count);
            Vector2 matrixCell = matrix[matrixIndex];
            matrix.RemoveAt(matrixIndex);

            // Position
            Vector2 finalPos = basePointMatrix + 
                perpenMain * Random.Range(matrixCell.x * stepX, (matrixCell.x+1)*stepX);
            finalPos += nor * Random.Range(matrixCell.y * stepY, (matrixCell.y+1)*stepY);

            // Random Asset
            GameObject flowerObj = Game.Instance.ObjectSpawner.GetARandomFlower(null);
            // A random z between -2 and 0 varies the flowers' depth order.
            flowerObj.transform.position = new Vector3(finalPos.x, finalPos.y, Random.Range(-2f, 0f));

            // Size & Rotation
            float flowerSize = Random.Range(0.7f, 1.1f);
            flowerObj.transform.localScale = new Vector3(flowerSize, flowerSize, flowerSize);
            flowerObj.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360) );
            Flower flo = flowerObj.GetComponent<Flower>();
            // The theme is applied before the grow animation starts.
            Game.Instance.ThemeMgr.ApplyTheme(flo);
            flo.PlayGrowAnim();

            flowers.Add(flo);
            // Flowers appear 0.05 seconds apart.
            yield return new WaitForSeconds(0.05f);
        }
    }
}
