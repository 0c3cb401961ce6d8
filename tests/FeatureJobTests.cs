using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
	/// <summary>
	/// The main menu's features, played through the start as a person would: achievements, the rate
	/// prompt, the consent and help popups, sound, the graphics profile and the new-version check.
	/// </summary>
	public class FeatureJobTests
	{
		[Fact]
		public void Achievement_ReachedWhileSignedIn_IsSent_AndOneReachedBefore_AtTheNextStartsSignIn()
		{
			GameSession game = new GameSession();

			// The first run's record is reached before signing in; the free chest's once the chest
			// is claimed, after its cooldown, signed in.
			game.Run(Then(ThroughTutorials, "click OnGoogleLoginPressed", "wait 1", "clock 0.1", "wait 35", "click OnClaimPressed", "wait 2"));
			Assert.Contains("SOCIAL Achievement ach_claim_chest_1 100", game.VendorLog);
			Assert.DoesNotContain("SOCIAL Achievement ach_first_run", game.VendorLog);

			// The next start signs the player in again by itself, and what was reached is sent.
			game.Run("wait 5", "screen");
			Assert.Contains("SOCIAL Achievement ach_first_run 100", game.VendorLog);
			Assert.Contains("button OnAchievementPressed", game.Output);
		}

		[Fact]
		public void RateGame_AfterTheConfiguredRuns_PromptsOnceAndRecordsTheChoice()
		{
			GameSession game = new GameSession();

			// The tutorial's run and two more make the three of rate_game_first_rate; the first return
			// to the menu opens the daily reward.
			game.Run(Then(ThroughTutorials, OneRun, "click OnClaimButtonPressed", "wait 3", OneRun,
				"screen", "click OnConfirmPressed", "wait 2", OneRun, "screen"));

			Assert.Equal(new[] { "POPUP POPUP_RATEGAME", "MENU_MAIN" }, game.All("menu"));
			Assert.Contains("UI ShowGameReview external=1", game.VendorLog);
			Assert.Contains("AlreadyRateGame=1", game.Save);
		}

		[Fact]
		public void ConsentAndHelp_ShowWhenCalled_AndTheirButtonsDoWhatTheCodeSays()
		{
			GameSession game = new GameSession();

			// A tap while the help popup is up does not start the run: the trunk waits for its OK.
			game.Run("wait 3", "screen", "click OnTermsOfUseClick", "click OnButtonOKPress", "wait 1",
				"click OnPlayGamePressed", "wait 1", "screen", "tap", "wait 2", "screen", "click OnConfirmPressed", "wait 3", "screen");
			Assert.Contains("By tapping OK you agree", game.Output);
			Assert.Contains("[Application] OpenURL https://www.studio.example/en/tos/", game.Errors);
			Assert.Equal(new[] { "POPUP NONE", "POPUP POPUP_HELP", "POPUP POPUP_HELP", "NONE" }, game.All("menu"));
			Assert.Equal(new[] { "0 best 0", "0 best 0", "0 best 0" }, game.All("score").Take(3));
			Assert.NotEqual("0 best 0", game.All("score").Last());

			game.Run("wait 3", "screen");
			Assert.DoesNotContain("By tapping OK you agree", game.Output);
			Assert.Equal("MENU_MAIN", game.All("menu").Single());
		}

		[Fact]
		public void Sound_LayeredMusicFollowsMenuAndRun_EffectsPlay_AndMusicMuteIsHonoured()
		{
			GameSession game = new GameSession();

			// Music off, then on again before the run.
			game.Run(Then(ThroughTutorials,
				"screen",
				"click OnOptionPressed", "wait 1", "click OnMusicChange", "wait 1", "screen",
				"click OnMusicChange", "click OnBackPressed", "wait 2",
				"click OnPlayGamePressed", "wait 2", "screen", "wait 1", "screen"));

			string[][] sounds = game.All("sound").Select(l => l.Split(' ')).ToArray();
			Assert.Subset(sounds[0].ToHashSet(), new[] { "layer_menu", "music_menu" }.ToHashSet());
			Assert.DoesNotContain("layer_ingame", sounds[0]);
			Assert.DoesNotContain("layer_menu", sounds[1]);
			Assert.DoesNotContain("music_menu", sounds[1]);
			Assert.Contains("amb_menu", sounds[1]);
			Assert.Subset(sounds[2].ToHashSet(), new[] { "layer_ingame", "trunk_grow_loop" }.ToHashSet());
			// The water runs past the untapped trunk: the run is lost.
			Assert.Contains("lose", sounds[3]);
		}

		[Fact]
		public void GraphicsProfile_CachedLow_SelectsTheLowAssets_AndTheDeviceDefaultIsHigh()
		{
			GameSession device = new GameSession();
			GameSession cachedLow = new GameSession();
			cachedLow.Prefs = "{\"OverrideGraphicProfile\": {\"type\": \"int\", \"value\": 0}}";

			// The menu's ambience plays on the high profile only (MUSIC_LEVEL); a run works on either.
			device.Run(Then("wait 3", "screen", ThroughTutorials));
			cachedLow.Run(Then("wait 3", "screen", ThroughTutorials));

			Assert.Contains("amb_menu", device.All("sound").First().Split(' '));
			using (JsonDocument prefs = JsonDocument.Parse(device.Prefs))
				Assert.Equal(-2, prefs.RootElement.GetProperty("OverrideGraphicProfile").GetProperty("value").GetInt32());
			Assert.DoesNotContain("amb_menu", cachedLow.All("sound").First().Split(' '));
			Assert.Contains("StepsCompletedTutorial=6", cachedLow.Save);
		}

		[Theory]
		[InlineData("latest 1.1.0", "A new version is available. Update now?", "OnButtonConfirmPressed")]
		[InlineData("latest 1.2.0\nrequired 1.1.0", "A new version is required to keep playing. Please update the game.", "OnButtonOKPress")]
		public void NewVersion_NewerInTheStore_ShowsThePopupOfItsStatus(string versions, string text, string button)
		{
			GameSession game = new GameSession();
			File.WriteAllText(Path.Combine(game.DataFolder, "versions.txt"), versions + "\n");

			game.Run("wait 3", "click OnButtonOKPress", "wait 5", "screen", "click " + button, "wait 1");

			Assert.Contains("text Description: " + text, game.Output);
			Assert.Contains("button " + button, game.Output);
			Assert.Contains("UI ShowGameUpdateVersion external=1", game.VendorLog);
		}
	}
}
