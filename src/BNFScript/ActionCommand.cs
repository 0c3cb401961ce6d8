/*
 * Turns one tutorial script line into a named action. The constructor takes the action name from
 * the second token and an optional parameter from the third. Run then dispatches on that name to
 * game, camera, tutorial-label or HUD calls. RequireCommand also builds one of these from the tail
 * of its own line.
 */
namespace BNFScript {
    using System.Collections.Generic;
    using UnityEngine;

    public class ActionCommand : Command {
        public Dictionary<string, InputMgr.TouchState> keyMasksType;

        protected string actionString;
        private string param;

        /// <summary>
        /// str[0] is the command keyword and is not read here, but str[1] must exist. For
        /// Trigger_HUD, a missing third token only logs a warning and leaves param null.
        /// </summary>
        public ActionCommand(string[] str) {
            keyMasksType = new Dictionary<string, InputMgr.TouchState>();
            keyMasksType.Add("down", InputMgr.TouchState.DOWN);
            keyMasksType.Add("hold", InputMgr.TouchState.DRAG);
            keyMasksType.Add("release", InputMgr.TouchState.DOWN);

            actionString = str[1];

            if (actionString.Equals("Trigger_HUD")) {
                if (str.Length > 2) {
                    param = str[2];
                } else {
                    Debug.LogWarning(" trigger HUD command must have bool ");
                }
            } else {
                if (str.Length > 2)
                    param = str[2];
            }
        }
        /// <summary>
        /// Returns true whatever the name, so the script moves on after a single call, and an
        /// unknown name only logs a warning. Matching is case-sensitive equality. For Trigger_HUD,
        /// param must be text bool.Parse accepts, such as true or false.
        /// </summary>
        public override bool Run(float dt) {
            Debug.Log(" cur action string " + actionString);

            if (actionString.Equals("ResetOnlyTree")) {
                Game.Instance.ResetOnlyTree();
            } else if (actionString.Equals("PauseGame")) {
                Game.Instance.PauseGame();
            } else if (actionString.Equals("ResumeGame")) {
                Game.Instance.ResumeGame();
            } else if (actionString.Equals("zoom_in")) {
                Game.Instance.TutorialCameraZoomIn();
            } else if (actionString.Equals("zoom_out")) {
                Game.Instance.TutorialCameraZoomOut();
            } else if (actionString.Equals("goto")) {
                TutorialManager.Instance.GotoCommandLabel(param);
            } else if (actionString.Equals("Trigger_HUD")) {
                Game.Instance.TriggerHUDInTutorial(bool.Parse(param));
            } else {
                Debug.LogWarning(" wrong call action string " + actionString);
            }

            return true;
        }
    }
}
