using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A branch built from a baked PrespawnedBranchDef taken from Game's MeshLibrary, from the book
/// whose size is nearest the size asked for. The baked mesh points along local y with its upper
/// side on +x; it is scaled to the asked size and mirrored when the upper side is -x.
/// Each vertex has a GrowStep and a ParentID: step 0 is the stem that takes water, and a vertex
/// of a later step grows out of its parent vertex when the success growth reaches its step.
/// Parents come before their children in the baked order. Leaves and flowers appear at their
/// own step.
/// </summary>
public class PrespawnBranch : MonoBehaviour, IBranch {
    /// <summary>
    /// Grow steps per second of the success growth.
    /// </summary>
    [Header("Growth")]
    public float StepSpeed = 8f;
    public float LeafSize = 0.6f;

    [Header("Misc")]
    public MeshFilter Filter;
    public MeshRenderer Render;
    public Material WaterGrow;
    public Material SuccessGrow;
    public SpriteRenderer TopRenderer;
    public ParticleSystem WhiteParticle;
    public List<ParticleSystem> PerfectParticles, GreatParticles;

    /// <summary>
    /// Water percent -1 shows the branch as empty.
    /// </summary>
    private const int waterPercentStart = -1;
    private int waterPercentID = 0;

    private PrespawnedBranchDef branchDef;
    private List<Vector3> vertices;
    private List<Vector3> growVertices;
    private List<Vector3> hibrateVertices;
    private Mesh mesh;
    private ParticleSystem.ShapeModule whiteShape;

    /// <summary>
    /// Baked units to local units, x already mirrored.
    /// </summary>
    private Vector2 bakeScale;
    private float branchWidth;
    /// <summary>
    /// Length of the stem that takes water, where the marked zone ends.
    /// </summary>
    private float branchHeight;
    /// <summary>
    /// The farthest vertex along the axis.
    /// </summary>
    private float branchLength;
    private bool isDeco;

    private int maxStep;
    private float finalStep;
    private List<bool> useFlower;
    private List<bool> leafSpawned;
    private List<bool> flowerSpawned;
    private List<GameObject> leaves;
    private List<Flower> flowers;
    private bool growUseParticle;

    private Coroutine growOutRoutine;
    private Coroutine successRoutine;
    private Coroutine hibrateRoutine;

    void Awake() {
        vertices = new List<Vector3>();
        growVertices = new List<Vector3>();
        hibrateVertices = new List<Vector3>();
        mesh = new Mesh();
        mesh.MarkDynamic();
        useFlower = new List<bool>();
        leafSpawned = new List<bool>();
        flowerSpawned = new List<bool>();
        leaves = new List<GameObject>();
        flowers = new List<Flower>();

        // Per-instance copies, since each branch has its own colour and water level.
        this.WaterGrow = new Material(this.WaterGrow);
        this.SuccessGrow = new Material(this.SuccessGrow);

        this.Filter.mesh = mesh;
        this.Render.enabled = false;
        this.Render.material = this.WaterGrow;
        this.Render.sortingLayerName = "Branch";
        this.Render.sortingOrder = 0;

        this.waterPercentID = Shader.PropertyToID("_WaterPercent");
        this.WaterGrow.SetFloat(this.waterPercentID, waterPercentStart);

        if(this.WhiteParticle != null) {
            this.whiteShape = this.WhiteParticle.shape;
        }
        this.TopRenderer.gameObject.SetActive(false);
    }

    private BranchBook PickBook(float width, float height) {
        List<BranchBook> books = Game.Instance.MeshLibrary.Books;
        BranchBook best = books[0];
        float bestDistance = float.MaxValue;
        for(int i = 0; i < books.Count; i++) {
            Vector2 diff = books[i].Size - new Vector2(width, height);
            float distance = diff.x * diff.x + diff.y * diff.y;
            if(distance < bestDistance) {
                bestDistance = distance;
                best = books[i];
            }
        }
        return best;
    }

