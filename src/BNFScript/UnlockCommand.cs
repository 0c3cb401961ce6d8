/*
 * Script command 'unlock_key' that maps the word all, down, hold or release to a Game.KeyType and
 * unlocks that key mask.
 */
using System.Collections.Generic;

namespace BNFScript
{
	public class UnlockCommand : Command
	{
		private string actionString;

		public Dictionary<string,Game.KeyType> keyMasksType;

		public UnlockCommand(string[] str)
		{
			Dictionary<string,Game.KeyType> ms = new Dictionary<string, Game.KeyType> ();
			ms.Add("all",Game.KeyType.ALL);
			ms.Add("down",Game.KeyType.TAP_DOWN);
			ms.Add("hold",Game.KeyType.TAP_HOLD);
			ms.Add("release",Game.KeyType.TAP_RELEASE);
			keyMasksType = ms;

			actionString = str[1];
		}

		public override bool Run (float dt)
		{
			// A word outside the table throws KeyNotFoundException here, when the command runs
			// rather than when the script is parsed.
			Game.Instance.UnlockKeyMasks (keyMasksType [actionString]);
			return true;
		}
	}
}
