using System.IO;
using System.Linq;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
	/// <summary>
	/// Launch, the basic tutorial, a run, revive, the end screen and the save, played through the
	/// start as a person would.
	/// </summary>
	public class CoreJobTests
	{
		/// <summary>
		/// Play, then six taps each in the PERFECT part of the marked zone (trunk, branch, trunk...):
		/// the combo raises the gold from 3 to 37.
		/// </summary>
		static readonly string[] PerfectRun =
		{
			"click OnPlayGamePressed",
			"frames 141", "tap", "frames 179", "tap", "frames 131", "tap",
			"frames 179", "tap", "frames 139", "tap", "frames 179", "tap",
		};

		[Fact]
		public void Launch_EndsOnTheMainMenuWithTheGold()
		{
			GameSession game = new GameSession();
			game.Run("wait 2", "click OnButtonOKPress", "wait 1", "screen");

			Assert.Equal("MENU_MAIN", game.Last("menu"));
			Assert.Contains("button OnPlayGamePressed", game.Output);
			Assert.Contains("text GoldText: 0", game.Output);
			// The boot ran to its end: the launch is counted.
			Assert.Contains("\"PlayTimes\"", game.Prefs);
		}

		[Fact]
		public void BasicTutorial_TappingAsAsked_IsSavedAsDone()
		{
			GameSession game = new GameSession();
			game.Run("wait 2", "click OnButtonOKPress", "wait 1", "click OnPlayGamePressed", "wait 1", "click OnConfirmPressed",
				"wait 1", "screen", "wait 2", "tap", "wait 1", "screen", "wait 1.5", "tap", "wait 1");

			string[] screens = game.Screens();
			Assert.Contains("text BoldGuideText: Tap when it reaches the zone!", screens[0]);
			Assert.Contains("text BoldGuideText: Tap when its water reaches the zone!", screens[1]);
			Assert.Contains("StepsCompletedTutorial=2;", game.Save);
		}

		[Fact]
		public void Run_TapsInTheZoneGrowBranches_AndAMissEndsIt()
		{
			GameSession game = new GameSession();
			// A GREAT on the trunk, a PERFECT on the branch, no tap on the next trunk; then a replay
			// tapped far too early.
			game.Run(Then(ThroughTutorials,
				"click OnPlayGamePressed", "frames 120", "tap", "wait 2", "screen",
				"frames 50", "tap", "wait 2", "screen", "wait 3", "screen",
				"click OnReplayPressed", "frames 60", "tap", "frames 5", "screen"));

			string[] screens = game.Screens();
			string great = screens[screens.Length - 4], perfect = screens[screens.Length - 3];
			// A GREAT is worth one gold, a PERFECT its combo's gold (2).
			Assert.Equal(4, Number(great, "gold"));
			Assert.Equal(6, Number(perfect, "gold"));
			// The tutorial's run beat the best of 0: the next run shows the marker to the best again.
			Assert.Equal((68 - Number(great, "score")) + "m", Value(great, "text ToBest:"));
			// The first trunk is 35 m high: the water now rises in the next one, above it.
			Assert.True(Number(perfect, "score") > 35);
			Assert.Contains("menu MENU_ENDSCREEN", screens[screens.Length - 2]);
			Assert.Contains("menu MENU_ENDSCREEN", screens[screens.Length - 1]);
			Assert.True(Number(screens[screens.Length - 1], "score") < 35);
			// Runs saved at the end screen: one more PERFECT branch (the second record).
			Assert.Contains("RunRecord=1,1,", game.Save);
		}

		[Fact]
		public void Revive_PayingGold_CountsDownAndResumesTheRun()
		{
			GameSession game = new GameSession();
			game.Run(Then(ThroughTutorials, PerfectRun,
				"wait 3", "screen", "click OnPayToRevivePressed", "frames 30", "screen", "wait 2", "screen", "wait 1.5", "screen"));

			string[] screens = game.Screens();
			string offer = screens[screens.Length - 4], counting = screens[screens.Length - 3];
			string stillCounting = screens[screens.Length - 2], resumed = screens[screens.Length - 1];
			Assert.Contains("text Price: 30", offer);
			Assert.Equal(Number(offer, "gold") - 30, Number(counting, "gold"));
			Assert.Contains("menu POPUP POPUP_COUNT_DOWN", counting);
			Assert.Contains("menu POPUP POPUP_COUNT_DOWN", stillCounting);
			// The run waits for the count, then goes on.
			Assert.Equal(Number(counting, "score"), Number(stillCounting, "score"));
			Assert.Contains("menu NONE", resumed);
			Assert.True(Number(resumed, "score") > Number(counting, "score"));
		}

		[Fact]
		public void Revive_WatchingAnAd_ResumesTheRun_AndDecliningEndsIt()
		{
			GameSession game = new GameSession();
			game.Run(ThroughTutorials);
			game.WriteCampaign(AdsOn);

			// The video, then the count, which holds the run; then the run goes on. A replay's offer
			// is declined.
			game.Run("wait 2", "click OnPlayGamePressed", "wait 3", "screen", "click AdsRevive", "wait 5.5", "screen",
				"wait 1.5", "screen", "wait 2", "screen",
				"wait 8", "click OnReplayPressed", "wait 4", "screen", "click OnSkipPressed", "wait 1", "screen");

			string[] screens = game.Screens();
			Assert.Contains("button AdsRevive", screens[0]);
			Assert.Contains("ADS Reward enter_section_revive_once", game.VendorLog);
			Assert.Contains("menu POPUP POPUP_COUNT_DOWN", screens[1]);
			Assert.Contains("menu POPUP POPUP_COUNT_DOWN", screens[2]);
			Assert.Equal(Number(screens[1], "score"), Number(screens[2], "score"));
			Assert.Contains("menu NONE", screens[3]);
			Assert.True(Number(screens[3], "score") > Number(screens[2], "score"));
			Assert.Contains("button AdsRevive", screens[4]);
			Assert.Contains("menu MENU_ENDSCREEN", screens[5]);
			Assert.Contains("button OnReplayPressed", screens[5]);
			Assert.DoesNotContain("button AdsRevive", screens[5]);
		}

		[Fact]
		public void EndScreen_ShowsTheScore_AndReplaysSharesAndGoesBack()
		{
			GameSession game = new GameSession();
			// Back on the main menu, the first daily reward opens over it: claim it.
			game.Run(Then(ThroughTutorials,
				"click OnPlayGamePressed", "wait 3", "screen", "click OnSharePressed", "click OnReplayPressed", "wait 1", "screen",
				"wait 3", "click OnBackPressed", "wait 1", "click OnClaimButtonPressed", "wait 2", "screen"));

			string[] screens = game.Screens();
			string end = screens[screens.Length - 3], replay = screens[screens.Length - 2], back = screens[screens.Length - 1];
			Assert.Contains("text ScoreText: 36m", end);
			Assert.Contains("score 36 best 68", end);
			string screenShot = Path.Combine(game.DataFolder, "ScreenShot.png");
			Assert.Contains("UI NativeShare ", game.VendorLog);
			Assert.Contains(" " + screenShot + " ", game.VendorLog);
			Assert.True(File.Exists(screenShot));
			Assert.Contains("menu NONE", replay);
			Assert.True(Number(replay, "score") < 36);
			Assert.Contains("button OnPlayGamePressed", back);
		}

		[Fact]
		public void Save_QuitAndStartAgain_KeepsGoldBestRecordsAndTutorials()
		{
			GameSession game = new GameSession();
			// Two PERFECT taps (5 gold), a miss at 69 m; quit on the end screen.
			game.Run(Then(ThroughTutorials, "click OnPlayGamePressed", "frames 141", "tap", "frames 179", "tap", "wait 6", "screen"));
			Assert.Equal("8", game.Last("gold"));
			Assert.Contains("RunRecord=2,1,69,0,2,", game.Save);

			game.Run("wait 2", "screen", "click OnPlayGamePressed", "wait 4");
			Assert.Equal("8", game.Last("gold"));
			Assert.Equal("0 best 69", game.Last("score"));
			// The consent given is not asked again.
			Assert.DoesNotContain("button OnButtonOKPress", game.Output);
			// Both tutorials done: Play shows and no tutorial starts.
			Assert.Contains("button OnPlayGamePressed", game.Output);
			Assert.DoesNotContain("text Hand", game.Output);
			// The records go on from the saved ones: a third run played.
			Assert.Contains("RunRecord=2,1,69,0,3,", game.Save);
		}

		[Fact]
		public void Revive_WithTooLittleGold_IsNotOffered()
		{
			GameSession game = new GameSession();
			game.Run(Then(ThroughTutorials, "click OnPlayGamePressed", "wait 3", "screen"));

			Assert.Equal("3", game.Last("gold"));
			Assert.Equal("MENU_ENDSCREEN", game.Last("menu"));
			Assert.DoesNotContain("button OnPayToRevivePressed", game.Output);
			Assert.Contains("button OnReplayPressed", game.Screens().Last());
		}
	}
}