    public void SetSize(float width, float height, float greatPercent, float perfectPercent, Color32 color, bool isRight, bool isDeco = false) {
        this.Render.enabled = true;
        this.isDeco = isDeco;

        BranchBook book = PickBook(width, height);
        this.branchDef = book.Pages[Random.Range(0, book.Pages.Count)];

        float upSide = isRight ? 1f : -1f;
        this.bakeScale = new Vector2(width / book.Size.x * upSide, height / book.Size.y);
        this.branchWidth = width;
        this.branchHeight = height;

        vertices.Clear();
        growVertices.Clear();
        hibrateVertices.Clear();
        this.branchLength = height;
        this.maxStep = 0;
        for(int i = 0; i < branchDef.Vertices.Count; i++) {
            Vector3 v = branchDef.Vertices[i];
            Vector3 local = new Vector3(v.x * bakeScale.x, v.y * bakeScale.y, v.z);
            vertices.Add(local);
            growVertices.Add(local);
            hibrateVertices.Add(local);
            this.branchLength = Mathf.Max(this.branchLength, local.y);
            if(branchDef.GrowStep[i] > this.maxStep) {
                this.maxStep = branchDef.GrowStep[i];
            }
        }

        int[] tris = (int[])branchDef.Indices.Clone();
        if(upSide < 0) {
            // Mirroring turns the triangles over, so each is wound the other way round.
            for(int i = 0; i + 2 < tris.Length; i += 3) {
                int swap = tris[i + 1];
                tris[i + 1] = tris[i + 2];
                tris[i + 2] = swap;
            }
        }

        // Cleared first, since the last page may have had more vertices than this one.
        this.mesh.Clear();
        ShowGrowStep(0);
        this.mesh.SetIndices(tris, MeshTopology.Triangles, 0);
        this.mesh.SetUVs(0, branchDef.Uvs);
        this.mesh.RecalculateBounds();

        WaterGrow.SetFloat("_TopVertexPos", branchLength);
        WaterGrow.SetFloat(this.waterPercentID, waterPercentStart);
        WaterGrow.SetColor("_Color", color);
        SuccessGrow.SetColor("_Color", color);
        this.Render.material = this.WaterGrow;

        // The top sprite hangs down from the end of the stem over the marked zone, like the
        // trunk's touch marker.
        this.TopRenderer.transform.localPosition = new Vector3(0, branchHeight, this.TopRenderer.transform.localPosition.z);
        this.TopRenderer.transform.localScale = new Vector3(this.TopRenderer.transform.localScale.x,
            greatPercent * branchHeight, this.TopRenderer.transform.localScale.z);
        this.TopRenderer.gameObject.SetActive(false);

        if(this.WhiteParticle != null) {
            // White particles cover the perfect zone, the last part of the stem.
            float whiteHeight = perfectPercent * branchHeight;
            this.whiteShape.scale = new Vector3(branchWidth * 1.1f, whiteHeight, 1);
            this.whiteShape.position = new Vector3(0, branchHeight - whiteHeight / 2, 0);
            this.WhiteParticle.Stop(false);
        }
    }

    /// <summary>
    /// Places each vertex for a growth of step amount: a vertex of step s is at its parent's place
    /// up to step s-1 and reaches its own at step s.
    /// </summary>
    private void ShowGrowStep(float step) {
        for(int i = 0; i < vertices.Count; i++) {
            int vertexStep = branchDef.GrowStep[i];
            if(vertexStep <= 0) {
                growVertices[i] = vertices[i];
            } else {
                float t = Mathf.Max(0f, Mathf.Min(step - (vertexStep - 1), 1f));
                Vector3 from = growVertices[branchDef.ParentID[i]];
                growVertices[i] = from + (vertices[i] - from) * t;
            }
        }
        this.mesh.SetVertices(growVertices);
    }

    public void SetTopSprite(Sprite sprite) {
        this.TopRenderer.sprite = sprite;
    }

    public void StartGrowing() {
        this.WaterGrow.SetFloat(this.waterPercentID, waterPercentStart);
        this.Render.material = this.WaterGrow;

        if(!this.isDeco) {
            this.TopRenderer.gameObject.SetActive(true);
            this.TopRenderer.enabled = true;
            if(this.WhiteParticle != null) {
                this.WhiteParticle.Play(false);
            }
        }

        this.growOutRoutine = StartCoroutine(GrowOutAnim());
    }

    /// <summary>
    /// The branch stretches out of the trunk along its axis.
    /// </summary>
    private IEnumerator GrowOutAnim() {
        float speed = 3f;
        float counter = 0;
        while(counter < 1f) {
            counter += Time.deltaTime * speed;
            this.transform.localScale = new Vector3(1, Mathf.Min(counter, 1f), 1);
            yield return null;
        }
        this.transform.localScale = Vector3.one;
        this.growOutRoutine = null;
    }

