/*
 * Wait condition that is met when the game's current user action matches one of two expected
 * names.
 */
using UnityEngine;
using System;

namespace BNFScript
{
	public class UserAction_WaitCondition : WaitCondition
	{
		private string _value1;
		private string _value2;
		public UserAction_WaitCondition (string action1 , string action2)
		{
			_value1 = action1;
			_value2 = action2;
		}


		public override bool Check (bool isFirstRun , float dt = 0)
		{
			// With 'pause' as the second value, only the first name can match, and the game is
			// paused at the moment it does.
			if (_value2.Equals ("pause")) {
				if (_value1.Equals (Game.Instance.GetUserAction ())) {
					Game.Instance.PauseGame ();
				return true;
				}
				return false;
			}

			if (_value1.Equals (Game.Instance.GetUserAction ()) || _value2.Equals (Game.Instance.GetUserAction ())) {

				return true;
			}

			return false;
		}
	}
}
