/*
 * Asset pairing a group number with a particle colour for flowers.
 */
using UnityEngine;

public class FlowerColorDef : ScriptableObject
{
    public int Group;
    public Color32 ParticleColor;
}
