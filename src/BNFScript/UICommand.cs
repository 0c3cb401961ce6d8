/*
 * Script command 'doaction' that enables or disables UI buttons through UIManager and always
 * finishes in the same frame.
 */
using UnityEngine;
using BNFScript;

namespace BNFScript
{
	public class UICommand : Command
	{
		private string actionString;
		private string param1;
		private string param2;
		
		private int type;
		
		public UICommand(string[] str)
		{
			param1 = null;
			actionString = str[1];
			if (str.Length > 2) {
				param1 = str [2];
			}
			if (str.Length > 3) {
				param2 = str [3];
			}
		}
		
		public override bool Run (float dt)
		{
			// The plural actions pass only param1 and the singular ones pass param1 and param2; an
			// action matching none of the four names does nothing.
			if(string.Compare(actionString,"disablebuttons") ==0)
			{
				UIManager.Instance.SetButtonsEnable(param1,false);
			}

			if(string.Compare(actionString,"disablebutton") ==0)
			{
				UIManager.Instance.SetButtonEnable(param1,param2,false);
			}

			
			if(string.Compare(actionString,"enablebuttons") ==0)
			{
				UIManager.Instance.SetButtonsEnable(param1,true);
			}

			if(string.Compare(actionString,"enablebutton") ==0)
			{
				UIManager.Instance.SetButtonEnable(param1,param2,true);
			}

			return true;
		}
	}
}
