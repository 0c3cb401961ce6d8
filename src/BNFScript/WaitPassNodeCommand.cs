using UnityEngine;
using BNFScript;
namespace BNFScript
{
	/// <summary>
	/// Completes once the game's passed-node count reaches the given number, for example 5 with a
	/// count of 5 or more.
	/// </summary>
	public class WaitPassNodeCommand : WaitCondition {
		
		private int _value;
		
		public WaitPassNodeCommand (int time)
		{
			_value = time;
		}
		
		public override bool Check (bool isFirstRun , float dt = 0)
		{
			int postValue = Game.Instance.GetPassedNode();
			if (postValue >= _value) {
				Debug.LogWarning ("[Passed Node] " + postValue);
				return true;
			} else {
				return false;
			}

		}
	}
}
