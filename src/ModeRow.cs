/*
 * Holds an index plus level-up and level-down stage require and times values.
 */
using UnityEngine;

public struct ModeRow
{
	public int index;
	public int levelupStageRequire;
	public int levelupStageTimes;
	public int leveldownStageRequire;
	public int leveldownStageTimes;
}