    public void SuccessGrowing(float flowerPercent, float branchPerfect, Game.TimingResult result, bool useParticle, bool grow) {
        StopRoutine(ref this.growOutRoutine);
        this.transform.localScale = Vector3.one;

        this.Render.material = this.SuccessGrow;
        this.TopRenderer.gameObject.SetActive(false);
        if(this.WhiteParticle != null) {
            this.WhiteParticle.Stop(false);
        }

        ClearGrown();
        // branchPerfect of the steps grow; flowerPercent of the baked flowers are kept.
        this.finalStep = this.maxStep * branchPerfect;
        for(int i = 0; i < branchDef.Leaves.Count; i++) {
            leafSpawned.Add(false);
        }
        for(int i = 0; i < branchDef.Flowers.Count; i++) {
            flowerSpawned.Add(false);
            useFlower.Add(Random.Range(0f, 1f) < flowerPercent);
        }
        this.growUseParticle = useParticle;

        if(grow) {
            PlayFX(result);
            this.successRoutine = StartCoroutine(SuccessGrowCoroutine());
        } else {
            GrowToEndNoAnim();
        }
    }

    private void PlayFX(Game.TimingResult rs) {
        if (GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.GAME_EFFECT_LEVEL) == 0) {
            return;
        }

        switch(rs) {
            case Game.TimingResult.PERFECT:
                for (int i = 0; i < this.PerfectParticles.Count; i++) {
                    this.PerfectParticles[i].Play(false);
                }
                break;
            case Game.TimingResult.GREAT:
                for (int i = 0; i < this.GreatParticles.Count; i++) {
                    this.GreatParticles[i].Play(false);
                }
                break;
            default:
                break;
        }
    }

    private IEnumerator SuccessGrowCoroutine() {
        float step = 0;
        while(step < this.finalStep || !LeavesFullSize()) {
            step = Mathf.Min(step + Time.deltaTime * StepSpeed, this.finalStep);
            ShowGrowStep(step);
            SpawnReached(step, true);
            GrowLeaves(Time.deltaTime * 4f);
            yield return null;
        }
        this.successRoutine = null;
    }

    /// <summary>
    /// Spawns the leaves and kept flowers whose step the growth has reached.
    /// </summary>
    private void SpawnReached(float step, bool anim) {
        for(int i = 0; i < branchDef.Leaves.Count; i++) {
            TransformData data = branchDef.Leaves[i];
            if(leafSpawned[i] || data.Step > step) continue;
            leafSpawned[i] = true;

            GameObject leaf = Game.Instance.ObjectSpawner.GetARandomLeaf(this.transform);
            leaf.transform.localPosition = BakedToLocal(data.Position);
            leaf.transform.localRotation = Quaternion.Euler(0, 0, BakedToLocalAngle(data.RotateZ));
            if(!anim) {
                leaf.transform.localScale = new Vector3(LeafSize, LeafSize, LeafSize);
            }
            leaves.Add(leaf);
        }

        for(int i = 0; i < branchDef.Flowers.Count; i++) {
            TransformData data = branchDef.Flowers[i];
            if(flowerSpawned[i] || data.Step > step) continue;
            flowerSpawned[i] = true;
            if(!useFlower[i]) continue;

            GameObject flowerObj = Game.Instance.ObjectSpawner.GetARandomFlower(this.transform);
            flowerObj.transform.localPosition = BakedToLocal(data.Position);
            float flowerSize = Random.Range(0.7f, 1.1f);
            flowerObj.transform.localScale = new Vector3(flowerSize, flowerSize, flowerSize);
            flowerObj.transform.localRotation = Quaternion.Euler(0, 0, BakedToLocalAngle(data.RotateZ));
            Flower flo = flowerObj.GetComponent<Flower>();
            Game.Instance.ThemeMgr.ApplyTheme(flo);
            flo.UseParticle = this.growUseParticle;
            if(anim) {
                flo.PlayGrowAnim();
            } else {
                flo.ShowFlowerNoAnim();
            }
            if(flo.UseParticle) {
                flo.FallPetal();
            }
            flowers.Add(flo);
        }
    }

    private Vector3 BakedToLocal(Vector3 baked) {
        return new Vector3(baked.x * bakeScale.x, baked.y * bakeScale.y, baked.z);
    }

    private float BakedToLocalAngle(float rotateZ) {
        // A mirrored branch turns its angles the other way.
        return bakeScale.x < 0 ? -rotateZ : rotateZ;
    }

    private bool LeavesFullSize() {
        for(int i = 0; i < leaves.Count; i++) {
            if(leaves[i].transform.localScale.y < LeafSize) return false;
        }
        return true;
    }

    private void GrowLeaves(float amount) {
        for(int i = 0; i < leaves.Count; i++) {
            Transform leaf = leaves[i].transform;
            float size = Mathf.Min(leaf.localScale.y + amount * LeafSize, LeafSize);
            leaf.localScale = new Vector3(size, size, size);
        }
    }

    /// <summary>
    /// Shows the growth at its final step with every leaf and flower at full size.
    /// </summary>
    private void GrowToEndNoAnim() {
        ShowGrowStep(this.finalStep);
        SpawnReached(this.finalStep, false);
        GrowLeaves(1f);
        for(int i = 0; i < flowers.Count; i++) {
            flowers[i].ShowFlowerNoAnim();
        }
    }

    public void UpdateWaterPercent(float percent, bool inPerfectArea) {
        this.WaterGrow.SetFloat(this.waterPercentID, CalculateFinalPercent(percent));
        // A decoration branch takes no tap, so only the main branch drives the highlight.
        if(this.isDeco) return;
        if(inPerfectArea) {
            Game.Instance.WaterIndi.ShowWhiteLayer();
        } else {
            Game.Instance.WaterIndi.HideWhiteLayer();
        }
    }

    public void GrowFlowerEnd() {
        if(this.successRoutine == null) return;
        StopRoutine(ref this.successRoutine);
        GrowToEndNoAnim();
    }

    public void Hibrate() {
        // A branch still hidden on its trunk has nothing to sway.
        if(!this.gameObject.activeSelf) return;
        StopRoutine(ref this.hibrateRoutine);
        this.hibrateRoutine = StartCoroutine(HibrateCoroutine());
    }

    /// <summary>
    /// Bends the branch sideways with a sine whose amplitude fades to zero, more toward the tip,
    /// then restores the grown pose.
    /// </summary>
    private IEnumerator HibrateCoroutine() {
        float duration = Random.Range(0.25f, 0.5f);
        float w = 30;
        float amount = Random.Range(0.4f, 0.6f);
        float time = 0;
        while(time < duration) {
            time += Time.deltaTime;
            float offset = Mathf.Sin(w * time) * (duration - time) * amount;
            for(int i = 0; i < growVertices.Count; i++) {
                hibrateVertices[i] = growVertices[i] + Vector3.right * (offset * growVertices[i].y / this.branchLength);
            }
            mesh.SetVertices(hibrateVertices);
            yield return null;
        }
        mesh.SetVertices(growVertices);
        this.hibrateRoutine = null;
    }

    public void ReturnToPool() {
        StopRoutine(ref this.growOutRoutine);
        StopRoutine(ref this.successRoutine);
        StopRoutine(ref this.hibrateRoutine);

        this.transform.localScale = Vector3.one;
        this.Render.enabled = false;
        this.Render.material = this.WaterGrow;
        this.WaterGrow.SetFloat(waterPercentID, waterPercentStart);
        this.TopRenderer.gameObject.SetActive(false);
        if(this.WhiteParticle != null) {
            this.WhiteParticle.Stop(false);
        }

        // Leaves and flowers go back to their own pools before the branch leaves its trunk.
        ClearGrown();

        Game.Instance.ObjectSpawner.ReturnPrespawnBranch(this);
    }

    private void ClearGrown() {
        for(int i = 0; i < flowers.Count; i++) {
            Game.Instance.ObjectSpawner.ReturnAFlower(this.flowers[i].gameObject);
        }
        this.flowers.Clear();
        for(int i = 0; i < leaves.Count; i++) {
            Game.Instance.ObjectSpawner.ReturnALeaf(this.leaves[i]);
        }
        this.leaves.Clear();
        this.leafSpawned.Clear();
        this.flowerSpawned.Clear();
        this.useFlower.Clear();
    }

    private void StopRoutine(ref Coroutine routine) {
        if(routine != null) {
            StopCoroutine(routine);
            routine = null;
        }
    }

    public Vector3 GetMainBranchPosition(float percent, float addAmount) {
        // Same as MeshTrunk.GetMainPosition, along the branch axis and with the branch's world
        // rotation, which includes its trunk's. z -5 draws it in front.
        float magnitude = this.branchLength * percent + addAmount;

        Vector3 pos = this.transform.position + (Vector3)(Vector2Extension.Rotate(Vector2.up * magnitude, this.transform.rotation.eulerAngles.z));
        pos.z = -5f;

        return pos;
    }

    public float CalculateFinalPercent(float percent) {
        // Water is measured on the stem; baked parts may reach past its end.
        return percent * this.branchHeight / this.branchLength;
    }
}
