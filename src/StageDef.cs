/*
 * Asset holding one stage's tuning: node count, water speed, branch and trunk thresholds, and an
 * accuracy offset.
 */
using UnityEngine;

public class StageDef : ScriptableObject
{
    // Node config
    public int numberOfNode;

	public int waterSpeed;

    [Header("Branch setting")]
    public int perfectBranch;
    public int greatBranch;
    public int normalBranch;

    public float offsetAccuracy = 5f;

    // Trunk config
    public int perfectTrunk = 20;
    public int greatTrunk = 10;
    public int perfectDescreaseSpeed = 20;
}
