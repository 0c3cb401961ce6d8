using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Taps on the trunk and the branch, played through the start on a save whose tutorials are done
	/// (so no trunk is invulnerable). The first trunk is stage 0 of mode 1 in DB/DB: its water rises
	/// 2.5 a frame (150/s), so f frames after the Play click it stands at 2.5 f; the trunk is 350 high
	/// with marks of 25 and 35 and forgivingAmount 15: a tap at or below 275 is early, above 325 is
	/// PERFECT, and past 365 the water has run over. A PERFECT adds 20 to the branch (220); its water
	/// rises 1.25 a frame (75/s), g frames after the trunk tap at 1.25 (g + 2): below 145 early,
	/// above 195 PERFECT, from 235 over. Each result is read from the game: an early tap or an
	/// overrun brings the end screen at once; a GREAT pays 1 gold, a PERFECT the combo gold (2 for a
	/// first one), and the save counts PERFECT trunks (PERFECT_RELEASE) and branches (PERFECT_TAP).
	/// A GREAT trunk and an early trunk tap are played by the run's job test.
	/// </summary>
	public class TimingTests
	{
		static GameSession Session()
		{
			GameSession session = new GameSession();
			session.Save = "SaveVersion=12;StepsCompletedTutorial=6;HasShownConsentPopup=1";
			return session;
		}

		static string[] Play(params string[] taps)
		{
			return new[] { "wait 3", "click OnPlayGamePressed" }.Concat(taps).ToArray();
		}

		/// <summary>The saved PERFECT_RELEASE and PERFECT_TAP counts.</summary>
		static string Perfects(GameSession session)
		{
			string record = session.Save.Split(';').Single(e => e.StartsWith("RunRecord=")).Substring("RunRecord=".Length);
			return string.Join(",", record.Split(',').Take(2));
		}

		[Fact]
		public void TrunkTappedInItsZoneIsPerfectAndBranchTappedEarlyFails()
		{
			GameSession session = Session();
			session.Run(Play(
				"frames 138", "tap", "frames 3", "screen", // trunk at 345: PERFECT
				"frames 75", "tap", "frames 3", "screen",  // branch at 100: early
				"wait 3", "screen"));
			Assert.Equal(new[] { "NONE", "MENU_ENDSCREEN", "MENU_ENDSCREEN" }, session.All("menu"));
			Assert.Equal("2", session.Last("gold"));
			Assert.Equal("1,0", Perfects(session));
		}

		/// <summary>
		/// Water past the top of the branch (235, the late side of its window), after a PERFECT
		/// trunk, ends the run without a tap. An untapped trunk is played by the run's job test.
		/// </summary>
		[Fact]
		public void WaterRunningOverTheBranchEndsTheRun()
		{
			GameSession session = Session();
			session.Run(Play("frames 138", "tap", "frames 190", "screen", "wait 3", "screen"));
			Assert.Equal(new[] { "MENU_ENDSCREEN", "MENU_ENDSCREEN" }, session.All("menu"));
			Assert.Equal("2", session.Last("gold"));
			Assert.Equal("1,0", Perfects(session));
		}

		/// <summary>
		/// DB/DB ComboSystem pays 2, 3, 5, 8 gold for combos 1 to 4 and 8 past the table; a GREAT
		/// pays 1 and ends the combo. A PERFECT branch of combo n makes the next trunk 300 plus the
		/// row's Height (30 at combo 2, 50 at combo 4), a GREAT branch 300 plus 20; their water
		/// stands at 2.5 (h + 2) h frames after the branch tap.
		/// </summary>
		[Fact]
		public void PerfectsInARowPayTheComboGold()
		{
			GameSession session = Session();
			session.Run(Play(
				"frames 138", "tap", "frames 170", "tap",  // trunk 345 of 350, branch 215 of 220: combos 1, 2
				"frames 128", "tap", "frames 170", "tap",  // trunk 325 of 330, branch 215: combos 3, 4
				"frames 136", "tap", "frames 134", "tap",  // trunk 345 of 350: combo 5; branch 170: GREAT
				"frames 124", "tap", "wait 4", "screen")); // trunk 315 of 320: combo 1
			Assert.Equal((2 + 3 + 5 + 8 + 8 + 1 + 2).ToString(), session.Last("gold"));
			Assert.Equal("4,2", Perfects(session));
		}

		/// <summary>
		/// With a campaign's SpeedApplySlowDown at 150 (DB/DB has 180), a GREAT branch that breaks a
		/// combo slows the next trunk (320 high) to 150 * 0.7 = 105/s, 1.75 a frame: 178 frames after
		/// the branch tap its water stands at 315, a PERFECT.
		/// </summary>
		[Fact]
		public void ABrokenComboSlowsTheNextTrunkSteadily()
		{
			GameSession session = Session();
			session.WriteCampaign(db => db["GlobalConfig"]["SpeedApplySlowDown"]["Value"] = 150);
			session.Run(Play("frames 138", "tap", "frames 134", "tap", "frames 178", "tap", "wait 2", "screen"));
			Assert.Equal("NONE", session.Last("menu"));
			Assert.Equal((2 + 1 + 2).ToString(), session.Last("gold"));
		}
	}
}
