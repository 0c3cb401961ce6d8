/*
 * Asset listing the sprite elements of one environment, each with a transform, texture path, size,
 * sorting order and colour flag.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EnvironmentEle
{
	public string Name;
	public Vector3 Position;
	public Vector3 Scale;
	public Vector3 Rotation;
	public string TexturePath;
    public Vector2 Size;
    public int SortingOrder;
    public bool IgnoreColor;
}
	
public class EnvironmentDef : ScriptableObject {

	
	public List<EnvironmentEle> Elements;
	
}
