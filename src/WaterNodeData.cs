/*
 * Per-node water state: a velocity plus left and right heights.
 */
using UnityEngine;

internal struct WaterNodeData
{
    public float Velocity;
    public float LeftHeight;
    public float RightHeight;
}
