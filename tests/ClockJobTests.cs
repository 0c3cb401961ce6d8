using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The jobs that run on the server's clock (LoopWrapper.GetDateTimeNowSync): daily reward, hourly
	/// chest, limited-time offer, idle reward. A day or an hour passes by moving the server
	/// stand-in's clock ("clock HOURS"); the game reads the move at its next internet check.
	/// </summary>
	public class ClockJobTests
	{
		// Consent; the basic tutorial (tap the trunk, tap the branch, miss the next trunk); the gift of
		// one spin; the gacha tutorial's free roll. The main menu then offers every feature.
		static readonly string[] Tutorials =
		{
			"wait 2", "click OnButtonOKPress", "wait 1",
			"click OnPlayGamePressed", "wait 1", "click OnConfirmPressed", "wait 4", "tap", "wait 3", "tap", "wait 12",
			"click OnButtonOKPress", "wait 2",
			"click OnGachaPressed", "wait 2", "click OnButtonOKPress", "wait 1", "click OnFreeGachaRoll", "wait 8",
			"click OnCollectButtonPressed", "wait 3",
		};

		// A run that ends without a tap, and the way back to the main menu.
		static readonly string[] RunAndBack = { "click OnPlayGamePressed", "wait 15", "click OnBackPressed", "wait 10" };

		// The internet check runs every 30 s of frames and its answer (the server's time) comes in
		// real time: a minute of frames holds a check and at least 30 s of frames after it.
		const string NextCheck = "wait 60";

		static string[] Commands(params object[] parts)
		{
			return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
		}

		/// <summary>What each "screen" command printed, in order.</summary>
		static string[] Screens(string output)
		{
			List<string> screens = new List<string>();
			string screen = "";
			foreach (string line in output.Split('\n'))
			{
				screen += line + "\n";
				if (line.StartsWith("score "))
				{
					screens.Add(screen);
					screen = "";
				}
			}
			return screens.ToArray();
		}

		/// <summary>The value after "label " on the screen's line that starts with it, or null.</summary>
		static string Value(string screen, string label)
		{
			string line = screen.Split('\n').FirstOrDefault(l => l.StartsWith(label + " "));
			return line == null ? null : line.Substring(label.Length + 1).Trim();
		}

		static int Gold(string screen)
		{
			return int.Parse(Value(screen, "gold"));
		}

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

		/// <summary>Writes campaign.json: the game's DB/DB changed as given, served as the remote config.</summary>
		static void WriteCampaign(GameSession session, Action<JsonNode> change)
		{
			JsonNode db = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "DB", "DB.json")));
			change(db);
			Directory.CreateDirectory(session.DataFolder);
			File.WriteAllText(Path.Combine(session.DataFolder, "campaign.json"), db.ToJsonString());
		}

		[Fact]
		public void DailyRewardOpensOncePerServerDay()
		{
			GameSession session = new GameSession();
			string[] screens = Screens(session.Run(Commands(Tutorials,
				RunAndBack, "screen", "click OnClaimButtonPressed", "wait 2", "screen",
				RunAndBack, "screen", "click OnBackPressed", "wait 1",
				// At 00:xx the first day lasts a full 24 hours, so the clock moves a little more.
				"clock 25", NextCheck, RunAndBack, "screen", "click OnClaimButtonPressed", "wait 2", "screen")));

			Assert.Contains("button OnClaimButtonPressed", screens[0]);
			Assert.DoesNotContain("text CheckMark: Claimed", screens[0]);
			Assert.Equal(20, Gold(screens[1]) - Gold(screens[0]));
			Assert.DoesNotContain("button OnClaimButtonPressed", screens[2]);
			Assert.Contains("button OnClaimButtonPressed", screens[3]);
			Assert.Contains("text CheckMark: Claimed", screens[3]);
			Assert.Equal(30, Gold(screens[4]) - Gold(screens[3]));
		}

		[Fact]
		public void HourlyChestSpinsTheHourlyTableAfterItsCooldown()
		{
			GameSession session = new GameSession();
			// One row in the hourly table, of an amount no other table gives.
			WriteCampaign(session, db => db["GachaHourlyReward"] = JsonNode.Parse(
				"[{\"ItemType\": \"GOLD\", \"Rarity\": \"COMMON\", \"Percentage\": 100, \"Amount\": 45}]"));
			string[] screens = Screens(session.Run(Commands(Tutorials, "screen",
				"clock 0.05", NextCheck, "screen", "click OnClaimPressed", "wait 1", "screen",
				"clock 0.05", NextCheck, "screen", "click OnClaimPressed", "wait 2", "screen",
				"click OnCollectButtonPressed", "wait 3", "screen")));

			// 5 minutes of short cooldown, 3 of them moved on the server's clock.
			Assert.InRange(Seconds(Value(screens[0], "text TimerText:")), 290, 300);
			Assert.InRange(Seconds(Value(screens[1], "text TimerText:")), 110, 120);
			Assert.Contains("button OnClaimPressed is not interactable", session.Output);
			Assert.Equal("MENU_MAIN", Value(screens[2], "menu"));
			Assert.Equal("Collect", Value(screens[3], "text TimerText:"));
			Assert.Equal("45 Buds", Value(screens[4], "text ResultText:"));
			Assert.Equal(45, Gold(screens[5]) - Gold(screens[3]));
			// The next chest follows the long cooldown of 30 minutes.
			Assert.InRange(Seconds(Value(screens[5], "text TimerText:")), 1790, 1800);
		}

		[Fact]
		public void LimitedOfferGivesAFreeSpinForAnAd()
		{
			GameSession session = new GameSession();
			WriteCampaign(session, db =>
			{
				db["GlobalConfig"]["EnableADS"]["Value"] = true;
				db["GachaLimit"] = JsonNode.Parse("[{\"ItemType\": \"GOLD\", \"Rarity\": \"COMMON\", \"Percentage\": 100, \"Amount\": 100}]");
			});
			string[] screens = Screens(session.Run(Commands(Tutorials, "wait 1", "screen",
				"click Ads_MainMenu", "wait 1", "click OnBackPressed", "wait 1", "screen",
				"click Ads_MainMenu", "wait 1", "click OnConfirmPressed", "wait 6", "screen",
				"click OnCollectButtonPressed", "wait 3", "screen",
				// The next offer comes 30 minutes later, when the main menu opens again.
				"clock 0.6", NextCheck, "click OnGachaPressed", "wait 2", "click OnBackPressed", "wait 2", "screen")));

			Assert.Contains("button Ads_MainMenu", screens[0]);
			Assert.InRange(Seconds(screens[0].Split('\n').Last(l => l.StartsWith("text TimerText:")).Substring(16)), 590, 600);
			// "No thanks" shows no ad.
			Assert.Equal("MENU_MAIN", Value(screens[1], "menu"));
			Assert.Equal("100 Buds", Value(screens[2], "text ResultText:"));
			Assert.Equal(100, Gold(screens[3]) - Gold(screens[1]));
			Assert.DoesNotContain("button Ads_MainMenu", screens[3]);
			Assert.Contains("button Ads_MainMenu", screens[4]);
			Assert.Single(session.VendorLog.Split('\n').Where(l => l.StartsWith("ADS ShowIncentivized enter_section_time_limited_offer")));
		}

		[Fact]
		public void IdlePopupCollectsTheStackedGold()
		{
			GameSession session = new GameSession();
			session.Run("wait 2", "click OnButtonOKPress", "wait 1");
			// Idle gold stacked in the save ("gold|calculated|collected").
			string save = Path.Combine(session.DataFolder, "badass.sav");
			File.WriteAllText(save, File.ReadAllText(save).Replace("IdleReward=0|", "IdleReward=40|"));

			string later = Screens(session.Run("wait 3", "screen", "click OnBackPressed", "wait 2", "screen"))[1];
			string[] screens = Screens(session.Run("wait 3", "screen", "click OnCollectPressed", "wait 2", "screen"));

			Assert.Equal(0, Gold(later));
			Assert.Equal("POPUP POPUP_COLLECTING_IDLE_REWARD", Value(screens[0], "menu"));
			Assert.Equal("40", Value(screens[0], "text Gold:"));
			Assert.Equal(40, Gold(screens[1]));
			Assert.Contains("IdleReward=0|", File.ReadAllText(save));
		}

		[Fact]
		public void GameClockFollowsTheServerClock()
		{
			GameSession session = new GameSession();
			string[] screens = Screens(session.Run(Commands(Tutorials, "screen",
				"clock -1", NextCheck, "screen", "clock 1.05", NextCheck, "screen")));

			// The free chest counts down to a time on the game's clock (GetDateTimeNowSync): an hour
			// back on the server adds an hour to it, and an hour and 3 minutes on takes off 3 minutes.
			int start = Seconds(Value(screens[0], "text TimerText:"));
			Assert.InRange(start, 290, 300);
			Assert.InRange(Seconds(Value(screens[1], "text TimerText:")), 3840, 3900);
			Assert.InRange(Seconds(Value(screens[2], "text TimerText:")), start - 190, start - 170);
		}
	}
}
