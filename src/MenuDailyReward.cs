using UnityEngine;
using LoopFramework;

public class MenuDailyReward : MenuScene
{
	public int currentDay;
	public int maxRewardedDay;
	public int maxShowedReward;
	public Transform rewardList;
	public GameObject rewardObj;

	public override void Start()
	{
		base.Start();
	}

	public void SetData(int rewardCount, int day)
	{
		// Integer division snaps to the start of the page containing day: with maxShowedReward 7
		// and day 9, startDay is 8 and the loop covers 8 to 14; day 7 is still on the page 1 to 7.
		int startDay = ((day - 1) / maxShowedReward * maxShowedReward) + 1;
		int endDay = startDay + maxShowedReward;
		currentDay = day;
		if(endDay > rewardCount + 1)
			endDay = rewardCount + 1;

		for(int i= startDay; i<endDay; i++)
		{
			GameObject newRw = GameObject.Instantiate(rewardObj, rewardList);
			newRw.SetActive(true);
			newRw.GetComponent<DailyRewardItem>().SetData(i,null, i < day);
		}
	}

	public void Claim()
	{
		Debug.Log("claim reward of day " + currentDay);
		ProfileMgr.Instance.DailyReward.ClaimDailyReward();
		UIManager.Instance.PopMenu();
	}

};
