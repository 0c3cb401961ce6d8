using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
	/// <summary>
	/// Plays the game through the start (example/) as a person would: one process a start, on a
	/// data folder of this session's own, fed the same commands a person types.
	/// </summary>
	public sealed class GameSession
	{
		public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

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

		/// <summary>The last value a "screen" command printed for a line that starts with the label.</summary>
		public string Last(string label)
		{
			string line = Output.Split('\n').Last(l => l.StartsWith(label + " "));
			return line.Substring(label.Length + 1).Trim();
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
