/// <summary>
/// Defines credential link flows and, for internal use, Facebook like-button styles and auxiliary
/// positions.
/// </summary>
public enum LinkCredentialFlow
{
	NO_LINK,
	SINGLE_DEVICE,
	MULTIPLE_DEVICES
}

namespace OnlineLibs.SocialLib
{
	internal enum FBLikeButtonStyle
	{
		FB_LIKE_BUTTON_STYLE_STANDARD,
		FB_LIKE_BUTTON_STYLE_BOXCOUNT,
		FB_LIKE_BUTTON_STYLE_BUTTON,
		/// <summary>
		/// As the last member, its value 3 equals the number of styles before it.
		/// </summary>
		FB_LIKE_BUTTON_STYLE_COUNT,
	}
	
	internal enum FBLikeButtonAuxPosition
	{
		FB_LIKE_BUTTON_AUX_POSITION_INLINE,
		FB_LIKE_BUTTON_AUX_POSITION_TOP,
		FB_LIKE_BUTTON_AUX_POSITION_BOTTOM,
		FB_LIKE_BUTTON_AUX_POSITION_COUNT,
	}
}
