/*
 * Shows the current week's five daily rewards and claims today's reward as the menu opens. SetData
 * clones four day items and reuses the fixed endDay item for the fifth, remembering whichever one
 * matches the current day. OnClaimButtonPressed then moves the reward into the inventory, plays
 * that item's collect animation and pops the menu a second later.
 */
using UnityEngine;
using System.Collections.Generic;
using LoopFramework;
using UnityEngine.UI;
using System.Collections;

public class MenuDailyRewardLean : MenuScene
{
	public GameObject normalDay;
	public GameObject endDay;
	public Transform normalDayContainer;
	public RectTransform MainContainer_IPhoneX;
	public Material UIcolor;
	GameObject currentDayObject;

    public override void OnStartOpenMenu()
	{
		base.OnStartOpenMenu();
		GameCamera.Instance.StopRender();
		SetData();

        if (Singleton<LoopWrapper>.Instance.IsIPhoneX)
        {
			Transform normalDayRoot = normalDayContainer.parent;
			// On iPhone X the whole day layout is moved to the position of a dedicated anchor.
			normalDayRoot.position = MainContainer_IPhoneX.position;
        }
	}

	public override void OnFinishCloseMenu()
	{
		base.OnFinishCloseMenu();
		GachaShopMgr.Instance.UnloadShopIcon();
		GameCamera.Instance.ActiveRender();

	}

	public void SetData()
	{
        DailyRewardMgr.Week currentWeek = ProfileMgr.Instance.DailyReward.GetCurrentWeekRewardList();
		int currentDay = ProfileMgr.Instance.DailyReward.GetCurrentDayInWeek();
		Debug.Log("DailyReward currentDay " + currentDay);
		for (int i = 0; i < 4; i++)
		{
			MenuDailyRewardItem newItem = GameObject.Instantiate(normalDay, normalDayContainer).GetComponent<MenuDailyRewardItem>();
			newItem.SetData(i, currentDay, currentWeek.dailyReward[i]);
			if(i == currentDay)
				currentDayObject = newItem.gameObject;
		}
		MenuDailyRewardItem lastReward = endDay.transform.GetComponent<MenuDailyRewardItem>();
		lastReward.SetData(4, currentDay, currentWeek.dailyReward[4]);
		if(currentDay == 4)
			currentDayObject = lastReward.gameObject;

        // The claim is recorded as soon as the data is set, before the player presses the button.
        ProfileMgr.Instance.DailyReward.ClaimDailyReward();
	}

	public void OnClaimButtonPressed()
	{
		ProfileMgr.Instance.Inventory.PutRewardToInventory();
		currentDayObject.transform.Find("RewardIcon").GetComponent<Image>().material = UIcolor;
		currentDayObject.GetComponent<Animator>().enabled = true;
		currentDayObject.GetComponent<Animator>().Play("Collect_Reward");
		StartCoroutine(PopMenu());
	}

	IEnumerator PopMenu()
	{
        // The scaled one-second delay lets Collect_Reward play before the menu pops.
        yield return new WaitForSeconds(1f);
        UIManager.Instance.PopMenu();
	}
}
