using UnityEngine;

/// <summary>
/// Recorded player actions, indexed from zero, with NONE set to -1.
/// </summary>
public enum RecordElement {
			NONE = -1,
			PERFECT_RELEASE=0,
			PERFECT_TAP,
			DISTANCE_REACH,
			SURVIVE,
			PLAY_GAME,
			PLAY_IN_DAY,
			GET_COMMON_FLOWER,
			GET_RARE_FLOWER,
			GET_EPIC_FLOWER,
			GET_RARE_THEME,
			GET_EPIC_THEME,
			FIREFLYES,
			BUY_GACHA,
			EARN_BUD,
			DOUBLE,
			FREE,
			DIE,
			CLAIM_CHEST,
			/// <summary>
			/// As the last member, its value 18 counts the entries from PERFECT_RELEASE onward.
			/// </summary>
			NUM_ELEMENT
	}
