using UnityEngine;
using UnityEngine.UI;

public enum FontModular
{
	/// <summary>
	/// The explicit numbers keep stored integer values valid if entries are reordered.
	/// </summary>
	ENGLISH = 0, // English, Vietnamese, Malay, Indonesia
	EUROPE = 1, // French, German
	ASIAN = 2,
	ASIAN_THAI = 3,
	ASIAN_CHINESE = 4,
	ASIAN_KOREAN = 5,
	LOW_SETTING = 6
}

// refer to figma document  "FontGuideline2"
public enum FontStyle
{
	/// <summary>
	/// No change; below H1 so the H1 to H15 numbers stay unchanged.
	/// </summary>
	None = -1,
	H1 = 0,
	H2 = 1,
	H3 = 2,
	H4 = 3,
	H5 = 4,
	H6 = 5,
	H7 = 6,
	H8 = 7,
	H9 = 8,
	H10 = 9,
	H11 = 10,
	H12 = 11,
	H13 = 12,
	H14 = 13,
	H15 = 14,
	/// <summary>
	/// Added after H15 as 15 so the H1 to H15 numbers stay unchanged.
	/// </summary>
	H5_BLACK = 15
}
