using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Tests
{
	/// <summary>
	/// Plays the game through the start (example/) as a person would: one process a start, on a
	/// data folder of this session's own, fed the same commands a person types.
	/// </summary>
	public sealed class GameSession
	{
		/// <summary>
		/// From a first start to the main menu with every button open: consent OK; the basic
		/// tutorial's run (help popup, a tap on the trunk, a tap on the branch, then a miss; with ads
		/// on, the revive offer runs out first); the end screen's gift (the first 11 commands end on
		/// its popup, the 12th takes it); and the gacha tutorial's free spin. It leaves 3 gold and a
		/// best of 68 m.
		/// </summary>
		public static readonly string[] ThroughTutorials =
		{
			"wait 2", "click OnButtonOKPress", "wait 1",
			"click OnPlayGamePressed", "wait 1", "click OnConfirmPressed", "wait 3", "tap", "wait 2.5", "tap", "wait 12",
			"click OnButtonOKPress", "wait 2",
			"click OnGachaPressed", "wait 2", "click OnButtonOKPress", "wait 1", "click OnFreeGachaRoll", "wait 8",
			"click OnCollectButtonPressed", "wait 3",
		};

		/// <summary>A run from the main menu that ends without a tap, and the way back to the main menu.</summary>
		public static readonly string[] OneRun = { "click OnPlayGamePressed", "wait 15", "click OnBackPressed", "wait 10" };

		public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

		/// <summary>A session on a new, empty data folder, ready for files written before the first start.</summary>
		public GameSession()
		{
			Directory.CreateDirectory(DataFolder);
		}

		/// <summary>The commands given, each a command or an array of them, in one array.</summary>
		public static string[] Then(params object[] parts)
		{
			return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
		}

		/// <summary>Starts the game, sends the commands and "quit", and returns what it printed.</summary>
		public string Run(params string[] commands)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
			start.ArgumentList.Add(DataFolder);
			using (Process process = Process.Start(start))
			{
				var stderr = process.StandardError.ReadToEndAsync();
				var stdout = process.StandardOutput.ReadToEndAsync();
				foreach (string command in commands.Concat(new[] { "quit" }))
					process.StandardInput.WriteLine(command);
				process.StandardInput.Close();
				if (!process.WaitForExit(180000))
				{
					process.Kill(true);
					throw new TimeoutException("the game did not quit: " + stderr.Result);
				}
				Output = stdout.Result;
				Errors = stderr.Result;
				return Output;
			}
		}

		public string Output { get; private set; }

		public string Errors { get; private set; }

		/// <summary>The values the last start printed after "label " on every line that starts with it.</summary>
		public string[] All(string label)
		{
			return Output.Split('\n').Where(l => l.StartsWith(label + " ")).Select(l => l.Substring(label.Length + 1).Trim()).ToArray();
		}

		/// <summary>The last value a "screen" command printed for a line that starts with the label.</summary>
		public string Last(string label)
		{
			return All(label).Last();
		}

		/// <summary>What each "screen" command of the last start printed: the lines up to and with its "score" line.</summary>
		public string[] Screens()
		{
			List<string> screens = new List<string>();
			string screen = "";
			foreach (string line in Output.Split('\n'))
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

		/// <summary>The value after "label " on the first line of one screen that starts with it, or null.</summary>
		public static string Value(string screen, string label)
		{
			string line = screen.Split('\n').FirstOrDefault(l => l.StartsWith(label + " "));
			return line == null ? null : line.Substring(label.Length + 1).Trim();
		}

		/// <summary>The number that starts the value after "label " in one screen ("gold 3", "score 36 best 68").</summary>
		public static int Number(string screen, string label)
		{
			return int.Parse(Value(screen, label).Split(' ')[0]);
		}

		/// <summary>The save file (badass.sav): read after a start, or written before one.</summary>
		public string Save
		{
			get { return File.ReadAllText(Path.Combine(DataFolder, "badass.sav")); }
			set { File.WriteAllText(Path.Combine(DataFolder, "badass.sav"), value); }
		}

		/// <summary>The PlayerPrefs file (playerprefs.json): read after a start, or written before one.</summary>
		public string Prefs
		{
			get { return File.ReadAllText(Path.Combine(DataFolder, "playerprefs.json")); }
			set { File.WriteAllText(Path.Combine(DataFolder, "playerprefs.json"), value); }
		}

		/// <summary>Writes campaign.json, the remote config the native stand-in serves: DB/DB with the given changes.</summary>
		public void WriteCampaign(Action<JsonNode> change)
		{
			JsonNode db = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "DB", "DB.json")));
			change(db);
			File.WriteAllText(Path.Combine(DataFolder, "campaign.json"), db.ToJsonString());
		}

		/// <summary>The campaign change that turns the ads on.</summary>
		public static void AdsOn(JsonNode db)
		{
			db["GlobalConfig"]["EnableADS"]["Value"] = true;
		}

		/// <summary>The vendor stand-in's log: tracking events, pointcuts, ads, saves.</summary>
		public string VendorLog
		{
			get
			{
				string path = Path.Combine(DataFolder, "onlinelibs.log");
				return File.Exists(path) ? File.ReadAllText(path) : "";
			}
		}
	}
}
