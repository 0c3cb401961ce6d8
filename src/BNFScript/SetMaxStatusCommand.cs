/*
 * Parses an on or off switch from the second token and a grade name from the third, alongside a
 * perfect, great and fail lookup table. Run returns true straight away, so the script moves on in
 * the same call.
 */
namespace BNFScript {
    using System.Collections.Generic;
    using UnityEngine;
    public class SetMaxStatusCommand : Command {
        public Dictionary<string, Game.TimingResult> statusMasksType;

        private string _statusName;
        private bool _isOn;

        public SetMaxStatusCommand(string[] str) {
            statusMasksType = new Dictionary<string, Game.TimingResult>();
            statusMasksType.Add("perfect", Game.TimingResult.PERFECT);
            statusMasksType.Add("great", Game.TimingResult.GREAT);
            statusMasksType.Add("fail", Game.TimingResult.FAIL);

            // A second token other than on or off leaves _isOn at its default, false.
            if (str[1].Equals("on"))
                _isOn = true;
            else if (str[1].Equals("off"))
                _isOn = false;

            _statusName = str[2];
        }

        public override bool Run(float dt) {
            return true;
        }
    }
}
