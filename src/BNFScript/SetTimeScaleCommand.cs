namespace BNFScript {
    using System.Globalization;
    using UnityEngine;
    public class SetTimeScaleCommand : Command {
        private float timeScale;

        public SetTimeScaleCommand(string[] str) {
            // Scripts write decimals with a point, whatever the device's culture.
            timeScale = float.Parse(str[1], CultureInfo.InvariantCulture);
        }

        public override bool Run(float dt) {
            TutorialManager.Instance.SetTimeScale(timeScale);
            return true;
        }
    }
}
