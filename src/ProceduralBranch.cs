using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A branch whose mesh is built at run time: a tapered body along local y, as long as the branch
/// height, with a pointed tip past it. Water fills it through the same shader values as MeshTrunk;
/// on success it turns to the success material and grows leaves and flowers on its upper side.
/// </summary>
public class ProceduralBranch : MonoBehaviour, IBranch {
    /// <summary>
    /// Where a leaf or a flower grows, in the branch's local space.
    /// </summary>
    private struct GrowPlace {
        public Vector3 Position;
        public float RotateZ;
        public bool IsFlower;
    }

    /// <summary>
    /// Width at the end of the body as a share of the root width; the tip is as long as that width.
    /// </summary>
    [Header("Shape")]
    public float TopWidthRatio = 0.5f;
    /// <summary>
    /// Leaf and flower places per unit of grown length.
    /// </summary>
    public float LeafAmount = 2f;
    public float FlowerAmount = 2f;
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

    private List<Vector3> vertices;
    private List<Vector3> hibrateVertices;
    private List<int> indices;
    private List<Vector2> uvs;
    private Mesh mesh;
    private ParticleSystem.ShapeModule whiteShape;

    private float btmWidth;
    private float topWidth;
    /// <summary>
    /// Length of the body, where the marked zone ends.
    /// </summary>
    private float branchHeight;
    /// <summary>
    /// Body plus tip.
    /// </summary>
    private float branchLength;
    /// <summary>
    /// 1 when the upper side of the placed branch is local +x, -1 when it is local -x.
    /// </summary>
    private float upSide = 1f;
    private bool isDeco;

    private List<Flower> flowers;
    private List<GameObject> leaves;
    private List<GrowPlace> growPlaces;
    private int nextGrowPlace;
    private bool growUseParticle;

    private Coroutine growOutRoutine;
    private Coroutine successRoutine;
    private Coroutine hibrateRoutine;

