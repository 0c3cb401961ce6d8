using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Because source of all prefabs is defined in unity, we just need a class contain all pool prefab.
/// Not like PoolDef, we don't need correction.
/// </summary>
public class PoolConfigDef : ScriptableObject
{
	public APool MeshTrunks;
	public APool ProceBranches;
    public APool PrespawnBranches;
    public APool Flowers;
    public List<APool> Leaves;
    public APool Lotuses;
}
