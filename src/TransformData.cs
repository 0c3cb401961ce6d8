/*
 * Serializable snapshot of a position, a Z rotation and a step number.
 */
using UnityEngine;

[System.Serializable]
public struct TransformData
{
	public Vector3  Position;
	public float    RotateZ;
	public int      Step;
}
