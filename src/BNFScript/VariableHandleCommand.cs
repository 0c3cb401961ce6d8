/*
 * Script command 'var init|inc name number' that sets a tutorial integer variable or adds to it.
 */
using System;
using BNFScript;

namespace BNFScript
{
	public class VariableHandleCommand : Command
	{
		private string command;
		private string variableName;
		private int value;

		public VariableHandleCommand (string[] str)
		{
			command = str [1];
			variableName = str [2];
			// The number is parsed while the script loads, so a non-integer throws FormatException
			// during Load.
			value = int.Parse (str [3]);
			
		}

		public override bool Run (float dt)
		{
			if (command.Equals ("init")) {
				TutorialManager.Instance.InitVariable (variableName, value);
			}

			// 'inc' on a name never given to 'init' throws, and any other subcommand does nothing.
			if (command.Equals ("inc")) {
				TutorialManager.Instance.IncVariable (variableName, value);
			}

			return true;
		}
	}
}
