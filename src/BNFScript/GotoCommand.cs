/*
 * Jumps the tutorial script to a named label through TutorialManager. The label comes either from
 * a tokenized line's second token or directly as a string, and Run finishes in one call.
 */
namespace BNFScript {
    using UnityEngine;

    public class GotoCommand : Command {
        private string label;

        public GotoCommand(string[] str) {
            label = str[1];
        }

        public GotoCommand(string str) {
            label = str;
        }

        public override bool Run(float dt) {
            TutorialManager.Instance.GotoCommandLabel(label);
            return true;
        }
    }
}
