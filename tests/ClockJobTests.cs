using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
	/// <summary>
	/// The jobs that run on the server's clock (LoopWrapper.GetDateTimeNowSync): daily reward, hourly
	/// chest, limited-time offer, idle reward. A day or an hour passes by moving the server
	/// stand-in's clock ("clock HOURS"); the game reads the move at its next internet check.
	/// </summary>
	public class ClockJobTests
	{
		// The internet check runs every 30 s of frames and its answer (the server's time) comes in
		// real time: a minute of frames holds a check and at least 30 s of frames after it.
		const string NextCheck = "wait 60";

		/// <summary>A countdown as the game writes it ("1h4m", "2m0s", "45s"), in seconds.</summary>
		static int Seconds(string countdown)
		{
			int seconds = 0, number = 0;
			foreach (char c in countdown)
			{
				if (char.IsDigit(c))
					number = number * 10 + (c - '0');
				else
				{
					seconds += number * (c == 'h' ? 3600 : c == 'm' ? 60 : 1);
					number = 0;
				}
			}
			return seconds;
		}

		[Fact]
		public void DailyRewardOpensOncePerServerDay()
		{
			GameSession session = new GameSession();
			// To noon after the next midnight: the day is counted half a day past its deadline, and the
			// next day still starts at the midnight after.
			double toNoon = (DateTime.Today.AddDays(1).AddHours(12) - DateTime.Now).TotalHours;
			session.Run(Then(ThroughTutorials,
				OneRun, "screen", "click OnClaimButtonPressed", "wait 2", "screen",
				OneRun, "screen", "click OnBackPressed", "wait 1",
				"clock " + toNoon.ToString(CultureInfo.InvariantCulture), NextCheck, OneRun, "screen", "click OnClaimButtonPressed", "wait 2", "screen",
				"clock 13", NextCheck, OneRun, "screen"));
			string[] screens = session.Screens();

			Assert.Contains("button OnClaimButtonPressed", screens[0]);
			Assert.DoesNotContain("text CheckMark: Claimed", screens[0]);
			Assert.Equal(20, Number(screens[1], "gold") - Number(screens[0], "gold"));
			Assert.DoesNotContain("button OnClaimButtonPressed", screens[2]);
			Assert.Contains("button OnClaimButtonPressed", screens[3]);
			Assert.Contains("text CheckMark: Claimed", screens[3]);
			Assert.Equal(30, Number(screens[4], "gold") - Number(screens[3], "gold"));
			Assert.Contains("button OnClaimButtonPressed", screens[5]);
		}

		[Fact]
		public void HourlyChestSpinsTheHourlyTableAfterItsCooldown()
		{
			GameSession session = new GameSession();
			// One row in the hourly table, of an amount no other table gives.
			session.WriteCampaign(db => db["GachaHourlyReward"] = JsonNode.Parse(
				"[{\"ItemType\": \"GOLD\", \"Rarity\": \"COMMON\", \"Percentage\": 100, \"Amount\": 45}]"));
			session.Run(Then(ThroughTutorials, "screen",
				"clock 0.05", NextCheck, "screen", "click OnClaimPressed", "wait 1", "screen",
				"clock 0.05", NextCheck, "screen", "click OnClaimPressed", "wait 2", "screen",
				"click OnCollectButtonPressed", "wait 3", "screen"));
			string[] screens = session.Screens();

			// 5 minutes of short cooldown, 3 of them moved on the server's clock.
			Assert.InRange(Seconds(Value(screens[0], "text TimerText:")), 290, 300);
			Assert.InRange(Seconds(Value(screens[1], "text TimerText:")), 110, 120);
			Assert.Contains("button OnClaimPressed is not interactable", session.Output);
			Assert.Equal("MENU_MAIN", Value(screens[2], "menu"));
			Assert.Equal("Collect", Value(screens[3], "text TimerText:"));
			Assert.Equal("45 Buds", Value(screens[4], "text ResultText:"));
			Assert.Equal(45, Number(screens[5], "gold") - Number(screens[3], "gold"));
			// The next chest follows the long cooldown of 30 minutes.
			Assert.InRange(Seconds(Value(screens[5], "text TimerText:")), 1790, 1800);
		}

		[Fact]
		public void LimitedOfferGivesAFreeSpinForAnAd()
		{
			GameSession session = new GameSession();
			session.WriteCampaign(db =>
			{
				AdsOn(db);
				db["GachaLimit"] = JsonNode.Parse("[{\"ItemType\": \"GOLD\", \"Rarity\": \"COMMON\", \"Percentage\": 100, \"Amount\": 100}]");
			});
			session.Run(Then(ThroughTutorials, "wait 1", "screen",
				"click Ads_MainMenu", "wait 1", "click OnBackPressed", "wait 1", "screen",
				"click Ads_MainMenu", "wait 1", "click OnConfirmPressed", "wait 6", "screen",
				"click OnCollectButtonPressed", "wait 3", "screen",
				// The next offer comes 30 minutes later, when the main menu opens again.
				"clock 0.6", NextCheck, "click OnGachaPressed", "wait 2", "click OnBackPressed", "wait 2", "screen"));
			string[] screens = session.Screens();

			Assert.Contains("button Ads_MainMenu", screens[0]);
			Assert.InRange(Seconds(screens[0].Split('\n').Last(l => l.StartsWith("text TimerText:")).Substring(16)), 590, 600);
			// "No thanks" shows no ad.
			Assert.Equal("MENU_MAIN", Value(screens[1], "menu"));
			Assert.Equal("100 Buds", Value(screens[2], "text ResultText:"));
			Assert.Equal(100, Number(screens[3], "gold") - Number(screens[1], "gold"));
			Assert.DoesNotContain("button Ads_MainMenu", screens[3]);
			Assert.Contains("button Ads_MainMenu", screens[4]);
			Assert.Single(session.VendorLog.Split('\n'), l => l.StartsWith("ADS ShowIncentivized enter_section_time_limited_offer"));
		}

		[Fact]
		public void IdlePopupCollectsTheStackedGold()
		{
			GameSession session = new GameSession();
			session.Run("wait 2", "click OnButtonOKPress", "wait 1");
			// Idle gold stacked in the save ("gold|calculated|collected") 5 hours ago, and 60 fireflies:
			// a gold a minute for the 3 hours the stack grows (IdleSettingDef.MaxStackHours).
			string fiveHoursAgo = DateTime.Now.AddHours(-5).ToString(CultureInfo.InvariantCulture);
			session.Save = Regex.Replace(session.Save, "IdleReward=[^;]*", "IdleReward=40|" + fiveHoursAgo + "|" + fiveHoursAgo)
				.Replace("\"firefly\":0", "\"firefly\":60");

			session.Run("wait 3", "screen", "click OnBackPressed", "wait 2", "screen");
			string later = session.Screens()[1];
			session.Run("wait 3", "screen", "click OnCollectPressed", "wait 2", "screen");
			string[] screens = session.Screens();

			Assert.Equal(0, Number(later, "gold"));
			Assert.Equal("POPUP POPUP_COLLECTING_IDLE_REWARD", Value(screens[0], "menu"));
			Assert.Equal("220", Value(screens[0], "text Gold:"));
			Assert.Equal(220, Number(screens[1], "gold"));
			Assert.Contains("IdleReward=0|", session.Save);
		}

		[Fact]
		public void GameClockFollowsTheServerClock()
		{
			GameSession session = new GameSession();
			session.Run(Then(ThroughTutorials, "screen",
				"clock -1", NextCheck, "screen", "clock 1.05", NextCheck, "screen"));
			string[] screens = session.Screens();

			// The free chest counts down to a time on the game's clock (GetDateTimeNowSync): an hour
			// back on the server adds an hour to it, and an hour and 3 minutes on takes off 3 minutes.
			int start = Seconds(Value(screens[0], "text TimerText:"));
			Assert.InRange(start, 290, 300);
			Assert.InRange(Seconds(Value(screens[1], "text TimerText:")), 3840, 3900);
			Assert.InRange(Seconds(Value(screens[2], "text TimerText:")), start - 190, start - 170);
		}
	}
}
