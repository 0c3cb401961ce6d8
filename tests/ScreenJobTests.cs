using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
	/// <summary>
	/// The screens the main menu opens: options, about, shop (collection) and gacha (prize wheel),
	/// played through the start as a person would.
	/// </summary>
	public class ScreenJobTests
	{
		/// <summary>A later start on the same data: the daily reward opens first; claim it.</summary>
		static readonly string[] ClaimDailyReward = { "wait 10", "click OnClaimButtonPressed", "wait 2" };

		[Fact]
		public void OptionsMuteIsKeptAcrossStartsAndCustomerCareReachesThePlatform()
		{
			GameSession game = new GameSession();
			// Sound is switched off and, the mistake undone, on again.
			game.Run(Then(ThroughTutorials, "click OnOptionPressed", "wait 1",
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
			game.Run(Then(ThroughTutorials, "click OnAboutPressed", "wait 1", "screen", "wait 1", "screen",
				"press", "wait 1", "screen", "release", "wait 1", "screen"));
			Assert.Contains("text HeaderTemplate(Clone): Grow the Tree", game.Output);
			Assert.Contains("Version 1.0.0 /  / Data center: local / SDK version 5.0.0.7201", game.Output);
			Assert.Contains("text TitleTemplate(Clone): Credits", game.Output);
			Assert.Contains("text ContentTemplate(Clone): To every player who grew a tree.", game.Output);
			int[] scroll = game.All("scroll Scroll").Select(int.Parse).ToArray();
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
			game.WriteCampaign(db =>
			{
				db["GachaTutorial"][0]["ItemType"] = "THEME";
				db["GachaTutorial"][0]["Rarity"] = "RARE";
			});
			game.Run(Then(ThroughTutorials, "click OnShopPressed", "wait 1", "screen",
				"click OnToggleSelection 1", "click OnToggleSelection 2",
				"click OnThemeButtonPressed", "screen", "click OnToggleSelection 1", "screen", "wait 1",
				"click OnToggleSelection 1", "screen", "click OnBackPressed", "wait 1"));
			Assert.Contains("text ProcessText: 1 / 6", game.Output);
			// The only flower cannot be deselected, nor can a flower not won be picked.
			Assert.Contains("button OnToggleSelection 1 is not interactable", game.Output);
			Assert.Contains("button OnToggleSelection 2 is not interactable", game.Output);
			Assert.Contains("text ProcessText: 2 / 2", game.Output);
			Assert.Contains("text Name: City", game.Output);
			// The loading popup stays until ThemeMgr has applied the theme.
			string[] menus = game.All("menu");
			Assert.Equal("POPUP POPUP_LOADING", menus[2]);
			Assert.DoesNotContain("POPUP", menus[3]);
			// The themes are a radio group: Canyon picked turns the City just won off, and stays on
			// when clicked again.
			Assert.Equal(new[] { "on", "off" }, game.Screens()[3].Split('\n').Where(l => l.StartsWith("toggle ")).Select(l => l.Split(' ')[2]));
			Assert.Contains("\"selectedTheme\":\"theme1_canyon\"", game.Save);

			game.Run(Then(ClaimDailyReward, "click OnShopPressed", "wait 1", "click OnThemeButtonPressed", "screen"));
			Assert.Equal(new[] { "on", "off" }, game.All("toggle OnToggleSelection"));
		}

		[Fact]
		public void GachaSpinsForGoldAndForAnAd()
		{
			GameSession game = new GameSession();
			game.Run(ThroughTutorials);
			// Both tutorials are done: the basic one, then the gacha one.
			Assert.Contains("StepsCompletedTutorial=6", game.Save);

			game.WriteCampaign(db =>
			{
				AdsOn(db);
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
			int[] gold = game.All("gold").Select(int.Parse).ToArray();
			Assert.Contains("text Label: Spin for 20", game.Output);
			Assert.Contains("text ResultText: Lily", game.Output);
			Assert.Equal(gold[0] - 20, gold[1]);
			Assert.Contains("\"flower_07\"", game.Save);
			// Too little gold left for a second spin.
			Assert.Contains("button OnPayToSpinPressed is not interactable", game.Output);
			Assert.Contains("text Title: Not Enough Buds", game.Output);
			Assert.Contains("ADS ShowIncentivized enter_section_main_menu_gacha", game.VendorLog);
			Assert.Contains("text ResultText: 40 Buds", game.Output);
			Assert.Equal(gold[1] + 40, gold[4]);
		}
	}
}
