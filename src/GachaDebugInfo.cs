/*
 * A debug UI element with references for gacha config entries and a limited-time label; it defines
 * no methods.
 */
using UnityEngine;

using UnityEngine.UI;

public class GachaDebugInfo : UIElement
{


	private bool isRegister = false;
	public GameObject infoPrefab;
	public Transform gachaConfigContainer;
	public Text limitedTimeCheckText;
	private System.DateTime cache_LimitedTimeShow;

}
