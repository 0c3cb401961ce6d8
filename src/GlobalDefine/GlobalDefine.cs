/*
 * Declares item kinds, rarity tiers and a reward record holding an item type, total and id.
 */
using UnityEngine;

namespace GlobalDefine
{
	public enum ItemType {
		NONE = 0,
		GOLD,
		FIREFLY,
		FLOWER,
		THEME,
		TOTAL
	}

	public enum Rarity {
		COMMON = 0,
		RARE,
		EPIC,
		SPECIAL,
		NONE
	}

	public struct RewardInfo {
		public ItemType type;
		public int total;
		public string id;
	}


}
