/*
 * Helpers that clamp doubles into float range and parse names into enum values.
 */
using UnityEngine;
using System;

public class Utility
{
	#region Static Method

	/// <summary>
	/// Out-of-range values clamp instead of becoming infinity; for example, 1e300 gives
	/// Single.MaxValue.
	/// </summary>
	public static float DoubleToFloat(double value)
	{
		if(Single.IsPositiveInfinity(Convert.ToSingle(value)))
		{
			return Single.MaxValue;
		}
		else if(Single.IsNegativeInfinity(Convert.ToSingle(value)))
		{
			return Single.MinValue;
		}
		else
		{
			return Convert.ToSingle(value);
		}
	}
		
	static public GlobalDefine.ItemType ParseToItemType(string stringType)
	{
		return (GlobalDefine.ItemType) Enum.Parse(typeof(GlobalDefine.ItemType), stringType);
	}
	
	/// <summary>
	/// Enum.Parse is case-sensitive and throws on unknown names; T must be an enum.
	/// </summary>
	static public T ParseStringToEnum<T>(string enumString)
	{
		return (T) Enum.Parse(typeof(T), enumString);
	}

	#endregion
}
