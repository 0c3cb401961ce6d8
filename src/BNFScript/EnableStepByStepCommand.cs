/*
 * A script command that parses the second token with bool.Parse at load time and hands the value
 * to TutorialManager.EnableStepByStep when run. It finishes in one call.
 */
namespace BNFScript {
    using UnityEngine;

    public class EnableStepByStepCommand : Command {
        private bool value;

        public EnableStepByStepCommand(string[] str) {
            value = bool.Parse(str[1]);
        }

        public override bool Run(float dt) {
            TutorialManager.Instance.EnableStepByStep(value);
            return true;
        }
    }
}
