/*
 * Script command 'wait' that picks a WaitCondition from its second word and holds the script until
 * that condition's Check returns true. The condition is polled once on each Update.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace BNFScript
{
	public class WaitCommand : Command
	{
		public WaitCondition condition;
		protected bool isFirstRun;

		public WaitCommand(string[] str) {
			isFirstRun = true;
			string command = str [1];
			//Time_WaitCondition
			if (command.Equals ("until")) {
				// InvariantCulture makes a value such as 1.5 parse the same way under any system
				// locale.
				condition = new Time_WaitCondition (float.Parse (str [2], CultureInfo.InvariantCulture));
			}

			//User_WaitCondition
			else if (command.Equals ("action")) {
				
				if (str.Length > 3) {
					condition = new UserAction_WaitCondition (str [2], str[3]);
				} else {
					condition = new UserAction_WaitCondition (str [2], String.Empty);
				}
			}

			//Status_WaitCondition
			else if (command.Equals ("status")) {
				condition = new Status_WaitCondition (str [2]);
			}

			//Result_WaitCondition
			else if (command.Equals ("result")) {
				condition = new Result_WaitCondition (str [2]);
			}

			//UIEvent
			else if (command.Equals("ui_event")) {
				condition = new WaitUIEvent (str [2]);
			}
			//WaitPassNode_Condition
			else if (command.Equals ("pass_number_of_node")) {
				// A count that is not an integer logs an error and leaves condition null.
				try {condition = new WaitPassNodeCommand (int.Parse (str [2]));}
				catch (Exception){ Debug.LogError ("[WaitPassNodeCommand] Should pass int value here instead of : " + str [2]); }
			}
		}

		public override bool Run (float dt)
		{
			// With no condition, for example after an unknown wait kind, the command finishes at
			// once.
			if (condition == null) {
				return true;
			}

			bool returnValue = condition.Check (isFirstRun, dt);
			// isFirstRun is true only for the first check and is never reset, so a command reached
			// again through goto is checked as not first.
			isFirstRun = false;
			return returnValue;
		}
	}
}
