/*
 * Sends a tutorial tracking event. The second and third tokens are kept as text and, when run,
 * converted by Utility.ParseStringToEnum to the tutorial action and progress enums before going to
 * TrackingMgr. It finishes in one call.
 */
namespace BNFScript {
    using UnityEngine;

    public class TrackingCommand : Command {
        private string param1;
        private string param2;
        private int type;

        public TrackingCommand(string[] str) {
            param1 = str[1];
            param2 = str[2];
        }

        public override bool Run(float dt) {
            TrackingEvents.TRACKING_TUTORIAL_ACTION action = Utility.ParseStringToEnum<TrackingEvents.TRACKING_TUTORIAL_ACTION>(param1);
            TrackingEvents.TRACKING_TUTORIAL_PROGRESS process = Utility.ParseStringToEnum<TrackingEvents.TRACKING_TUTORIAL_PROGRESS>(param2);
            TrackingMgr.Instance.SendTrackingTutorial(action, process);
            return true;
        }
    }
}
