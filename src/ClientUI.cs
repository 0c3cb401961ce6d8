/*
 * Declares loader kinds, flower rarities and two serializable parameter sets that tune procedural
 * branch and flower generation from the inspector.
 */
using UnityEngine;
using System;

#region ENUM and STRUCT

public enum BootLoaderType
{
	BOOT,
	GAME
}

public enum FlowerRarity
{
	Common,
	Rare,
	Epic,
	/// <summary>
	/// Any comes after the three concrete rarities, so Common, Rare and Epic keep the values 0 to
	/// 2.
	/// </summary>
	Any
}

/// <summary>
/// Serializable lets Unity store and edit this struct when a component holds it as a field; the
/// Min/Max pairs give the bounds of a random range.
/// </summary>
[System.Serializable]
public struct BranchGenerateData
{
	public float ReduceWidthRateMin; 
	public float ReduceWidthRateMax; 
	
	public float MinBranchWidth; // optional

	public float MultiplyWidthWhenSeperate; // optional
	
	public float BranchLengthMin; 
	public float BranchLengthMax; 
	
	public float OneBranchWidthThreshold; 
	public float TwoBranchWidthThreshold; 

	public float RandomAngleBranchMin; 
	public float RandomAngleBranchMax; 

	public float ReduceRandomAngleRate; 
	public float RandomAngleEndBranch; // optional
	
	public float SubBranchPercentMin; 
	public float SubBranchPercentMax; 

	// Internal data: don't need to edit ! They help us visualize your parameters.
	public int Step; 
	/// <summary>
	/// These fields are public, so Unity still serializes them and shows them in the inspector
	/// beside the tuning values.
	/// </summary>
	public float ForceLength;
	public float Width;
	
	public float MaxAngle;
	public Vector2 NorAngle;
	
	public int CollapseStep;
	
	/// <summary>
	/// HideInInspector keeps these public fields serialized but hides them from the inspector,
	/// unlike the visualizing fields above.
	/// </summary>
	[HideInInspector]
	public Vector2 StartPos1;
	[HideInInspector]
	public Vector2 StartPos2;
	[HideInInspector]
	public float CurrentAngle;
};

/// <summary>
/// Serializable so flower placement, amount and size ranges can be set per asset in the inspector.
/// </summary>
[System.Serializable]
public struct FlowerGenerateData
{
	public float DistanceFromBranch;
	public float ScaleSizeBaseSqrAmount; // optional
	
	public float FlowerAmountMin;
	public float FlowerAmountMax;

	public float SizeMin;
	public float SizeMax;

	public int StartStep; // optional
	public float StartStepStartPercent; // optional
};
#endregion
