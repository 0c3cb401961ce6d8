/*
 * Asset storing a prebuilt branch mesh as vertices, indices and UVs, with parent and grow-step
 * lists and leaf and flower transforms.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrespawnedBranchDef : ScriptableObject 
{
	public List<Vector3> Vertices;

	public int[] Indices;

	public List<Vector2> Uvs;
	
    public List<int> ParentID;

    public List<int> GrowStep;

    public List<TransformData> Leaves;

    public List<TransformData> Flowers;
}
