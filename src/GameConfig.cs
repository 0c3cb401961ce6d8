/*
 * Holds build settings as a Unity ScriptableObject asset: string identifiers, links, numeric
 * values and boolean flags, all as public fields that Unity serializes and shows in the Inspector.
 */
using UnityEngine;

#pragma warning disable 0414
[System.Serializable]
public class GameConfig : ScriptableObject
{
	#region ----- CVS Variables -----
	public string ggi;
	public string pid;
	public string client_id;
	public string version;
	public string igp_code;
	public string game_operator;
	public string adsUnityAppId;
	public string adsVungleAppId;
	public string adsAdMobAppId;
	public string adsIronSourceAppId;
	public int crmRefreshPeriod;
	/// <summary>
	/// These field initializers are only the defaults for a newly created asset; the values saved
	/// in the asset replace them when it loads.
	/// </summary>
	public int linkCredentialFlow=0;
	public string iapSignature1;
	public long iapSignature2 = 0;
	public long iapSignature3 = 0;

	public string shareLink;
	public string facebookPageLink;
	public string rateGameLink;

	public bool useShortLinkForRateGame = false;
	public string updateGameLink;
	public bool useShortLinkForUpdateGame = false;


	#endregion

	#region ----- Open Variables -----
	/// <summary>
	/// Header only adds a labelled group in the Inspector above the flags that follow.
	/// </summary>
	[Header("Game network configuration")]
	public bool enableLocalPN = false;
	public bool enableOnlinePN = false;
	public bool autoDatacenterSelect = true;
	#endregion

}
#pragma warning restore 0414