    void Awake() {
        vertices = new List<Vector3>(7);
        hibrateVertices = new List<Vector3>(7);
        indices = new List<int>();
        uvs = new List<Vector2>();
        mesh = new Mesh();
        mesh.MarkDynamic();
        flowers = new List<Flower>();
        leaves = new List<GameObject>();
        growPlaces = new List<GrowPlace>();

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

    public void SetSize(float width, float height, float greatPercent, float perfectPercent, Color32 color, bool isRight, bool isDeco = false) {
        this.Render.enabled = true;
        this.isDeco = isDeco;
        this.upSide = isRight ? 1f : -1f;

        this.btmWidth = width;
        this.topWidth = width * TopWidthRatio;
        this.branchHeight = height;
        this.branchLength = height + topWidth;

        vertices.Clear();
        hibrateVertices.Clear();
        indices.Clear();
        uvs.Clear();

        // Root row 0-2, body end row 3-5, tip 6; v runs 0 to 1 over the whole length.
        vertices.Add(new Vector3(btmWidth / 2, 0, 0));
        uvs.Add(new Vector2(1, 0));
        vertices.Add(new Vector3(0, 0, 0));
        uvs.Add(new Vector2(0.5f, 0));
        vertices.Add(new Vector3(-btmWidth / 2, 0, 0));
        uvs.Add(new Vector2(0, 0));

        vertices.Add(new Vector3(topWidth / 2, branchHeight, 0));
        uvs.Add(new Vector2(1, branchHeight / branchLength));
        vertices.Add(new Vector3(0, branchHeight, 0));
        uvs.Add(new Vector2(0.5f, branchHeight / branchLength));
        vertices.Add(new Vector3(-topWidth / 2, branchHeight, 0));
        uvs.Add(new Vector2(0, branchHeight / branchLength));

        vertices.Add(new Vector3(0, branchLength, 0));
        uvs.Add(new Vector2(0.5f, 1));

        // Body as two quads like MeshTrunk, right half 0-1-4-3 and left half 1-2-5-4, then the
        // two tip triangles.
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

        indices.Add(3);
        indices.Add(4);
        indices.Add(6);
        indices.Add(4);
        indices.Add(5);
        indices.Add(6);

        this.mesh.SetVertices(vertices);
        this.mesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, 0);
        this.mesh.SetUVs(0, this.uvs);
        this.mesh.RecalculateBounds();

        for(int i = 0; i < vertices.Count; i++) {
            hibrateVertices.Add(vertices[i]);
        }

        WaterGrow.SetFloat("_TopVertexPos", branchLength);
        WaterGrow.SetFloat(this.waterPercentID, waterPercentStart);
        WaterGrow.SetColor("_Color", color);
        SuccessGrow.SetColor("_Color", color);
        this.Render.material = this.WaterGrow;

        // The top sprite hangs down from the end of the body over the marked zone, like the
        // trunk's touch marker.
        this.TopRenderer.transform.localPosition = new Vector3(0, branchHeight, this.TopRenderer.transform.localPosition.z);
        this.TopRenderer.transform.localScale = new Vector3(this.TopRenderer.transform.localScale.x,
            greatPercent * branchHeight, this.TopRenderer.transform.localScale.z);
        this.TopRenderer.gameObject.SetActive(false);

        if(this.WhiteParticle != null) {
            // White particles cover the perfect zone, the last part of the body.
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

        PlanGrowPlaces(flowerPercent, branchPerfect);
        this.growUseParticle = useParticle;

        if(grow) {
            PlayFX(result);
            this.successRoutine = StartCoroutine(SuccessGrowCoroutine());
        } else {
            SpawnRestNoAnim();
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

    /// <summary>
    /// Lays out leaf and flower places along the upper side of the grown part, from the root to
    /// branchPerfect of the body, in the order they grow.
    /// </summary>
    private void PlanGrowPlaces(float flowerPercent, float branchPerfect) {
        ClearGrown();

        float grownLength = this.branchHeight * branchPerfect;
        int numLeaves = Mathf.CeilToInt(LeafAmount * grownLength);
        // flowerPercent of the flower places get a flower, e.g. 4 places at 0.5 give 2 flowers.
        int numFlowers = Mathf.RoundToInt(Mathf.CeilToInt(FlowerAmount * grownLength) * flowerPercent);

        int leafIndex = 0;
        int flowerIndex = 0;
        while(leafIndex < numLeaves || flowerIndex < numFlowers) {
            // Each kind is spread evenly over the length and the two are merged root first.
            float leafAlong = leafIndex < numLeaves ? (leafIndex + 0.5f) / numLeaves : 2f;
            float flowerAlong = flowerIndex < numFlowers ? (flowerIndex + 0.5f) / numFlowers : 2f;

            GrowPlace place = new GrowPlace();
            if(leafAlong <= flowerAlong) {
                float along = leafAlong * grownLength;
                place.Position = new Vector3(upSide * HalfWidthAt(along) * 0.8f, along, -0.1f);
                // Leaves point outward and toward the tip.
                place.RotateZ = -upSide * Random.Range(30f, 60f);
                place.IsFlower = false;
                leafIndex++;
            } else {
                float along = flowerAlong * grownLength;
                place.Position = new Vector3(upSide * HalfWidthAt(along) * Random.Range(0.5f, 1.2f), along, Random.Range(-2f, 0f));
                place.RotateZ = Random.Range(0f, 360f);
                place.IsFlower = true;
                flowerIndex++;
            }
            growPlaces.Add(place);
        }
    }

    private float HalfWidthAt(float along) {
        float t = Mathf.Min(along / this.branchHeight, 1f);
        return (this.btmWidth + (this.topWidth - this.btmWidth) * t) / 2;
    }

    private IEnumerator SuccessGrowCoroutine() {
        float spawnTimer = 0;
        while(nextGrowPlace < growPlaces.Count || !LeavesFullSize()) {
            spawnTimer -= Time.deltaTime;
            // 0.05 s stagger, root to tip, like the flowers on the trunk.
            if(spawnTimer <= 0 && nextGrowPlace < growPlaces.Count) {
                SpawnPlace(growPlaces[nextGrowPlace], true);
                nextGrowPlace++;
                spawnTimer = 0.05f;
            }
            GrowLeaves(Time.deltaTime * 4f);
            yield return null;
        }
        this.successRoutine = null;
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

    private void SpawnPlace(GrowPlace place, bool anim) {
        if(!place.IsFlower) {
            GameObject leaf = Game.Instance.ObjectSpawner.GetARandomLeaf(this.transform);
            leaf.transform.localPosition = place.Position;
            leaf.transform.localRotation = Quaternion.Euler(0, 0, place.RotateZ);
            if(!anim) {
                leaf.transform.localScale = new Vector3(LeafSize, LeafSize, LeafSize);
            }
            leaves.Add(leaf);
        } else {
            GameObject flowerObj = Game.Instance.ObjectSpawner.GetARandomFlower(this.transform);
            flowerObj.transform.localPosition = place.Position;
            float flowerSize = Random.Range(0.7f, 1.1f);
            flowerObj.transform.localScale = new Vector3(flowerSize, flowerSize, flowerSize);
            flowerObj.transform.localRotation = Quaternion.Euler(0, 0, place.RotateZ);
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

    /// <summary>
    /// Spawns every place not yet grown and shows all leaves and flowers at full size.
    /// </summary>
    private void SpawnRestNoAnim() {
        while(nextGrowPlace < growPlaces.Count) {
            SpawnPlace(growPlaces[nextGrowPlace], false);
            nextGrowPlace++;
        }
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
        SpawnRestNoAnim();
    }

    public void Hibrate() {
        // A branch still hidden on its trunk has nothing to sway.
        if(!this.gameObject.activeSelf) return;
        StopRoutine(ref this.hibrateRoutine);
        this.hibrateRoutine = StartCoroutine(HibrateCoroutine());
    }

    /// <summary>
    /// Bends the branch sideways with a sine whose amplitude fades to zero, more toward the tip,
    /// then restores the rest pose.
    /// </summary>
    private IEnumerator HibrateCoroutine() {
        float duration = Random.Range(0.25f, 0.5f);
        float w = 30;
        float amount = Random.Range(0.4f, 0.6f);
        float time = 0;
        while(time < duration) {
            time += Time.deltaTime;
            float offset = Mathf.Sin(w * time) * (duration - time) * amount;
            for(int i = 0; i < vertices.Count; i++) {
                hibrateVertices[i] = vertices[i] + Vector3.right * (offset * vertices[i].y / this.branchLength);
            }
            mesh.SetVertices(hibrateVertices);
            yield return null;
        }
        mesh.SetVertices(vertices);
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

        Game.Instance.ObjectSpawner.ReturnProceBranch(this);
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
        this.growPlaces.Clear();
        this.nextGrowPlace = 0;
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
        // Water is measured on the body; the tip adds length past it. Example: body 2 and tip 0.2
        // turn 1 into about 0.91.
        return percent * this.branchHeight / this.branchLength;
    }
}
