/*
 * Holds while the tutorial status from Game is at least the given grade. The comparison uses >= on
 * enum values, so it depends on the declared order of Game.TimingResult. Unlike the result
 * condition it consumes nothing, and only perfect, great and fail are accepted names.
 */
namespace BNFScript {
    using System.Collections.Generic;
    using UnityEngine;

    public class Status_WaitCondition : WaitCondition {
        public Dictionary<string, Game.TimingResult> statusMasksType;

        private string _statusName;

        public Status_WaitCondition(string statusName) {
            statusMasksType = new Dictionary<string, Game.TimingResult>();
            statusMasksType.Add("perfect", Game.TimingResult.PERFECT);
            statusMasksType.Add("great", Game.TimingResult.GREAT);
            statusMasksType.Add("fail", Game.TimingResult.FAIL);

            _statusName = statusName;
        }

        public override bool Check(bool isFirstRun, float dt = 0) {
            if (Game.Instance.GetTutorialStatus() >= statusMasksType[_statusName]) {
                return true;
            }
            return false;
        }
    }
}
