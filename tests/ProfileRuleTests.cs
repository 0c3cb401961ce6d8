using System;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Rules of the profile managers, run in this process on a profile loaded as BootLoader loads it
	/// (InitGlobalManagers, without the scenes and without starting LoopWrapper). The save is
	/// handed to SaveMgr as the strings it holds once read. LoopWrapper is not started, so it is
	/// offline and its synced clock is the local clock.
	/// </summary>
	public class ProfileRuleTests : InProcessTest
	{
		const string AllGachableUnlocked = "Inventory={\"gold\":0,\"firefly\":0,"
			+ "\"flowerUnlockedList\":[\"flower_01\",\"flower_03\",\"flower_05\",\"flower_07\",\"flower_10\"],"
			+ "\"themeUnlockedList\":[\"theme1_canyon\",\"theme2_city\"],"
			+ "\"selectedFlowerList\":[\"flower_01\"],\"selectedTheme\":\"theme1_canyon\",\"rewardGoldList\":[]}";

		static void LoadProfile(params string[] save)
		{
			Singleton<SaveMgr>.Destroy();
			Singleton<GameSaveMgr>.Destroy();
			Singleton<RunRecord>.Destroy();
			foreach (string entry in save)
			{
				int split = entry.IndexOf('=');
				SaveMgr.Instance.SaveString(entry.Substring(0, split), entry.Substring(split + 1));
			}
			GameDB.Instance.Init();
			ProfileMgr.Init();
			ProfileMgr.Instance.InitManagerModule();
			GachaShopMgr.Init();
			Singleton<RunRecord>.Instance.Init();
			ProfileMgr.Instance.Load();
			GachaShopMgr.Instance.ParseSave();
			GachaShopMgr.Instance.UpdateStoreList();
		}

		static InventoryManager Inventory { get { return ProfileMgr.Instance.Inventory; } }

		/// <summary>IsGachable, as MenuGacha asks it after UpdateGachaConfig: only GachaCoins' non-gold rows count.</summary>
		[Theory]
		[InlineData("flower_01\",\"flower_03\",\"flower_05\",\"flower_07", true)] // the EPIC flower_10 is left
		[InlineData("flower_01\",\"flower_03\",\"flower_05\",\"flower_07\",\"flower_10", false)]
		public void GachaIsGachableWhileANonGoldRowHasStock(string unlockedFlowers, bool gachable)
		{
			LoadProfile(AllGachableUnlocked.Replace("flower_01\",\"flower_03\",\"flower_05\",\"flower_07\",\"flower_10", unlockedFlowers));
			GachaShopMgr.Instance.UpdateGachaConfig();
			Assert.Equal(gachable, GachaShopMgr.Instance.IsGachable());
		}

		/// <summary>
		/// GachaHourlyReward: 30 gold at weight 60, 60 gold at weight 30, a common flower at 10. With
		/// every flower owned that row is out of stock, so draws split 2:1 over the two gold rows.
		/// </summary>
		[Fact]
		public void GachaDrawsByTheWeightsOfTheRowsInStock()
		{
			LoadProfile(AllGachableUnlocked);
			UnityEngine.Random.InitState(11);
			var draws = Enumerable.Range(0, 900).Select(i => GachaShopMgr.Instance.GetGachaItem(GachaShopMgr.GachaType.GachaHourlyReward)).ToList();
			Assert.All(draws, d => Assert.Equal(GlobalDefine.ItemType.GOLD, d.type));
			int small = draws.Count(d => d.amount == 30);
			Assert.Equal(900, small + draws.Count(d => d.amount == 60));
			Assert.InRange(small, 550, 650);

			Inventory.PutRewardToInventory();
			Assert.Equal(small * 30 + (900 - small) * 60, Inventory.TotalGold);
		}

		/// <summary>
		/// DB/DB DailyRewardsList in weeks of 5: 20, 30, 40, flower, 100 | 30, 40, 50, 60, 150. The
		/// day number is the saved one (TimeMgr only advances it while online).
		/// </summary>
		[Theory]
		[InlineData(5, 4, 30)]  // day 5 starts the second week
		[InlineData(12, 11, 50)] // past the last week, the last week repeats
		[InlineData(5, 5, 0)]   // claimed today already
		public void DailyRewardGivesTheDayOfTheWeekOnceADay(int day, int lastClaimedDay, int gold)
		{
			LoadProfile("Time=" + DateTime.Now + "|" + day + "|" + DateTime.Now.AddHours(2), "DailyReward=" + lastClaimedDay);
			DailyRewardMgr daily = ProfileMgr.Instance.DailyReward;
			Assert.Equal(gold > 0, daily.ClaimDailyReward());
			Inventory.PutRewardToInventory();
			Assert.Equal(gold, Inventory.TotalGold);
			Assert.False(daily.IsDailyRewardReady());
			Assert.Equal(day.ToString(), daily.GetSaveString());
		}

		/// <summary>
		/// DB/DB FreeRewardConfig: 6 chests a day, cooldowns of 5 and 30 minutes. A chest's flag
		/// names its own wait: opening a short one starts the long wait before the next.
		/// </summary>
		[Theory]
		[InlineData("", 0, false, 5, 6)]                         // a new profile waits one short cooldown
		[InlineData("|False!1!0|True!1!0", 0, true, 30, 1)]      // after a short chest, the long wait
		[InlineData("|True!1!0|False!1!0", 0, true, 5, 1)]       // after a long chest, the short wait
		[InlineData("|False!1!0|True!1!0", -1, true, 30, 6)]     // a chest of yesterday: today's chests are new
		[InlineData("|True!1!0", 0, true, -1, 6)]                // the last chest: the next day's at 00:01
		public void HourlyChestWaitsItsCooldown(string chests, int savedDay, bool opens, int waitMinutes, int chestsLeft)
		{
			DateTime due = DateTime.Now.AddDays(savedDay).AddSeconds(-1);
			LoadProfile(chests == "" ? "HourlyReward=" : "HourlyReward=" + due + chests);
			HourlyReward hourly = ProfileMgr.Instance.HourlyReward;
			DateTime before = DateTime.Now;
			Assert.Equal(opens, hourly.OpenFreeChest());
			DateTime after = DateTime.Now;

			DateTime next = hourly.GetNextChestTime();
			if (waitMinutes < 0)
				Assert.Equal(before.Date.AddDays(1).AddMinutes(1), next.Date.AddHours(next.Hour).AddMinutes(next.Minute));
			else
				Assert.InRange(next, before.AddSeconds(-1).AddMinutes(waitMinutes), after.AddMinutes(waitMinutes));
			Assert.False(hourly.IsFreeChestAvailable());
			Assert.Equal(chestsLeft, hourly.GetSaveString().Split('|').Length - 1);
			Assert.Equal(opens ? 1 : 0, Singleton<RunRecord>.Instance.Get(RecordElement.CLAIM_CHEST));
		}

		/// <summary>Idle gold stacked before the fireflies ran out stays stacked when they come back.</summary>
		[Fact]
		public void IdleGoldStaysStackedWhenTheFirefliesComeBack()
		{
			string hourAgo = DateTime.Now.AddHours(-1).ToString();
			LoadProfile("IdleReward=40|" + hourAgo + "|" + hourAgo);
			Inventory.PutFirefliesToInventory(30);
			ProfileMgr.Instance.IdleReward.OnFireflyChangeNumber();
			Assert.Equal(40, ProfileMgr.Instance.IdleReward.CalculateCurrentIdleReward());
		}

		/// <summary>Gold in and out, and the reward box, which is banked on collecting and at the next start.</summary>
		[Fact]
		public void InventoryGoldIsSpentOnlyWhenThereIsEnoughAndRewardsAreBanked()
		{
			LoadProfile("Inventory={\"gold\":3,\"firefly\":0,\"flowerUnlockedList\":[\"flower_01\"],\"themeUnlockedList\":[\"theme1_canyon\"],"
				+ "\"selectedFlowerList\":[\"flower_01\"],\"selectedTheme\":\"theme1_canyon\",\"rewardGoldList\":[7]}");
			Assert.Equal(10, Inventory.TotalGold);

			Inventory.PutGoldToInventory(20, false);
			Assert.False(Inventory.SpendGold(31));
			Assert.Equal(30, Inventory.TotalGold);
			Assert.True(Inventory.SpendGold(30));
			Assert.Equal(0, Inventory.TotalGold);

			Inventory.PutGoldToRewardBox(20);
			Inventory.PutGoldToRewardBox(5);
			Assert.Equal(0, Inventory.TotalGold);
			Inventory.PutRewardToInventory();
			Assert.Equal(25, Inventory.TotalGold);
			Assert.Equal(20 + 7 + 25, Singleton<RunRecord>.Instance.Get(RecordElement.EARN_BUD));
		}

		/// <summary>A daily reward's shop item: none for an id the store does not have.</summary>
		[Fact]
		public void ShopItemOfAnIdTheStoreDoesNotHaveIsNone()
		{
			LoadProfile();
			Assert.Null(GachaShopMgr.Instance.GetShopItemByID(GlobalDefine.ItemType.FLOWER, "flower_99"));
		}

		/// <summary>A new profile owns the default items; selection takes only owned items and keeps one flower.</summary>
		[Fact]
		public void InventoryItemsStartFromTheDefaultsAndOnlyOwnedOnesAreSelected()
		{
			LoadProfile();
			Assert.Equal(new[] { "flower_01" }, Inventory.GetFlowerUnlockedList());
			Assert.Equal(new[] { "flower_01" }, Inventory.SelectedFlowerList);
			Assert.Equal(new[] { "theme1_canyon" }, Inventory.GetThemUnlockedList());
			Assert.Equal("theme1_canyon", Inventory.SelectedTheme);

			LoadProfile("Inventory={\"gold\":0,\"firefly\":0,\"flowerUnlockedList\":[\"flower_01\",\"flower_03\"],\"themeUnlockedList\":[\"theme1_canyon\"],"
				+ "\"selectedFlowerList\":[\"flower_01\"],\"selectedTheme\":\"theme1_canyon\",\"rewardGoldList\":[]}");
			Assert.False(Inventory.SetSelectedFlower("flower_05", true)); // not owned
			Assert.True(Inventory.SetSelectedFlower("flower_03", true));
			Assert.True(Inventory.SetSelectedFlower("flower_01", false));
			Assert.False(Inventory.SetSelectedFlower("flower_03", false)); // the last selected flower stays
			Assert.Equal(new[] { "flower_03" }, Inventory.SelectedFlowerList);
			Assert.False(Inventory.SetSelectedTheme("theme2_city", true));
			Assert.Equal("theme1_canyon", Inventory.SelectedTheme);
			Inventory.UnlockFlower("flower_01"); // owned already: nothing changes
			Assert.Equal(new[] { "flower_01", "flower_03" }, Inventory.GetFlowerUnlockedList());
			Assert.Equal(new[] { "flower_03" }, Inventory.SelectedFlowerList);
		}
	}

	/// <summary>The save version check needs the booted game: the save library comes through the started vendor layer.</summary>
	public class SaveRuleTests
	{
		/// <summary>GameSaveMgr accepts only SaveVersion 12; a save of another version is wiped and stamped 12.</summary>
		[Fact]
		public void SaveOfAnotherVersionIsWiped()
		{
			GameSession session = new GameSession();
			session.Save = "SaveVersion=11;StepsCompletedTutorial=6;HasShownConsentPopup=1;"
				+ "Inventory={\"gold\":40,\"firefly\":0,\"flowerUnlockedList\":[\"flower_01\"],\"themeUnlockedList\":[\"theme1_canyon\"],"
				+ "\"selectedFlowerList\":[\"flower_01\"],\"selectedTheme\":\"theme1_canyon\",\"rewardGoldList\":[]}";
			session.Run("wait 3", "screen");
			Assert.Equal("0", session.Last("gold"));
			Assert.Equal("POPUP NONE", session.Last("menu")); // the consent popup of a new profile
			Assert.StartsWith("SaveVersion=12", session.Save);
			Assert.DoesNotContain("\"gold\":40", session.Save);
		}
	}
}
