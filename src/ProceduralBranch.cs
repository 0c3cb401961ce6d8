using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A branch whose mesh is built at run time: a tapered body along local y, as long as the branch
/// height, with a pointed tip past it. On success it turns to the success material and grows
/// leaves and flowers on its upper side.
/// </summary>
public class ProceduralBranch : Branch {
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

    private List<Vector3> vertices;
    private List<int> indices;
    private List<Vector2> uvs;

    private float btmWidth;
    /// <summary>
    /// 1 when the upper side of the placed branch is local +x, -1 when it is local -x.
    /// </summary>
    private float upSide = 1f;

    private List<GrowPlace> growPlaces;
    private int nextGrowPlace;

    protected override void Awake() {
        vertices = new List<Vector3>(7);
        indices = new List<int>();
        uvs = new List<Vector2>();
        growPlaces = new List<GrowPlace>();
        base.Awake();
    }

    /// <summary>
    /// The rest pose, which the sway bends.
    /// </summary>
    protected override List<Vector3> PoseVertices {
        get { return vertices; }
    }

    protected override void BuildMesh(float width, float height, bool isRight) {
        this.upSide = isRight ? 1f : -1f;

        this.btmWidth = width;
        this.topWidth = width * TopWidthRatio;
        this.branchLength = height + topWidth;

        vertices.Clear();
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
    }

    /// <summary>
    /// Lays out leaf and flower places along the upper side of the grown part, from the root to
    /// branchPerfect of the body, in the order they grow.
    /// </summary>
    protected override void PlanGrowth(float flowerPercent, float branchPerfect) {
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

    protected override IEnumerator SuccessGrowCoroutine() {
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

    private void SpawnPlace(GrowPlace place, bool anim) {
        if(!place.IsFlower) {
            SpawnLeaf(place.Position, place.RotateZ, anim);
        } else {
            SpawnFlower(place.Position, place.RotateZ, anim);
        }
    }

    /// <summary>
    /// Spawns every place not yet grown.
    /// </summary>
    protected override void SpawnRest() {
        while(nextGrowPlace < growPlaces.Count) {
            SpawnPlace(growPlaces[nextGrowPlace], false);
            nextGrowPlace++;
        }
    }

    protected override void ReturnToSpawner() {
        Game.Instance.ObjectSpawner.ReturnProceBranch(this);
    }

    protected override void ClearGrown() {
        base.ClearGrown();
        this.growPlaces.Clear();
        this.nextGrowPlace = 0;
    }
}
