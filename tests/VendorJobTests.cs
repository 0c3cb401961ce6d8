using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
	/// <summary>
	/// The jobs that go through the vendor layer: push notifications, ad placements, sign-in and
	/// leaderboard, tracking and remote config, played through the start as a person would and
	/// read back from the screen and the vendor stand-in's log.
	/// </summary>
	public class VendorJobTests
	{
		/// <summary>
		/// A run after the tutorials that beats the tutorial's best (68 m): four taps in the
		/// marked zones of the first two trunks and branches, then the third trunk runs over at
		/// 104 m. Back then leaves the end screen, and the day's reward that opens is claimed.
		/// </summary>
		static readonly string[] RunTo104 =
		{
			"click OnPlayGamePressed", "wait 2.3", "tap", "wait 2.8", "tap", "wait 2.05", "tap", "wait 2.8", "tap",
			"wait 6", "click OnBackPressed", "wait 3", "click OnClaimButtonPressed", "wait 2",
		};

		static string Tracking(TrackingEvents.TRACKING_EVENTS id)
		{
			return "TRACKING " + (int)id + " ";
		}

		[Fact]
		public void GoingToTheBackgroundSchedulesTheLocalNotifications()
		{
			GameSession game = new GameSession();
			game.Run("wait 3");

			// quit sends the app to the background: the old notifications are cancelled, then
			// each one with a time to wait for is scheduled; the day's reward, already waiting,
			// and the limited offer, already open, are not announced.
			string log = game.VendorLog;
			int cancel = log.LastIndexOf("NOTIFICATION CancelAll");
			Assert.True(cancel >= 0);
			string scheduled = log.Substring(cancel);
			// the chest's five minutes are counted on the game's clock, which runs on while the
			// frames are played
			int chest = int.Parse(Regex.Match(scheduled, @"NOTIFICATION Send launch (\d+) Free Chest").Groups[1].Value);
			Assert.InRange(chest, 240, 300);
			Assert.Contains("NOTIFICATION Send launch 172800 Your Tree Misses You", scheduled);
			Assert.Contains("NOTIFICATION Send launch 604800 Time to Bloom", scheduled);
			Assert.DoesNotContain("Daily Reward", scheduled);
			Assert.DoesNotContain("Free Spin", scheduled);
		}

		[Fact]
		public void EachPlacementReachesTheStandInWhenTheCampaignTurnsAdsOn()
		{
			GameSession game = new GameSession();
			game.WriteCampaign(AdsOn);
			// The revive video is pressed twice: the second press cannot reach the button under the
			// loading popup of the first one's video.
			game.Run(Then(ThroughTutorials,
				"click OnOptionPressed", "wait 1", "click OnBackPressed", "wait 1",
				"click OnShopPressed", "wait 1", "click OnBackPressed", "wait 1",
				"click OnPlayGamePressed", "wait 4", "click AdsRevive", "click AdsRevive", "wait 14",
				"click OnBackPressed", "wait 2", "background", "foreground", "wait 1"));

			Assert.Contains("no active button AdsRevive", game.Output);
			Assert.Single(game.VendorLog.Split('\n'), l => l.StartsWith("ADS ShowIncentivized enter_section_revive_once"));
			foreach (string placement in new[] { "launch_start", "launch_resume", "exit_section_results", "enter_section_results",
				"exit_section_options", "exit_section_store_flowers_themes" })
				Assert.Contains("POINTCUT " + placement + "\n", game.VendorLog);
			// Banner placements show a banner; rewarded ones ask whether a video is there.
			foreach (string banner in new[] { "enter_section_main_menu_banner", "enter_section_options_banner",
				"enter_section_store_flowers_themes_banner", "enter_section_action_phase_banner" })
				Assert.Contains("ADS ShowBanner " + banner, game.VendorLog);
			foreach (string rewarded in new[] { "enter_section_revive_once", "enter_section_main_menu_gacha", "enter_section_time_limited_offer" })
			{
				Assert.Contains("POINTCUT " + rewarded + " action=incentivized_video\n", game.VendorLog);
				Assert.Contains("ADS CheckAdAvailable " + rewarded + "\n", game.VendorLog);
			}
		}

		[Fact]
		public void TheSignedInPlayersBestIsPostedAndTheLeaderboardAnswersWithIt()
		{
			GameSession game = new GameSession();
			// The tutorial's run (68 m) is played before signing in.
			game.Run(Then(ThroughTutorials, "click OnGoogleLoginPressed", "wait 1",
				RunTo104, "click OnLeaderboardPressed", "wait 1", "screen"));

			Assert.Contains("button OnLeaderboardPressed", game.Output);
			Assert.Equal("0 best 104", game.Last("score"));
			Assert.Contains("SOCIAL Login GameAPI local_player", game.VendorLog);
			Assert.DoesNotContain("SOCIAL Score YOUR_LEADERBOARD_ID 68", game.VendorLog);
			Assert.Contains("SOCIAL Score YOUR_LEADERBOARD_ID 104", game.VendorLog);
			Assert.Contains("SOCIAL Leaderboard YOUR_LEADERBOARD_ID 1:Player=104", game.VendorLog);
		}

		[Fact]
		public void TheEventsOfALaunchAndARunAreTrackedWithTheirParameters()
		{
			GameSession game = new GameSession();
			// The first start ends in the middle of a run.
			game.Run(Then(ThroughTutorials, "click OnPlayGamePressed", "wait 1"));
			string first = game.VendorLog;
			Assert.Contains(Tracking(TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_INVENTORY_STATUS) + "crm_game_version=1 inventory_trigger="
				+ (int)TrackingEvents.TRACKING_INVENTORY_TRIGGER.TRACKING_INVENTORY_TRIGGER_FRESH_INSTALL + " items_owned_amount=2 progress_index=0 soft_currency1_balance=0", first);
			Assert.Contains(Tracking(TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_TUTORIAL_INTERACTION), first);
			Assert.Contains(Tracking(TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_SINGLE_MISSION_PLAYED) + "result=" + (int)TrackingEvents.TRACKING_RESULT.TRACKING_RESULT_LOSE
				+ " result_param=" + (int)TrackingEvents.TRACKING_RESULT_PARAM.TRACKING_RESULT_PARAM_BACK_TO_MAIN_MENU_YES, first);
			Assert.Contains("mode=0 stage=0 score=68 max_combo=1 use_revive=0 progress_index=68", first);
			Assert.Contains(Tracking(TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_PROGRESSION) + "progress_index=68", first);

			// The next start reports the interrupted run, then a launch that is not the first.
			game.Run("wait 3");
			string second = game.VendorLog.Substring(first.Length);
			Assert.Contains("result_param=" + (int)TrackingEvents.TRACKING_RESULT_PARAM.TRACKING_RESULT_PARAM_OS_INTERRUPT, second);
			Assert.Contains("inventory_trigger=" + (int)TrackingEvents.TRACKING_INVENTORY_TRIGGER.TRACKING_INVENTORY_TRIGGER_GAME_LAUNCH, second);
			Assert.Contains(Tracking(TrackingEvents.TRACKING_EVENTS.TRACKING_EVENTS_LOADING_TIMES), second);
		}

		[Theory]
		[InlineData(0.7, "60", "63", true)]
		[InlineData(0, "100", "103", false)]
		public void ACampaignConfigReplacesTheDefaultsUnlessAListenerRejectsIt(double slowDownRatio, string giftText, string gold, bool adsOn)
		{
			GameSession game = new GameSession();
			// A slow-down ratio of 0 is a config the game settings reject.
			game.WriteCampaign(db =>
			{
				db["GlobalConfig"]["Open Gacha"]["Value"] = 60;
				AdsOn(db);
				db["GlobalConfig"]["SlowDownRatio"]["Value"] = slowDownRatio;
			});
			game.Run(Then(ThroughTutorials.Take(11).ToArray(), "screen", "click OnButtonOKPress", "wait 3", "screen"));

			Assert.Contains("CRM CONFIG campaign.json", game.VendorLog);
			// The tutorial's gift is one spin's price.
			Assert.Contains("text Description: Here are " + giftText + " buds", game.Output);
			Assert.Equal(gold, game.Last("gold"));
			Assert.Equal(adsOn, game.VendorLog.Contains("POINTCUT launch_start"));
		}
	}
}
