/*
 * Wait condition met once the game's count of passed nodes reaches the threshold given in the
 * script, logging that count when it does.
 */
using UnityEngine;
using BNFScript;
namespace BNFScript
{
	public class WaitPassNodeCommand : WaitCondition {
		
		private int _value;
		
		public WaitPassNodeCommand (int nodeCount)
		{
			_value = nodeCount;
		}
		
		public override bool Check (bool isFirstRun , float dt = 0)
		{
			int passedNode = Game.Instance.GetPassedNode();
			// With a threshold of 3, for example, a count of 3 or more ends the wait.
			if (passedNode >= _value) {
				Debug.LogWarning ("[Passed Node] " + passedNode);
				return true;
			} else {
				return false;
			}

		}
	}
}
