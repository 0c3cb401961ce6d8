/*
 * Stores flower entries, each with up to three sprite layers, a rarity and a particle colour, in
 * common, rare, epic and merge lists. An entry keeps only the first sprite of each layer list it
 * is built from. FlowerData returns a whole list for a rarity, or finds one entry by key within a
 * rarity or across the common, rare and epic lists.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FlowerDataEle
{
	public string Key;
	public Sprite Layer1;
	public Sprite Layer2;
	public Sprite Layer3;
	public FlowerRarity Rarity;
    public Color32 ParticleColor;
	public int LayerCount;

    /// <summary>
    /// Takes key, rarity and particle colour from baseEle; only the layers come from the new lists.
    /// </summary>
    public FlowerDataEle(FlowerDataEle baseEle, List<Sprite> layer1, List<Sprite> layer2, List<Sprite> layer3)
    {
        ParticleColor = baseEle.ParticleColor;
        ConstructorHelper(baseEle.Key, baseEle.Rarity, layer1, layer2, layer3);
    }

    /// <summary>
    /// ParticleColor is not set here and keeps its default value.
    /// </summary>
    public FlowerDataEle(string key, FlowerRarity rarity, List<Sprite> layer1, List<Sprite> layer2, List<Sprite> layer3)
    {
        ConstructorHelper(key, rarity, layer1, layer2, layer3);
    }

    private void ConstructorHelper(string key, FlowerRarity rarity, List<Sprite> layer1, List<Sprite> layer2, List<Sprite> layer3)
    {
        Key = key;
        // Only element 0 of each list is kept; a non-null empty list makes the indexer throw
        // ArgumentOutOfRangeException.
        if (layer1 != null)
            Layer1 = layer1[0];
        else
            Layer1 = null;

        if (layer2 != null)
            Layer2 = layer2[0];
        else
            Layer2 = null;

        if (layer3 != null)
            Layer3 = layer3[0];
        else
            Layer3 = null;

        Rarity = rarity;
        // Counts consecutive non-null lists starting at layer1: a null layer1 gives 0 even when
        // layer2 and layer3 are set, and layer1 plus layer3 without layer2 gives 1.
        LayerCount = 0;
        if (layer1 != null)
        {
            LayerCount++;
            if (layer2 != null)
            {
                LayerCount++;
                if (layer3 != null)
                    LayerCount++;
            }
        }
    }

	/// <summary>
	/// Indices 0 to 2 map to Layer1 to Layer3; any other index falls back to Layer1, so Get(5)
	/// returns Layer1.
	/// </summary>
	public Sprite Get(int index){
		switch (index){
		case 0:
			return Layer1;
		case 1:
			return Layer2;
		case 2:
			return Layer3;
		default:
			return Layer1;
		}
	}

	/// <summary>
	/// Mirrors Get, so an out-of-range index overwrites Layer1; LayerCount is left unchanged.
	/// </summary>
	public void Set(Sprite spr, int index){
		switch (index){
		case 0:
			Layer1 = spr;
			break;
			
		case 1:
			Layer2 = spr;
			break;
			
		case 2:
			Layer3 = spr;
			break;
			
		default:
			Layer1 = spr;
			break;
		} 
	}
}

public class FlowerData : ScriptableObject
{
	/// <summary>
	/// HideInInspector only hides these lists in the Inspector; as public fields they are still
	/// serialized.
	/// </summary>
	[HideInInspector]
	public List<FlowerDataEle> FlowersCommon;
	
	[HideInInspector]
	public List<FlowerDataEle> FlowersRare;
	
	[HideInInspector]
	public List<FlowerDataEle> FlowersEpic;
	
	[HideInInspector]
	public List<FlowerDataEle> FlowersMerge;
	
	/// <summary>
	/// Any maps to the common list here, while FindByKey searches three lists for it. FlowersMerge
	/// is never returned, and rarities not listed give null.
	/// </summary>
	public List<FlowerDataEle> GetListFlower(FlowerRarity rarity)
	{
		
		switch(rarity)
		{
		case FlowerRarity.Common:
			return FlowersCommon;
		case FlowerRarity.Rare:
			return FlowersRare;
		case FlowerRarity.Epic:
			return FlowersEpic;
		case FlowerRarity.Any:
			return FlowersCommon;
		default:
			return null;
		}
	}

    public FlowerDataEle FindByKey(string key, FlowerRarity rarity)
    {
        List<FlowerDataEle> flowers;
        // Any sets flowers to null so the else branch searches several lists; a rarity not listed
        // falls back to the common list.
        switch(rarity)
        {
            case FlowerRarity.Common:
                flowers = FlowersCommon;
                break;
            case FlowerRarity.Rare:
                flowers = FlowersRare;
                break;
            case FlowerRarity.Epic:
                flowers = FlowersEpic;
                break;
            case FlowerRarity.Any:
                flowers = null;
                break;
            default:
                flowers = FlowersCommon;
                break;
        }

        if (flowers != null)
        {
            for (int i = 0; i < flowers.Count; i++)
            {
                if (string.Equals(key, flowers[i].Key))
                {
                    return flowers[i];
                }
            }
        }
        else
        {
            // Searches common, then rare, then epic, so a key found in more than one list returns
            // the common match. FlowersMerge is not searched.
            for (int i = 0; i < FlowersCommon.Count;i++)
            {
                if (string.Equals(key, FlowersCommon[i].Key))
                {
                    return FlowersCommon[i];
                }
            }

            for (int i = 0; i < FlowersRare.Count; i++)
            {
                if (string.Equals(key, FlowersRare[i].Key))
                {
                    return FlowersRare[i];
                }
            }

            for (int i = 0; i < FlowersEpic.Count; i++)
            {
                if (string.Equals(key, FlowersEpic[i].Key))
                {
                    return FlowersEpic[i];
                }
            }
        }

        // Reached when no key matches; string.Equals compares ordinally and is case-sensitive.
        return null;
    }
}
