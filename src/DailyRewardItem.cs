/*
 * Fills a daily-reward cell: the child CustomText gets the day number, red for passed days, and a
 * non-null icon replaces the cell's Image sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardItem : MonoBehaviour {

	public DailyRewardItem() 
	{
	}

	public void SetData(int day, Sprite rewardIcon, bool passed)
	{
        Text dayText = GetComponentInChildren<CustomText>();
        dayText.text = day.ToString();
        if (passed)
        {
            dayText.color = Color.red;
        }
        if(rewardIcon != null)
        {
            GetComponent<Image>().sprite = rewardIcon;
        }
	}
}
