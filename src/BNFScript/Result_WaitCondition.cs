/*
 * Waits for the game's last timing result to match a grade name, and consumes that result when it
 * matches.
 */
namespace BNFScript {
    using System.Collections.Generic;
    using UnityEngine;

    public class Result_WaitCondition : WaitCondition {
        public Dictionary<string, Game.TimingResult> statusMasksType;

        private string _statusName;

        public Result_WaitCondition(string statusName) {
            statusMasksType = new Dictionary<string, Game.TimingResult>();
            statusMasksType.Add("all", Game.TimingResult.ALL);
            statusMasksType.Add("perfect", Game.TimingResult.PERFECT);
            statusMasksType.Add("great", Game.TimingResult.GREAT);
            statusMasksType.Add("fail", Game.TimingResult.FAIL);

            _statusName = statusName;
        }

        /// <summary>
        /// On a match, ResetResultGameplay is called so the same result cannot satisfy a later
        /// check. The name all accepts any result other than NONE. Any other name must be perfect,
        /// great or fail, because the dictionary lookup throws KeyNotFoundException otherwise.
        /// </summary>
        public override bool Check(bool isFirstRun, float dt = 0) {
            if (_statusName.Equals("all") && Game.Instance.GetResultGameplay() != Game.TimingResult.NONE) {
                Game.Instance.ResetResultGameplay();
                return true;
            }

            if (Game.Instance.GetResultGameplay() == statusMasksType[_statusName]) {
                Game.Instance.ResetResultGameplay();
                return true;
            }

            return false;
        }
    }
}
