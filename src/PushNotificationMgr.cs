using UnityEngine;
using System;
using LoopFramework;

//Create this file in *Project/Resources/PushNotification*
[Serializable]
public class LocalPushNotificationItem
{
	public LocalPushNotificationType Type;
	
	//Default language for PN, but Title&Body text now are ID of Text 
	//user will see localized text depend on Device Language
	//Text ID is define in LocalizationPushNotification.grs
	public string TitleTextID;
	public string BodyTextID;
}

public class LocalPushNotificationData : ScriptableObject
{
	public LocalPushNotificationItem[] items;
}

public class PushNotificationMgr : Singleton<PushNotificationMgr>
{
	private LocalPushNotificationData localPushNotificationData;
	
	/// <summary>
	/// Must run before RegisterLocalPushNotifications, which does nothing while the data is null.
	/// </summary>
	public void Init()
	{
		localPushNotificationData = Resources.Load<LocalPushNotificationData>("PushNotification/LocalPushNotificationData");
	}

	//call this to register all LocalPN and save to device, each time user launch app
	public void RegisterLocalPushNotifications ()
	{
		if (localPushNotificationData == null)
		{
			return;
		}

		//clear 1st, all pn will re-register below
		UnregisterLocalPushNotifications();
		
		//get Time by server only, in case user change device time
		DateTime currentTime = LoopWrapper.Instance.GetDateTimeNowSync();

		for(int idx = 0, count = localPushNotificationData.items.Length; idx < count; ++idx)
		{
			LocalPushNotificationItem item = localPushNotificationData.items[idx];
			string title = Localization.Instance.GetString(item.TitleTextID);
			string body = Localization.Instance.GetString(item.BodyTextID);
			// -1 means no schedule: the reward is already available or the type has no case, and
			// the item is skipped.
			double nextCycleInSecond = -1;
			switch (item.Type)
			{
				case LocalPushNotificationType.IV_REWARD: //IV reward
					if(GachaShopMgr.Instance.IsNeedCheckLimitedAds() == false)
					{
						TimeSpan timeToCheck = GachaShopMgr.Instance.DelayTimeToCheckLimitedAds();
						nextCycleInSecond = timeToCheck.TotalSeconds;
					}
					break;
				case LocalPushNotificationType.FREE_REWARD: //Free chest reward
					DateTime nextChestTime = ProfileMgr.Instance.HourlyReward.GetNextChestTime();
					// Scheduled only while the chest time is still in the future. currentTime
					// comes from the server clock.
					if (currentTime < nextChestTime)
					{
						nextCycleInSecond = (ProfileMgr.Instance.HourlyReward.GetNextChestTime() - currentTime).TotalSeconds;
					}
					break;
				case LocalPushNotificationType.DAILY_REWARD: //daily reward
					if (ProfileMgr.Instance.DailyReward.IsDailyRewardReady() == false)
					{
						nextCycleInSecond = ProfileMgr.Instance.Time.GetTimeToNextDay().TotalSeconds;
					}
					break;
				case LocalPushNotificationType.INACTIVE_2DAY:
					// Inactive reminders count from this call, so re-registering on each launch
					// pushes them back, e.g. 2 days = 172800 seconds.
					nextCycleInSecond = TimeSpan.FromDays(2).TotalSeconds;
					break;
				case LocalPushNotificationType.INACTIVE_3DAY:
					nextCycleInSecond = TimeSpan.FromDays(3).TotalSeconds;
					break;
				case LocalPushNotificationType.INACTIVE_7DAY:
					nextCycleInSecond = TimeSpan.FromDays(7).TotalSeconds;
					break;
			}

			if (nextCycleInSecond < 0)
			{
				//something wrong
				Debug.LogWarning("Missing Implement logic for PN: " + item.Type);
				continue;
			}
			
			// The cast to uint drops fractional seconds, e.g. 3600.7 becomes 3600.
			LoopWrapper.Instance.SendLocalPN(title, body, LoopWrapper.PushNotificationType.E_Type.LAUNCH, (uint)nextCycleInSecond);
		}
	}

	public void UnregisterLocalPushNotifications()
	{
		LoopWrapper.Instance.CancelAllLocalNotifications();
	}
}
