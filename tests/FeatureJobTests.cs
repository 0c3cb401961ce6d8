using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The main menu's features, played through the start as a person would: achievements, the rate
	/// prompt, the consent and help popups, sound, the graphics profile and the new-version check.
	/// </summary>
	public class FeatureJobTests
	{
		/// <summary>
		/// From a first start to the main menu with every button: consent OK, the basic tutorial's run
		/// (help popup, one tap on the trunk, one on the branch, then a miss), the end screen's gift,
		/// and the gacha tutorial's spin. Most main-menu features open only after both tutorials.
		/// </summary>
		static readonly string[] PastTutorials =
		{
			"wait 3", "click OnButtonOKPress", "wait 1",
			"click OnPlayGamePressed", "wait 1", "click OnConfirmPressed", "wait 6", "tap", "wait 4", "tap", "wait 12",
			"click OnButtonOKPress", "wait 3",
			"click OnGachaPressed", "wait 2", "click OnButtonOKPress", "wait 1", "click OnFreeGachaRoll", "wait 5",
			"click OnCollectButtonPressed", "wait 3",
		};

		/// <summary>One run left to fail by itself, then back to the main menu.</summary>
		static readonly string[] OneRun = { "click OnPlayGamePressed", "wait 15", "click OnBackPressed", "wait 3" };

		static string[] Then(params string[][] parts)
		{
			return parts.SelectMany(p => p).ToArray();
		}

		static string[] Lines(string output, string label)
		{
			return output.Split('\n').Where(l => l.StartsWith(label + " ")).Select(l => l.Substring(label.Length + 1).Trim()).ToArray();
		}

		static string Save(GameSession game)
		{
			return File.ReadAllText(Path.Combine(game.DataFolder, "badass.sav"));
		}

		[Fact]
		public void Achievement_ReachedWhileSignedIn_IsSentToTheSignInStandIn()
		{
			GameSession game = new GameSession();

			// The free chest's record reaches its target once the chest is claimed, after its cooldown.
			game.Run(Then(PastTutorials, new[] { "click OnGoogleLoginPressed", "wait 1", "clock 0.1", "wait 35", "click OnClaimPressed", "wait 2" }));

			Assert.Contains("SOCIAL Achievement ach_claim_chest_1 100", game.VendorLog);
			Assert.Contains("achievement\tach_claim_chest_1\t100", File.ReadAllText(Path.Combine(game.DataFolder, "onlinelibs_social.txt")));
		}

		[Fact]
		public void RateGame_AfterTheConfiguredRuns_PromptsOnceAndRecordsTheChoice()
		{
			GameSession game = new GameSession();

			// The tutorial's run and two more make the three of rate_game_first_rate; the first return
			// to the menu opens the daily reward.
			string output = game.Run(Then(PastTutorials, OneRun, new[] { "click OnClaimButtonPressed", "wait 3" }, OneRun,
				new[] { "screen", "click OnConfirmPressed", "wait 2" }, OneRun, new[] { "screen" }));

			Assert.Equal(new[] { "POPUP POPUP_RATEGAME", "MENU_MAIN" }, Lines(output, "menu"));
			Assert.Contains("UI ShowGameReview external=1", game.VendorLog);
			Assert.Contains("AlreadyRateGame=1", Save(game));
		}

		[Fact]
		public void ConsentAndHelp_ShowWhenCalled_AndTheirButtonsDoWhatTheCodeSays()
		{
			GameSession game = new GameSession();

			// A tap while the help popup is up does not start the run: the trunk waits for its OK.
			string first = game.Run("wait 3", "screen", "click OnTermsOfUseClick", "click OnButtonOKPress", "wait 1",
				"click OnPlayGamePressed", "wait 1", "screen", "tap", "wait 2", "screen", "click OnConfirmPressed", "wait 3", "screen");
			string platform = game.Errors;
			string second = game.Run("wait 3", "screen");

			Assert.Contains("By tapping OK you agree", first);
			Assert.Contains("[Application] OpenURL https://www.studio.example/en/tos/", platform);
			Assert.Equal(new[] { "POPUP NONE", "POPUP POPUP_HELP", "POPUP POPUP_HELP", "NONE" }, Lines(first, "menu"));
			Assert.Equal(new[] { "0 best 0", "0 best 0", "0 best 0" }, Lines(first, "score").Take(3));
			Assert.NotEqual("0 best 0", Lines(first, "score").Last());
			Assert.DoesNotContain("By tapping OK you agree", second);
			Assert.Equal("MENU_MAIN", Lines(second, "menu").Single());
		}

		[Fact]
		public void Sound_LayeredMusicFollowsMenuAndRun_EffectsPlay_AndMusicMuteIsHonoured()
		{
			GameSession game = new GameSession();

			string output = game.Run(Then(PastTutorials, new[]
			{
				"screen",
				"click OnOptionPressed", "wait 1", "click OnMusicChange", "click OnBackPressed", "wait 2", "screen",
				"click OnPlayGamePressed", "wait 2", "screen", "wait 1", "screen",
			}));

			string[][] sounds = Lines(output, "sound").Select(l => l.Split(' ')).ToArray();
			Assert.Subset(sounds[0].ToHashSet(), new[] { "layer_menu", "music_menu" }.ToHashSet());
			Assert.DoesNotContain("layer_ingame", sounds[0]);
			Assert.Contains("layer_menu", sounds[1]);
			Assert.DoesNotContain("music_menu", sounds[1]);
			Assert.Subset(sounds[2].ToHashSet(), new[] { "layer_ingame", "trunk_grow_loop" }.ToHashSet());
			// The water runs past the untapped trunk: the run is lost.
			Assert.Contains("lose", sounds[3]);
		}

		[Fact]
		public void GraphicsProfile_CachedLow_SelectsTheLowAssets_AndTheDeviceDefaultIsHigh()
		{
			GameSession device = new GameSession();
			GameSession cachedLow = new GameSession();
			Directory.CreateDirectory(cachedLow.DataFolder);
			File.WriteAllText(Path.Combine(cachedLow.DataFolder, "playerprefs.json"), "{\"OverrideGraphicProfile\": {\"type\": \"int\", \"value\": 0}}");

			// The menu's ambience plays on the high profile only (MUSIC_LEVEL); a run works on either.
			string high = device.Run(Then(new[] { "wait 3", "screen" }, PastTutorials));
			string low = cachedLow.Run(Then(new[] { "wait 3", "screen" }, PastTutorials));

			Assert.Contains("amb_menu", Lines(high, "sound").First().Split(' '));
			using (JsonDocument prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(device.DataFolder, "playerprefs.json"))))
				Assert.Equal(-2, prefs.RootElement.GetProperty("OverrideGraphicProfile").GetProperty("value").GetInt32());
			Assert.DoesNotContain("amb_menu", Lines(low, "sound").First().Split(' '));
			Assert.Contains("StepsCompletedTutorial=6", Save(cachedLow));
		}

		[Theory]
		[InlineData("latest 1.1.0", "A new version is available. Update now?", "OnButtonConfirmPressed")]
		[InlineData("latest 1.2.0\nrequired 1.1.0", "A new version is required to keep playing. Please update the game.", "OnButtonOKPress")]
		public void NewVersion_NewerInTheStore_ShowsThePopupOfItsStatus(string versions, string text, string button)
		{
			GameSession game = new GameSession();
			Directory.CreateDirectory(game.DataFolder);
			File.WriteAllText(Path.Combine(game.DataFolder, "versions.txt"), versions + "\n");

			string output = game.Run("wait 3", "click OnButtonOKPress", "wait 5", "screen", "click " + button, "wait 1");

			Assert.Contains("text Description: " + text, output);
			Assert.Contains("button " + button, output);
			Assert.Contains("UI ShowGameUpdateVersion external=1", game.VendorLog);
		}
	}
}
