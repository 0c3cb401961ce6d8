/*
 * Draws a frame piece as a dynamic 16-vertex mesh, laid out as a four-by-four grid between a start
 * edge (start1 to start2) and an end edge (end1 to end2). Awake fixes the UVs and triangles and
 * hides the renderer. Each UpdateVertex call moves the vertices and shows the renderer, and Hide
 * turns it off again. The index list covers only vertices 8 to 15, so only the strip around the
 * end edge is drawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class Frame : MonoBehaviour
{
    const float SliceAmount = 0.2f;
    /// <summary>
    /// The texture border is 0.2 * 0.75 = 0.15, matching the 0.85 UV lines on the opposite side.
    /// </summary>
    const float TexSliceAmount = SliceAmount * 0.75f;
    const float FixTopPercent = 0.35f;

    public MeshRenderer FrameRender;
    public MeshFilter FrameFilter;

    Mesh mesh;
    List<Vector3> vertices;
    List<int> indices;
    List<Vector2> uvs;

    bool isHide;

    #region Unity Method
    private void Awake()
    {
        FrameRender.sortingLayerName = "Overlay";
        FrameRender.sortingOrder = 6;

        isHide = true;
        FrameRender.enabled = false;

        vertices = new List<Vector3>(16);
        uvs = new List<Vector2>()
        {
            new Vector2(1, 0), new Vector2(0.85f, 0), new Vector2(TexSliceAmount, 0), new Vector2(0, 0),
            new Vector2(1, TexSliceAmount), new Vector2(0.85f, TexSliceAmount), new Vector2(TexSliceAmount, TexSliceAmount), new Vector2(0, TexSliceAmount),
            new Vector2(1, 0.85f), new Vector2(0.85f, 0.85f), new Vector2(TexSliceAmount, 0.85f), new Vector2(0, 0.85f),
            new Vector2(1, 1), new Vector2(0.85f, 1), new Vector2(TexSliceAmount, 1), new Vector2(0, 1)
        };
        // Six triangles, two per cell, cover the three cells of the top grid row, made of vertices
        // 8 to 15.
        indices = new List<int>()
        {
            8,	12,	9,
            9,	12,	13,
            9,	13,	10,
            10,	13,	14,
            10,	14,	11,
            11,	14,	15
        };
        for (int i = 0; i < 16; i++)
        {
            vertices.Add(Vector3.zero);
        }

        mesh = new Mesh();
        mesh.MarkDynamic();
        FrameFilter.mesh = mesh;
        mesh.SetVertices(vertices);
        mesh.SetUVs(0, uvs);
        mesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, 0);
    }
    #endregion

    public void UpdateVertex(Vector2 start1, Vector2 start2, Vector2 end1, Vector2 end2)
    {
        if (isHide)
        {
            isHide = false;
            FrameRender.enabled = true;
        }


        // If the two points of an edge coincide, the normalized direction is zero and that edge
        // gets no inset.
        Vector2 startDirection = (start2 - start1).normalized;
        Vector2 endDirection = (end2 - end1).normalized;
        Vector2 sideDirection = (end1 - start1).normalized;
        Vector2 otherSideDirection = (end2 - start2).normalized;

        vertices[0] = start1; // 0
        vertices[1] = start1 + startDirection * SliceAmount; // 4
        vertices[2] = start2 - startDirection * SliceAmount; // 8
        vertices[3] = start2; // 12

        vertices[4] = start1 + sideDirection * SliceAmount; // 1
        vertices[5] = (Vector2)vertices[1] + sideDirection * SliceAmount; // 5
        vertices[6] = (Vector2)vertices[2] + otherSideDirection * SliceAmount; // 9
        vertices[7] = (Vector2)vertices[3] + otherSideDirection * SliceAmount; // 13

        // The end strip starts 0.07 before the end edge (0.2 * 0.35) and reaches 0.13 beyond it,
        // so it is 0.2 deep in total.
        vertices[8] = end1 - sideDirection * SliceAmount * FixTopPercent; // 3
        vertices[9] = end1 + endDirection * SliceAmount - sideDirection * SliceAmount * FixTopPercent; // 7
        vertices[10] = end2 - endDirection * SliceAmount - otherSideDirection * SliceAmount * FixTopPercent; // 11
        vertices[11] = end2 - otherSideDirection * SliceAmount * FixTopPercent; // 15

        vertices[12] = end1 + sideDirection * SliceAmount - sideDirection * SliceAmount * FixTopPercent; // 2
        vertices[13] = (Vector2)vertices[9] + sideDirection * SliceAmount; // 6
        vertices[14] = (Vector2)vertices[10] + otherSideDirection * SliceAmount; // 10
        vertices[15] = end2 + otherSideDirection * SliceAmount - otherSideDirection * SliceAmount * FixTopPercent; // 14

        mesh.SetVertices(vertices);
        // Bounds are refreshed so rendering uses the new vertex positions.
        mesh.RecalculateBounds();
    }

    public void Hide()
    {
        if (!isHide)
        {
            isHide = true;
            FrameRender.enabled = false;
        }
    }
}
