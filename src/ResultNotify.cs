/*
 * Shows feedback after a timed action. ShowChestIncrease shows a text for one second. ShowResult
 * picks an icon and a height bonus from the timing result, then hides them after half a second of
 * real time. Both methods run as coroutines on this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ResultNotify : MonoBehaviour {
    public Text NotifyTxt;

    public GameObject InfoContainer;

    public GameObject PerfectIcon;
    public GameObject GreatIcon;
    public GameObject BadIcon;

    public GameObject HeightInfo;

    void Awake()
    {
    }

	public void ShowChestIncrease(){
		StartCoroutine(Couroutine_ShowChest());
	}

	IEnumerator Couroutine_ShowChest(){
		NotifyTxt.gameObject.SetActive(true);
		// Scaled time, so the text stays longer while the game's time scale is below 1.
		yield return new WaitForSeconds(1f);

		NotifyTxt.gameObject.SetActive(false);
	}

    public void ShowResult(Game.TimingResult result, bool isTrunkResult = true)
    {
        StartCoroutine(Couroutine_ShowResult(result, isTrunkResult));
    }

    IEnumerator Couroutine_ShowResult(Game.TimingResult result, bool isTrunkResult = true)
    {
        int heightBonus = 0;
		string height = "0";
        // Every switch branch assigns icon, so it is always set before use.
        GameObject icon;

        switch (result)
        {
            case Game.TimingResult.PERFECT:
				// A trunk result uses the branch bonus values. For example, a perfect trunk hit
				// with perfectBranchBonus 3 produces "+3m".
				heightBonus = isTrunkResult ? GameSetting.Instance.perfectBranchBonus : GameSetting.Instance.perfectBonus;
                height = "+" + heightBonus + "m";
				icon = PerfectIcon;
				HeightInfo.SetActive (heightBonus > 0);
                break;
            case Game.TimingResult.GREAT:
				heightBonus = isTrunkResult ? GameSetting.Instance.greatBranchBonus : GameSetting.Instance.greatBonus;
				height = "+" + heightBonus + "m";
				icon = GreatIcon;
				HeightInfo.SetActive (heightBonus > 0);
                break;
            // Any result other than PERFECT or GREAT keeps height "0" and uses BadIcon.
            default:
				HeightInfo.SetActive (false);
                icon = BadIcon;
                break;
        }
		HeightInfo.gameObject.SetActive (false);
        HeightInfo.transform.Find("Text").GetComponent<Text>().text = height;
        icon.SetActive(result == Game.TimingResult.PERFECT);
		
		// Real time, so the half-second delay ignores Time.timeScale.
		yield return new WaitForSecondsRealtime(0.5f);
		icon.SetActive(false);
		HeightInfo.gameObject.SetActive (false);
    }

}
