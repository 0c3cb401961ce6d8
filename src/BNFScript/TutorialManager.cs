/*
 * Runs a line-based tutorial script. LoadTutorial reads a text asset, Load turns each line into
 * Command objects through Tokenizer and records label positions, and Update is polled with the
 * frame time to execute the commands in order. Commands call back through the static Instance to
 * change the shared state held here: the current command index, named integer variables, the time
 * scale, step-by-step mode and the one active TutorialPopup. Update returns false once the script
 * has ended or when nothing is loaded. Unload resets all of it, including putting the time scale
 * back to 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace BNFScript
{
	public class TutorialManager
	{
		/// <summary>
		/// Set by the constructor and cleared by Destroy; the script commands reach the running
		/// manager through this reference.
		/// </summary>
		public static TutorialManager Instance = null;

		private List<Command> _commandsList;
		/// <summary>
		/// Index into _commandsList of the command that Update runs next; -1 means no script is
		/// loaded or the script has finished.
		/// </summary>
		private int currentCommand;

		private TutorialPopup UIElement;

		private bool doStepByStep;
		/// <summary>
		/// Last scale passed to SetTimeScale, so Unload can tell whether the game's time scale must
		/// be put back to 1.
		/// </summary>
		private float lastTimeScale;

		/// <summary>
		/// Maps a label name to the index of the first command emitted after the label line.
		/// </summary>
		private Dictionary<string,int> _labelList;
		private Dictionary<string,int> _variableList;
		private const string TUTORIAL_PATH = "TutorialScripts/";
		private string tutorialProgress = String.Empty;
		public TutorialManager ()
		{
			_commandsList = new List<Command> ();
			_labelList = new Dictionary<string, int>();
			_variableList = new Dictionary<string, int> ();
			Instance = this;
		}

		public void Destroy () 
		{
			Instance = null;
		}

		public bool Update (float dt)
		{
			if (currentCommand == -1) {
				return false;
			}
			// Keeps running commands in the same frame as long as each one finishes at once,
			// unless step-by-step mode stops after one finished command. A Run that returns false
			// is still waiting; it is retried on the next Update with a new dt.
			while (true) {
				if(_commandsList[currentCommand].Run(dt)) {
					// The increment happens after Run even when the command has changed
					// currentCommand itself, for example through GotoCommandLabel.
					currentCommand++;
					if (currentCommand >= _commandsList.Count) {
						currentCommand = -1;
						return false;
					}
					if (doStepByStep) {
						return true;
					}
				}
				else {
					return true;
				}
			}
		}

		public void LoadTutorial(string tutorialFileName)
		{
			// Parse load file 
			TextAsset textAssets = Resources.Load(TUTORIAL_PATH + tutorialFileName) as TextAsset;
			Load(textAssets.text);
			Resources.UnloadAsset(textAssets);

		}

		private void Load (string text)
		{
			Unload ();

			// Splitting on both '\n' and '\r' and removing empty entries handles CRLF files and
			// drops blank lines.
			string[] lines = text.Split(new char[]{'\n','\r'},StringSplitOptions.RemoveEmptyEntries);

			// count advances only for lines that produced a command, and each line yields at most
			// one, so count always equals the next index in _commandsList and becomes the label
			// target. For example, 'wait until 1', 'label a', 'call x' puts label a at index 1.
			int count = 0;
			for (int i = 0; i < lines.Length; i++) 
			{
				List<Command> cmds = Tokenizer(lines[i], count);
				if (cmds.Count > 0) {
					
					_commandsList.AddRange(cmds);
					count++;
				}
			}

			currentCommand = 0;
			lastTimeScale = 1f;
		}

		public void Unload ()
		{
			_commandsList.Clear ();
			_labelList.Clear ();
			_variableList.Clear ();
			currentCommand = -1;

			// Step-by-step is the default after every load, so Update finishes at most one command
			// per frame until a script command turns the mode off.
			doStepByStep = true;

			// Hides or destroys whatever popup is currently active.
			SetUIElement (null);
			if (lastTimeScale != 1f) {
				Game.Instance.SetTimeScale (1f);
				lastTimeScale = 1f;
			}
		}

		/// <summary>
		/// Shows the incoming popup with the Animator trigger 'show' and hides the outgoing one
		/// with 'hide'. An outgoing popup without an Animator is destroyed instead, and passing
		/// null only removes the current popup.
		/// </summary>
		public	void SetUIElement (TutorialPopup nextUI)
		{
			if (nextUI != null) {
				Animator animator = nextUI.GetComponent<Animator> ();
				if (animator != null) {
					animator.SetTrigger ("show");
				}
			}

			if (UIElement != null) {
				Animator animator = UIElement.GetComponent<Animator>();
				if (animator != null) {
					animator.SetTrigger ("hide");
				} else {
					GameObject.Destroy (UIElement.gameObject);
				}
			}
			UIElement = nextUI;
		}

		public void EnableStepByStep (bool value)
		{
			doStepByStep = value;
		}

		public	void GotoCommandLabel (string str)
		{
			// An unknown label only logs a warning and leaves the position unchanged.
			if (_labelList.ContainsKey (str)) {
				currentCommand = _labelList [str];
			} else {
				Debug.LogWarning ("Error wrong label to goto ");
			}
		}

		public void SetDisableUI ()
		{
		}

		public	void SetTimeScale (float value)
		{
			lastTimeScale = value;
			Game.Instance.SetTimeScale (value);
		}

		/// <summary>
		/// Creates the variable, or overwrites its value if it already exists.
		/// </summary>
		public	void InitVariable (string val, int num)
		{
			if (_variableList.ContainsKey (val)) {
				_variableList [val] = num;
			} else {
				_variableList.Add (val, num);
			}
		}

		public	void IncVariable (string val, int num)
		{
			// The name must first be created by InitVariable; the dictionary indexer throws
			// KeyNotFoundException for a missing name, here and in GetValueVariable.
			_variableList [val] += num;
		}

		public	int GetValueVariable (string val)
		{
			return _variableList [val];
		}

		// UI Command 
		public void RunUICommand (string command)
		{
			// Every overload forwards to the popup set by SetUIElement, so a UI command needs an
			// active popup.
			UIElement.RunCommand (command);
		}

		public void RunUICommand (string command , string param)
		{
			UIElement.RunCommand (command , param);
		}

		public void RunUICommand(string command, string param1, string param2)
		{
			UIElement.RunCommand (command, param1, param2);
		}

		public void RunUICommand(string command, string param1, string param2, string param3)
		{
			UIElement.RunCommand (command, param1, param2, param3);
		}

		
		/// <summary>
		/// Maps the first whitespace-separated word of a line to a Command subclass and passes the
		/// whole token array to its constructor. 'label' emits no command and stores cmdOrder under
		/// its name, with a later duplicate overwriting the earlier one. '//' must be a separate
		/// token to mark a comment, and any other unknown word logs an error and yields nothing.
		/// </summary>
		public List<Command> Tokenizer (string text, int cmdOrder)
		{
			List<Command> commands = new List<Command> ();

			string[] lines = text.Split(new char[]{'\n','\r'},StringSplitOptions.RemoveEmptyEntries);
			foreach (var originalCmd in lines) {

				string[] cmd = 	text.Split(new char[]{' ','\t'},StringSplitOptions.RemoveEmptyEntries);
				if (cmd.Length < 1) {
					continue;
				}
				string command = cmd [0];

				if (command.Equals ("wait")) {
					commands.Add(new WaitCommand(cmd));
				} else if (command.Equals ("call")) {
					commands.Add(new ActionCommand(cmd));
				} else if (command.Equals ("set_time_scale")) {
					commands.Add (new SetTimeScaleCommand(cmd));
				} else if (command.Equals ("show_ui")) {
					commands.Add (new ShowUICommand (cmd));
				} else if (command.Equals ("hide_ui")) {
					commands.Add (new HideUICommand (cmd));
				} else if (command.Equals ("ui_command")) {
					commands.Add (new UIActionCommand (cmd));
				} else if (command.Equals ("enable_step_by_step")) {
					commands.Add (new EnableStepByStepCommand (cmd));
				} else if (command.Equals ("lock_key")) {
					commands.Add (new LockCommand (cmd));
				} else if (command.Equals ("unlock_key")) {
					commands.Add (new UnlockCommand (cmd));
				} else if (command.Equals ("warning")) {
					commands.Add (new WarningCommand (cmd));
				} else if (command.Equals ("set_max_status")) {
					commands.Add (new SetMaxStatusCommand (cmd));
				} else if (command.Equals ("trigger_auto")){
					commands.Add(new TriggerAutoModeCommand(cmd));
				} else if (command.Equals ("label")) {
					if(_labelList.ContainsKey(cmd[1])) {
						_labelList[cmd[1]] = cmdOrder;
					}else {
						_labelList.Add(cmd[1], cmdOrder);
					}
				} else if (command.Equals ("goto")){
					commands.Add (new GotoCommand (cmd));
				} else if (command.Equals ("require")){
					commands.Add (new RequireCommand (cmd));
				} else if (command.Equals ("var")) {
					commands.Add(new VariableHandleCommand (cmd));
				} else if (command.Equals ("doaction")) {
					commands.Add(new UICommand (cmd));
				} else if (command.Equals ("sendtracking")) {
					commands.Add (new TrackingCommand (cmd));
				} else if (command.Equals ("//")) {
					continue;
				} else {
					Debug.LogError ("wrong syntax cmd : " + originalCmd);
				}
			}
			return commands;
		}
	}
}
