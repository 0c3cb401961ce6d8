/*
 * Script command 'ui_command' that forwards an action name and up to three optional parameters to
 * the active tutorial popup, finishing in the same frame.
 */
using UnityEngine;
using BNFScript;

namespace BNFScript
{
	public class UIActionCommand : Command
	{
		private string actionString;
		private string param1;
		private string param2;
		private string param3;

		private int type;

		public UIActionCommand (string[] str)
		{
			actionString = str[1];
			if (str.Length > 2) {
				param1 = str [2];
			} else {
				param1 = null;
			}
			if (str.Length > 3) {
				param2 = str [3];
			} else {
				param2 = null;
			}
			if (str.Length > 4) {
				param3 = str [4];
			}
		}

		/// <summary>
		/// Parameters are filled left to right, so a null param1 means none were given, and the
		/// overload is picked by how many are present. For example, 'ui_command move a b' calls the
		/// two-parameter form.
		/// </summary>
		public override bool Run (float dt)
		{
			if (param1 == null) {
				TutorialManager.Instance.RunUICommand (actionString);
			} else {
				if (param2 == null) {
					TutorialManager.Instance.RunUICommand (actionString, param1);
				} else {
					if (param3 != null) {
						TutorialManager.Instance.RunUICommand (actionString, param1, param2, param3);
					} else {
						TutorialManager.Instance.RunUICommand (actionString, param1, param2);
					}
				}
			}
			return true;
		}
	}
}
