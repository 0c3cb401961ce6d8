/*
 * Parses a bool from the second token with bool.Parse at load time. Run returns true at once.
 */
namespace BNFScript {
    using UnityEngine;

    public class TriggerAutoModeCommand : Command {
        private bool value;

        public TriggerAutoModeCommand(string[] str) {
            value = bool.Parse(str[1]);
        }

        public override bool Run(float dt) {
            return true;
        }
    }
}
