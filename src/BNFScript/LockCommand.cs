/*
 * Maps the second token of a script line (all, down, hold or release) to a Game.KeyType. When run,
 * it asks Game to lock those key masks and finishes in one call.
 */
namespace BNFScript {
    using System.Collections.Generic;
    using UnityEngine;

    public class LockCommand : Command {
        private string actionString;
        public Dictionary<string, Game.KeyType> keyMasksType;

        public LockCommand(string[] str) {
            keyMasksType = new Dictionary<string, Game.KeyType>();
            keyMasksType.Add("all", Game.KeyType.ALL);
            keyMasksType.Add("down", Game.KeyType.TAP_DOWN);
            keyMasksType.Add("hold", Game.KeyType.TAP_HOLD);
            keyMasksType.Add("release", Game.KeyType.TAP_RELEASE);

            actionString = str[1];
        }
        /// <summary>
        /// The name is looked up only here, so an unknown token throws KeyNotFoundException at run
        /// time, not at parse time.
        /// </summary>
        public override bool Run(float dt) {
            Game.Instance.LockKeyMasks(keyMasksType[actionString]);
            return true;
        }
    }
}
