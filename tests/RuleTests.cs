using System.Globalization;
using System.Linq;
using BNFScript;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Rules of the game's readers, parsers and UI pieces that run in this process without a booted
	/// game.
	/// </summary>
	public class RuleTests : InProcessTest
	{
		/// <summary>Constants.Load as Game.LoadConstants calls it: present values and absent keys.</summary>
		[Fact]
		public void ConstantsReadPresentValuesAndAbsentKeysAsZero()
		{
			JSONNode root = JSON.Parse(Resources.Load<TextAsset>("Constants").text);
			Constants.Load(root);
			Assert.Equal(3.0f, Constants.GAMECAMERA_BASE_GAMEPLAY);
			Assert.Equal(5, Constants.RATE_GAME_SECOND_RATE);

			Constants.Load(JSON.Parse("{\"rate_game_first_rate\": 4}"));
			Assert.Equal(4, Constants.RATE_GAME_FIRST_RATE);
			Assert.Equal(0, Constants.RATE_GAME_SECOND_RATE);
			Assert.Equal(0f, Constants.GAMECAMERA_RESULT_ZOOM);
		}

		/// <summary>A template filled the way MenuGacha fills it, and a key the table lacks.</summary>
		[Fact]
		public void LocalizationFillsTemplatesAndGivesEmptyForMissingKeys()
		{
			Singleton<Localization>.Destroy();
			Localization.Instance.SetLanguage(Language.English);
			Assert.Equal("50 Buds", string.Format(Localization.Instance.GetString("GACHA_RESULT_BUDS"), 50));
			Assert.Equal("Rare Theme", string.Format(Localization.Instance.GetString("GACHA_RESULT_THEME"), 1, "Rare"));
			Assert.Equal("", Localization.Instance.GetString("NO_SUCH_KEY"));
		}

		/// <summary>
		/// The mode rows of DB/DB NumberOfRun: row 0 goes up after 3 runs reaching stage 2, row 1
		/// up after 3 reaching stage 3 and down after 3 below stage 1; row 2 is the last.
		/// </summary>
		[Theory]
		[InlineData(0, "2,2,2", "0,0,1")]        // three in a row: up
		[InlineData(0, "2,1,2,2,2", "0,0,0,0,1")] // a lower run breaks the streak
		[InlineData(1, "0,0,0", "1,1,0")]        // three below: down
		[InlineData(0, "0,0,0", "0,0,0")]        // no row below the first
		[InlineData(2, "3,3,3,3", "2,2,2,2")]    // no row above the last
		[InlineData(0, "3,3,3,3", "0,0,1,1")]    // a change clears the history
		public void ChangeModeRuleMovesOneRowAfterConsecutiveRuns(int startRow, string stages, string rows)
		{
			GameDB.Instance.Init();
			ChangeModeRule rule = new ChangeModeRule(GameDB.Instance.CRM_NumberOfRun, startRow);
			string got = string.Join(",", stages.Split(',').Select(s => rule.UpdatePlayerStagePass(int.Parse(s))));
			Assert.Equal(rows, got);
		}

		/// <summary>One line of each command kind, and for a wait the kind of its condition.</summary>
		[Theory]
		[InlineData("wait until 1.5", "WaitCommand", "Time_WaitCondition")]
		[InlineData("wait action down pause", "WaitCommand", "UserAction_WaitCondition")]
		[InlineData("wait status great", "WaitCommand", "Status_WaitCondition")]
		[InlineData("wait result all", "WaitCommand", "Result_WaitCondition")]
		[InlineData("wait ui_event playgame", "WaitCommand", "WaitUIEvent")]
		[InlineData("wait pass_number_of_node 2", "WaitCommand", "WaitPassNodeCommand")]
		[InlineData("call PauseGame", "ActionCommand", null)]
		[InlineData("set_time_scale 0.5", "SetTimeScaleCommand", null)]
		[InlineData("show_ui BasicTutorialTapPopup front", "ShowUICommand", null)]
		[InlineData("hide_ui", "HideUICommand", null)]
		[InlineData("ui_command SetText TUTO_TAP_01", "UIActionCommand", null)]
		[InlineData("enable_step_by_step false", "EnableStepByStepCommand", null)]
		[InlineData("lock_key all", "LockCommand", null)]
		[InlineData("unlock_key down", "UnlockCommand", null)]
		[InlineData("warning off", "WarningCommand", null)]
		[InlineData("set_max_status on great", "SetMaxStatusCommand", null)]
		[InlineData("trigger_auto true", "TriggerAutoModeCommand", null)]
		[InlineData("goto start", "GotoCommand", null)]
		[InlineData("require action down : call ResumeGame", "RequireCommand", null)]
		[InlineData("var init taps 0", "VariableHandleCommand", null)]
		[InlineData("doaction disablebuttons MenuMain", "UICommand", null)]
		[InlineData("sendtracking TRACKING_TUTORIAL_ACTION_TUTORIAL_STARTED TRACKING_TUTORIAL_PROGRESS_TAP_TRUNK", "TrackingCommand", null)]
		public void TutorialTokenizerMakesTheCommandOfEachLine(string line, string command, string condition)
		{
			Command parsed = new TutorialManager().Tokenizer(line, 0).Single();
			Assert.Equal(command, parsed.GetType().Name);
			Assert.Equal(condition, (parsed as WaitCommand)?.condition?.GetType().Name);
		}

		/// <summary>
		/// Script lines run against a game: a fractional time scale on a phone whose decimals take
		/// a comma, and a require with no second clause, which runs its action once the user action
		/// holds.
		/// </summary>
		[Fact]
		public void TutorialCommandsRunAsWritten()
		{
			new GameObject().AddComponent<Game>();
			TutorialManager tutorial = new TutorialManager();
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.True(tutorial.Tokenizer("set_time_scale 0.5", 0).Single().Run(0));
			Assert.Equal(Engine.FrameStep / 2, Time.deltaTime);
			Assert.True(tutorial.Tokenizer("require action none : call PauseGame", 0).Single().Run(0));
			Assert.True(Game.Instance.IsPausedGame());
		}

		/// <summary>
		/// Thai text breaks only at '|': in a rect 100 wide, at 7 a character, two segments of 8 do
		/// not fit on one line, so each takes its own.
		/// </summary>
		[Fact]
		public void ThaiWordWrapKeepsEachLineWithinTheRect()
		{
			CustomText text = new GameObject().AddComponent<CustomText>();
			Assert.Equal("aaaaaaaa\nbbbbbbbb\ncccccccc", text.WordWrap("aaaaaaaa|bbbbbbbb|cccccccc"));
		}

		/// <summary>
		/// A pop with no menu on the stack is a transition of a few frames that ends; an OK popup
		/// asked for meanwhile is dropped like its push.
		/// </summary>
		[Fact]
		public void MenuPopWithAnEmptyStackEndsItsTransition()
		{
			UIManager ui = new GameObject().AddComponent<UIManager>();
			ui.PopMenu();
			ui.ShowOKPopup("title", "body");
			Engine.RunFrames(3);
			Assert.False(ui.IsInTransition());
		}

		/// <summary>Seven rewards, seven a page: on the seventh day the page shows days 1 to 7.</summary>
		[Fact]
		public void DailyRewardPageHoldsTheCurrentDayUpToTheLastDay()
		{
			GameObject item = new GameObject();
			item.AddComponent<DailyRewardItem>();
			new GameObject().AddComponent<CustomText>().transform.SetParent(item.transform);
			MenuDailyReward menu = new GameObject().AddComponent<MenuDailyReward>();
			menu.maxShowedReward = 7;
			menu.rewardObj = item;
			menu.rewardList = new GameObject().transform;
			menu.SetData(7, 7);
			Assert.Equal("1,2,3,4,5,6,7", string.Join(",", menu.rewardList.GetComponentsInChildren<CustomText>().Select(t => t.text)));
		}
	}
}
