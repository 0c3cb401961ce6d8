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
public class PrespawnBranch : Branch {
    /// <summary>
    /// Grow steps per second of the success growth.
    /// </summary>
    [Header("Growth")]
    public float StepSpeed = 8f;

    private PrespawnedBranchDef branchDef;
    private List<Vector3> vertices;
    private List<Vector3> growVertices;

    /// <summary>
    /// Baked units to local units, x already mirrored.
    /// </summary>
    private Vector2 bakeScale;

    private int maxStep;
    private float finalStep;
    private List<bool> useFlower;
    private List<bool> leafSpawned;
    private List<bool> flowerSpawned;

    protected override void Awake() {
        vertices = new List<Vector3>();
        growVertices = new List<Vector3>();
        useFlower = new List<bool>();
        leafSpawned = new List<bool>();
        flowerSpawned = new List<bool>();
        base.Awake();
    }

    /// <summary>
    /// The grown pose, which the sway bends.
    /// </summary>
    protected override List<Vector3> PoseVertices {
        get { return growVertices; }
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

    protected override void BuildMesh(float width, float height, bool isRight) {
        BranchBook book = PickBook(width, height);
        this.branchDef = book.Pages[Random.Range(0, book.Pages.Count)];

        float upSide = isRight ? 1f : -1f;
        this.bakeScale = new Vector2(width / book.Size.x * upSide, height / book.Size.y);
        this.topWidth = width;

        vertices.Clear();
        growVertices.Clear();
        this.branchLength = height;
        this.maxStep = 0;
        for(int i = 0; i < branchDef.Vertices.Count; i++) {
            Vector3 v = branchDef.Vertices[i];
            Vector3 local = new Vector3(v.x * bakeScale.x, v.y * bakeScale.y, v.z);
            vertices.Add(local);
            growVertices.Add(local);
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

    protected override void PlanGrowth(float flowerPercent, float branchPerfect) {
        // branchPerfect of the steps grow; flowerPercent of the baked flowers are kept.
        this.finalStep = this.maxStep * branchPerfect;
        for(int i = 0; i < branchDef.Leaves.Count; i++) {
            leafSpawned.Add(false);
        }
        for(int i = 0; i < branchDef.Flowers.Count; i++) {
            flowerSpawned.Add(false);
            useFlower.Add(Random.Range(0f, 1f) < flowerPercent);
        }
    }

    protected override IEnumerator SuccessGrowCoroutine() {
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
            SpawnLeaf(BakedToLocal(data.Position), BakedToLocalAngle(data.RotateZ), anim);
        }

        for(int i = 0; i < branchDef.Flowers.Count; i++) {
            TransformData data = branchDef.Flowers[i];
            if(flowerSpawned[i] || data.Step > step) continue;
            flowerSpawned[i] = true;
            if(!useFlower[i]) continue;
            SpawnFlower(BakedToLocal(data.Position), BakedToLocalAngle(data.RotateZ), anim);
        }
    }

    private Vector3 BakedToLocal(Vector3 baked) {
        return new Vector3(baked.x * bakeScale.x, baked.y * bakeScale.y, baked.z);
    }

    private float BakedToLocalAngle(float rotateZ) {
        // A mirrored branch turns its angles the other way.
        return bakeScale.x < 0 ? -rotateZ : rotateZ;
    }

    /// <summary>
    /// Shows the growth at its final step and spawns what it reaches.
    /// </summary>
    protected override void SpawnRest() {
        ShowGrowStep(this.finalStep);
        SpawnReached(this.finalStep, false);
    }

    protected override void ReturnToSpawner() {
        Game.Instance.ObjectSpawner.ReturnPrespawnBranch(this);
    }

    protected override void ClearGrown() {
        base.ClearGrown();
        this.leafSpawned.Clear();
        this.flowerSpawned.Clear();
        this.useFlower.Clear();
    }
}
