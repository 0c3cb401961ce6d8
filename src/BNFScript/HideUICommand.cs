/*
 * Clears the tutorial's current UI element by passing null to TutorialManager.SetUIElement. Its
 * tokens are ignored, and it finishes at once.
 */
namespace BNFScript {
    using UnityEngine;

    public class HideUICommand : Command {
        public HideUICommand(string[] str) {
        }

        public override bool Run(float dt) {
            TutorialManager.Instance.SetUIElement(null);
            return true;
        }
    }
}
