using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What ProceduralBranch and PrespawnBranch share: the water and success materials, the top
/// sprite and particles, growing out of the trunk, the sway, and the leaves and flowers of the
/// success growth. Water fills the branch through the same shader values as MeshTrunk. A subclass
/// builds the mesh and plans and steps the success growth.
/// </summary>
public abstract class Branch : MonoBehaviour, IBranch {
    [Header("Leaves")]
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

    protected Mesh mesh;
    private List<Vector3> hibrateVertices;
    private ParticleSystem.ShapeModule whiteShape;

    /// <summary>
    /// Width at the end of the part that takes water; the white particles span it.
    /// </summary>
    protected float topWidth;
    /// <summary>
    /// Length of the part that takes water, where the marked zone ends.
    /// </summary>
    protected float branchHeight;
    /// <summary>
    /// The whole length along the axis, past the end of the part that takes water.
    /// </summary>
    protected float branchLength;
    private bool isDeco;

    protected List<Flower> flowers;
    protected List<GameObject> leaves;
    private bool growUseParticle;

    private Coroutine growOutRoutine;
    protected Coroutine successRoutine;
    private Coroutine hibrateRoutine;

    protected virtual void Awake() {
        hibrateVertices = new List<Vector3>();
        mesh = new Mesh();
        mesh.MarkDynamic();
        flowers = new List<Flower>();
        leaves = new List<GameObject>();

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

    /// <summary>
    /// Builds the mesh for the size asked for, branchHeight already set to height: sets topWidth
    /// and branchLength.
    /// </summary>
    protected abstract void BuildMesh(float width, float height, bool isRight);

    /// <summary>
    /// The vertices the mesh shows when it does not sway.
    /// </summary>
    protected abstract List<Vector3> PoseVertices { get; }

    /// <summary>
    /// Readies the success growth: branchPerfect of the branch grows, and flowerPercent of its
    /// flower places get a flower.
    /// </summary>
    protected abstract void PlanGrowth(float flowerPercent, float branchPerfect);

    /// <summary>
    /// Grows the planned leaves and flowers frame by frame; sets successRoutine to null at its end.
    /// </summary>
    protected abstract IEnumerator SuccessGrowCoroutine();

    /// <summary>
    /// Shows, without animation, all of the planned growth not yet shown.
    /// </summary>
    protected abstract void SpawnRest();

    /// <summary>
    /// Gives the branch back to its pool in the ObjectSpawner.
    /// </summary>
    protected abstract void ReturnToSpawner();

    public void SetSize(float width, float height, float greatPercent, float perfectPercent, Color32 color, bool isRight, bool isDeco = false) {
        this.Render.enabled = true;
        this.isDeco = isDeco;
        this.branchHeight = height;

        BuildMesh(width, height, isRight);

        hibrateVertices.Clear();
        hibrateVertices.AddRange(PoseVertices);

        WaterGrow.SetFloat("_TopVertexPos", branchLength);
        WaterGrow.SetFloat(this.waterPercentID, waterPercentStart);
        WaterGrow.SetColor("_Color", color);
        SuccessGrow.SetColor("_Color", color);
        this.Render.material = this.WaterGrow;

        // The top sprite hangs down from the end of the part that takes water over the marked
        // zone, like the trunk's touch marker.
        this.TopRenderer.transform.localPosition = new Vector3(0, branchHeight, this.TopRenderer.transform.localPosition.z);
        this.TopRenderer.transform.localScale = new Vector3(this.TopRenderer.transform.localScale.x,
            greatPercent * branchHeight, this.TopRenderer.transform.localScale.z);
        this.TopRenderer.gameObject.SetActive(false);

        if(this.WhiteParticle != null) {
            // White particles cover the perfect zone, the last part that takes water.
            float whiteHeight = perfectPercent * branchHeight;
            this.whiteShape.scale = new Vector3(topWidth * 1.1f, whiteHeight, 1);
            this.whiteShape.position = new Vector3(0, branchHeight - whiteHeight / 2, 0);
            this.WhiteParticle.Stop(false);
        }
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
        PlanGrowth(flowerPercent, branchPerfect);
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

    protected bool LeavesFullSize() {
        for(int i = 0; i < leaves.Count; i++) {
            if(leaves[i].transform.localScale.y < LeafSize) return false;
        }
        return true;
    }

    protected void GrowLeaves(float amount) {
        for(int i = 0; i < leaves.Count; i++) {
            Transform leaf = leaves[i].transform;
            float size = Mathf.Min(leaf.localScale.y + amount * LeafSize, LeafSize);
            leaf.localScale = new Vector3(size, size, size);
        }
    }

    /// <summary>
    /// Takes a leaf from its pool and puts it on the branch at a local place; anim false shows it
    /// at full size, else it starts at its pooled size and GrowLeaves grows it.
    /// </summary>
    protected void SpawnLeaf(Vector3 position, float rotateZ, bool anim) {
        GameObject leaf = Game.Instance.ObjectSpawner.GetARandomLeaf(this.transform);
        leaf.transform.localPosition = position;
        leaf.transform.localRotation = Quaternion.Euler(0, 0, rotateZ);
        if(!anim) {
            leaf.transform.localScale = new Vector3(LeafSize, LeafSize, LeafSize);
        }
        leaves.Add(leaf);
    }

    /// <summary>
    /// Takes a flower from its pool, themed and at a random size, and puts it on the branch at a
    /// local place; anim false shows it grown at once.
    /// </summary>
    protected void SpawnFlower(Vector3 position, float rotateZ, bool anim) {
        GameObject flowerObj = Game.Instance.ObjectSpawner.GetARandomFlower(this.transform);
        flowerObj.transform.localPosition = position;
        float flowerSize = Random.Range(0.7f, 1.1f);
        flowerObj.transform.localScale = new Vector3(flowerSize, flowerSize, flowerSize);
        flowerObj.transform.localRotation = Quaternion.Euler(0, 0, rotateZ);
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

    /// <summary>
    /// Shows the growth at its end with every leaf and flower at full size.
    /// </summary>
    private void GrowToEndNoAnim() {
        SpawnRest();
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
    /// then restores the pose.
    /// </summary>
    private IEnumerator HibrateCoroutine() {
        float duration = Random.Range(0.25f, 0.5f);
        float w = 30;
        float amount = Random.Range(0.4f, 0.6f);
        float time = 0;
        while(time < duration) {
            time += Time.deltaTime;
            float offset = Mathf.Sin(w * time) * (duration - time) * amount;
            List<Vector3> pose = PoseVertices;
            for(int i = 0; i < pose.Count; i++) {
                hibrateVertices[i] = pose[i] + Vector3.right * (offset * pose[i].y / this.branchLength);
            }
            mesh.SetVertices(hibrateVertices);
            yield return null;
        }
        mesh.SetVertices(PoseVertices);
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

        ReturnToSpawner();
    }

    /// <summary>
    /// Returns the grown leaves and flowers to their pools and forgets the planned growth.
    /// </summary>
    protected virtual void ClearGrown() {
        for(int i = 0; i < flowers.Count; i++) {
            Game.Instance.ObjectSpawner.ReturnAFlower(this.flowers[i].gameObject);
        }
        this.flowers.Clear();
        for(int i = 0; i < leaves.Count; i++) {
            Game.Instance.ObjectSpawner.ReturnALeaf(this.leaves[i]);
        }
        this.leaves.Clear();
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
        // Water is measured on the part that takes it; the branch may reach past its end.
        // Example: body 2 and tip 0.2 turn 1 into about 0.91.
        return percent * this.branchHeight / this.branchLength;
    }
}
