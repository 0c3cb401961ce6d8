/*
 * Wait condition that asks UIManager on each check whether the named UI event has occurred.
 */
using UnityEngine;
using BNFScript;
namespace BNFScript
{
	public class WaitUIEvent : WaitCondition {
		
		private string eventName;
		
		public WaitUIEvent (string _eventName)
		{
			eventName = _eventName;
		}
		
		public override bool Check (bool isFirstRun , float dt = 0)
		{
			if (UIManager.Instance.GetUIEvent (eventName)) {
				return true;
			} else {
				return false;
			}

		}
	}
}
