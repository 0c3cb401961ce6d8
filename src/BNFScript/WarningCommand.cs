/*
 * Parses 'warning on|off' with an optional 'only_action' name, and finishes at once when run.
 */
using System;
using BNFScript;

namespace BNFScript
{
	public class WarningCommand : Command
	{
		private bool isOn;
		private string _actionName;

		
		public WarningCommand(string[] str) {

			string action = str [1];

			// Any word other than 'off' goes on to read a third token, so such a line needs at
			// least three tokens; 'off' stops after the first argument.
			if (action.Equals ("on")) {
				isOn = true;
			}
			else if (action.Equals("off")) {
				isOn = false;
				return;
			}

			string _option = str[2];
			if (_option.Equals("only_action")) {
				_actionName = str[3];
			}

		}

		public override bool Run (float dt)
		{
			
			return true;
		}
	}
}
