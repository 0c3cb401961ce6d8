/*
 * Asset grouping prespawned branch meshes into books, each a list of pages with one size.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BranchBook
{
	public List<PrespawnedBranchDef> Pages;
	public Vector2 Size;
}
	
/// <summary>
/// declare mesh library.
/// </summary>
public class MeshLibraryDef : ScriptableObject {
	public List<BranchBook> Books;	
}
