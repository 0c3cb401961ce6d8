// The start: does the host's part and no more. It sets the data folder, starts the vendor server
// stand-in, loads scene "boot" through the engine stand-in, runs frames, and between frames reads
// the commands a player would give (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
	static void Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string dataFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
		VendorServer.Server server = VendorServer.Server.Start();
		Environment.SetEnvironmentVariable("ONLINE_SERVER_URL", server.BaseUrl);
		Engine.Reset(dataFolder);
		SceneManager.LoadScene("boot");
		Engine.RunFrames(1);
		Console.WriteLine("ready");

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			string argument = words.Length > 1 ? words[1] : "";
			switch (words[0])
			{
				case "frames":
					Engine.RunFrames(int.Parse(argument));
					break;
				case "wait":
					Engine.RunFrames((int)Math.Round(double.Parse(argument, CultureInfo.InvariantCulture) * 60));
					break;
				case "tap":
					Engine.Press(new Vector2(Screen.width / 2, Screen.height / 2));
					Engine.RunFrames(1);
					Engine.Release();
					Engine.RunFrames(1);
					break;
				case "press":
					Engine.Press(new Vector2(Screen.width / 2, Screen.height / 2));
					Engine.RunFrames(1);
					break;
				case "release":
					Engine.Release();
					Engine.RunFrames(1);
					break;
				case "click":
					Click(argument);
					Engine.RunFrames(1);
					break;
				case "clock":
					// moves the server stand-in's clock by the given hours
					server.Advance(TimeSpan.FromHours(double.Parse(argument, CultureInfo.InvariantCulture)));
					break;
				case "screen":
					PrintScreen();
					break;
				case "background":
					Engine.SetApplicationPause(true);
					Engine.RunFrames(1);
					break;
				case "foreground":
					Engine.SetApplicationPause(false);
					Engine.RunFrames(1);
					break;
				case "back":
					// the phone's back key
					Engine.PressKey(KeyCode.Escape);
					Engine.RunFrames(1);
					break;
				case "quit":
					Engine.SetApplicationPause(true);
					server.Stop();
					return;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
			if (Engine.QuitRequested)
			{
				Console.WriteLine("the game quit");
				break;
			}
		}
		server.Stop();
	}

	/// <summary>
	/// Clicks the Button, or flips the Toggle, on the active object of that name ("NAME N": the Nth
	/// of them, from 1). The active input blocker covers the menus under the one it is in.
	/// </summary>
	static void Click(string argument)
	{
		string[] words = argument.Split(' ');
		int index = words.Length > 1 ? int.Parse(words[1]) - 1 : 0;
		Transform blocker = UIManager.Instance != null ? UIManager.Instance.inputBlocker : null;
		MenuScene front = blocker != null && blocker.gameObject.activeInHierarchy ? blocker.GetComponentInParent<MenuScene>() : null;
		Selectable target = Engine.RootObjects
			.SelectMany(root => root.GetComponentsInChildren<Selectable>(false))
			.Where(s => s.gameObject.name == words[0] && (s is Button || s is Toggle))
			.Where(s =>
			{
				MenuScene menu = front == null ? null : s.GetComponentInParent<MenuScene>();
				return menu == null || menu == front;
			})
			.Skip(index).FirstOrDefault();
		if (target == null)
			Console.WriteLine("no active button " + argument);
		else if (!target.interactable)
			Console.WriteLine("button " + argument + " is not interactable");
		else if (target is Button)
			((Button)target).onClick.Invoke();
		else
			((Toggle)target).isOn = !((Toggle)target).isOn;
	}

	static void PrintScreen()
	{
		foreach (GameObject root in Engine.RootObjects.Where(r => r.activeInHierarchy))
		{
			foreach (Text text in root.GetComponentsInChildren<Text>(false))
			{
				if (!string.IsNullOrEmpty(text.text))
					Console.WriteLine("text " + text.gameObject.name + ": " + text.text.Replace("\n", " / "));
			}
			foreach (Selectable selectable in root.GetComponentsInChildren<Selectable>(false))
			{
				if (selectable is Button)
					Console.WriteLine("button " + selectable.gameObject.name);
				else if (selectable is Toggle)
					Console.WriteLine("toggle " + selectable.gameObject.name + " " + (((Toggle)selectable).isOn ? "on" : "off"));
			}
			// how far the content of each scroll view has moved up: the top edge of its content
			foreach (ScrollRect scroll in root.GetComponentsInChildren<ScrollRect>(false))
			{
				if (scroll.content != null)
					Console.WriteLine("scroll " + scroll.gameObject.name + " " + Math.Round(scroll.content.offsetMax.y).ToString(CultureInfo.InvariantCulture));
			}
		}
		// the clips that sound: sources playing, not muted, with some volume, in a group the mixer does not silence
		Console.WriteLine("sound" + string.Concat(Engine.RootObjects.SelectMany(root => root.GetComponentsInChildren<AudioSource>(false))
			.Where(a => a.isPlaying && !a.mute && a.volume > 0f)
			.Where(a => a.outputAudioMixerGroup == null || a.outputAudioMixerGroup.audioMixer == null || !a.outputAudioMixerGroup.audioMixer.Silences(a.outputAudioMixerGroup))
			.Select(a => " " + a.clip.name)));
		if (UIManager.Instance != null)
			Console.WriteLine("menu " + UIManager.Instance.GetTopMenuType() + (UIManager.Instance.GetTopMenu() is PopupScene ? " " + UIManager.Instance.GetTopPopupType() : ""));
		if (ProfileMgr.Instance == null)
			return;
		if (ProfileMgr.Instance.Inventory != null)
			Console.WriteLine("gold " + ProfileMgr.Instance.Inventory.TotalGold);
		if (ProfileMgr.Instance.ScoreRecorder != null)
			Console.WriteLine("score " + (int)ProfileMgr.Instance.ScoreRecorder.Score + " best " + (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore());
	}
}
