using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The screens the main menu opens: options, about, shop (collection) and gacha (prize wheel),
	/// played through the start as a person would.
	/// </summary>
	public class ScreenJobTests
	{
		/// <summary>
		/// From a fresh data folder to the main menu with every button open: accept the consent
		/// popup, play the basic tutorial's run (tap the trunk, tap the branch, then the run ends),
		/// take the tutorial's gift, and roll the wheel once in the gacha tutorial.
		/// </summary>
		static string[] ToMainMenu()
		{
			return new[]
			{
				"wait 3", "click OnButtonOKPress", "wait 2",
				"click OnPlayGamePressed", "wait 2", "click OnConfirmPressed",
				"wait 8", "tap", "wait 8", "tap", "wait 5", "click OnButtonOKPress",
				"wait 3", "click OnGachaPressed", "wait 3", "click OnButtonOKPress",
				"wait 2", "click OnFreeGachaRoll", "wait 8", "click OnCollectButtonPressed", "wait 3",
			};
		}

		/// <summary>A later start on the same data: the daily reward opens first; claim it.</summary>
		static readonly string[] ClaimDailyReward = { "wait 10", "click OnClaimButtonPressed", "wait 2" };

		static string[] Then(string[] first, params string[] more)
		{
			return first.Concat(more).ToArray();
		}

		/// <summary>The values printed after "label " on every line that starts with it.</summary>
		static string[] All(string output, string label)
		{
			return output.Split('\n').Where(l => l.StartsWith(label + " ")).Select(l => l.Substring(label.Length + 1).Trim()).ToArray();
		}

		/// <summary>The campaign config the stand-in serves: DB/DB with the given changes.</summary>
		static void WriteCampaign(GameSession game, Action<JsonNode> change)
		{
			JsonNode db = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "DB", "DB.json")));
			change(db);
			Directory.CreateDirectory(game.DataFolder);
			File.WriteAllText(Path.Combine(game.DataFolder, "campaign.json"), db.ToJsonString());
		}

		static string Save(GameSession game)
		{
			return File.ReadAllText(Path.Combine(game.DataFolder, "badass.sav"));
		}

		[Fact]
		public void OptionsMuteIsKeptAcrossStartsAndCustomerCareReachesThePlatform()
		{
			GameSession game = new GameSession();
			// Sound is switched off and, the mistake undone, on again.
			game.Run(Then(ToMainMenu(), "click OnOptionPressed", "wait 1",
				"click OnMusicChange", "click OnSoundChange", "click OnSoundChange",
				"click OnCustomerCare", "click OnBackPressed", "wait 1"));
			Assert.Contains("UI ShowCustomerCare", game.VendorLog);

			game.Run(Then(ClaimDailyReward, "click OnOptionPressed", "wait 1", "screen"));
			Assert.Contains("toggle OnMusicChange off", game.Output);
			Assert.Contains("toggle OnSoundChange on", game.Output);
			Assert.DoesNotContain("music_menu", game.Last("sound"));
		}

		[Fact]
		public void AboutShowsItsTextAndScrollsUntilThePlayerHolds()
		{
			GameSession game = new GameSession();
			game.Run(Then(ToMainMenu(), "click OnAboutPressed", "wait 1", "screen", "wait 1", "screen",
				"press", "wait 1", "screen", "release", "wait 1", "screen"));
			Assert.Contains("text HeaderTemplate(Clone): Grow the Tree", game.Output);
			Assert.Contains("Version 1.0.0 /  / Data center: local / SDK version 5.0.0.7201", game.Output);
			Assert.Contains("text TitleTemplate(Clone): Credits", game.Output);
			Assert.Contains("text ContentTemplate(Clone): To every player who grew a tree.", game.Output);
			int[] scroll = All(game.Output, "scroll Scroll").Select(int.Parse).ToArray();
			Assert.Equal(4, scroll.Length);
			Assert.True(scroll[1] > scroll[0], "it scrolls by itself");
			Assert.Equal(scroll[1], scroll[2]);
			Assert.True(scroll[3] > scroll[2], "it scrolls again once released");
		}

		[Fact]
		public void ShopListsTheCollectionAndThePickedThemeIsKept()
		{
			GameSession game = new GameSession();
			// The gacha tutorial's roll wins the second theme.
			WriteCampaign(game, db =>
			{
				db["GachaTutorial"][0]["ItemType"] = "THEME";
				db["GachaTutorial"][0]["Rarity"] = "RARE";
			});
			game.Run(Then(ToMainMenu(), "click OnShopPressed", "wait 1", "screen",
				"click OnToggleSelection 1",
				"click OnThemeButtonPressed", "screen", "click OnToggleSelection 1", "screen", "wait 1", "screen",
				"click OnBackPressed", "wait 1"));
			Assert.Contains("text ProcessText: 1 / 6", game.Output);
			// The only flower cannot be deselected.
			Assert.Contains("button OnToggleSelection 1 is not interactable", game.Output);
			Assert.Contains("text ProcessText: 2 / 2", game.Output);
			Assert.Contains("text Name: City", game.Output);
			// The loading popup stays until ThemeMgr has applied the theme.
			string[] menus = All(game.Output, "menu");
			Assert.Equal("POPUP POPUP_LOADING", menus[2]);
			Assert.DoesNotContain("POPUP", menus[3]);
			Assert.Contains("\"selectedTheme\":\"theme1_canyon\"", Save(game));

			game.Run(Then(ClaimDailyReward, "click OnShopPressed", "wait 1", "click OnThemeButtonPressed", "screen"));
			Assert.Equal(new[] { "on", "off" }, All(game.Output, "toggle OnToggleSelection"));
		}

		[Fact]
		public void GachaSpinsForGoldAndForAnAd()
		{
			GameSession game = new GameSession();
			game.Run(ToMainMenu());
			// Both tutorials are done: the basic one, then the gacha one.
			Assert.Contains("StepsCompletedTutorial=6", Save(game));

			WriteCampaign(game, db =>
			{
				db["GlobalConfig"]["EnableADS"]["Value"] = true;
				db["GlobalConfig"]["Open Gacha"]["Value"] = 20;
				// The one rare flower; the common row keeps the wheel open for the ad once it is won.
				db["GachaCoins"] = JsonNode.Parse("[{\"ItemType\": \"FLOWER\", \"Rarity\": \"RARE\", \"Percentage\": 100, \"Amount\": 1}, "
					+ "{\"ItemType\": \"FLOWER\", \"Rarity\": \"COMMON\", \"Percentage\": 0, \"Amount\": 1}]");
				db["GachaIV"] = JsonNode.Parse("[{\"ItemType\": \"GOLD\", \"Rarity\": \"COMMON\", \"Percentage\": 100, \"Amount\": 40}]");
			});
			game.Run(Then(ClaimDailyReward, "screen",
				"click OnGachaPressed", "wait 1", "click OnPayToSpinPressed", "wait 1", "screen",
				"click OnCollectButtonPressed", "wait 1",
				"click OnGachaPressed", "wait 1", "click OnPayToSpinPressed", "click GachaCoinDisableReason", "wait 1", "screen",
				"click OnButtonOKPress", "wait 1", "click OnWatchAdsButtonPressed", "wait 6", "screen",
				"click OnCollectButtonPressed", "wait 1", "screen"));
			int[] gold = All(game.Output, "gold").Select(int.Parse).ToArray();
			Assert.Contains("text Label: Spin for 20", game.Output);
			Assert.Contains("text ResultText: Lily", game.Output);
			Assert.Equal(gold[0] - 20, gold[1]);
			Assert.Contains("\"flower_07\"", Save(game));
			// Too little gold left for a second spin.
			Assert.Contains("button OnPayToSpinPressed is not interactable", game.Output);
			Assert.Contains("text Title: Not Enough Buds", game.Output);
			Assert.Contains("ADS ShowIncentivized enter_section_main_menu_gacha", game.VendorLog);
			Assert.Contains("text ResultText: 40 Buds", game.Output);
			Assert.Equal(gold[1] + 40, gold[4]);
		}
	}
}
