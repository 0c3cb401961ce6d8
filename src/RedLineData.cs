/*
 * Pairs a world position with a single rotation value.
 */
using UnityEngine;

public struct RedLineData
{
    public Vector3  Position;
    public float    Rotation;
}
