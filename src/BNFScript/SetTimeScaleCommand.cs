namespace BNFScript {
    using UnityEngine;
    public class SetTimeScaleCommand : Command {
        private float timeScale;

        public SetTimeScaleCommand(string[] str) {
            // float.Parse uses the current culture, so the decimal separator must match it.
            timeScale = float.Parse(str[1]);
        }

        public override bool Run(float dt) {
            TutorialManager.Instance.SetTimeScale(timeScale);
            return true;
        }
    }
}
