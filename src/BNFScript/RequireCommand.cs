/*
 * Parses a conditional script line and, while run each frame, waits for a user action and an
 * optional second condition, firing an action command along the way. The constructor walks the
 * tokens with a cursor through four parts: an optional action with an optional argument, an
 * optional pipe-separated until, status or result clause, a trigger sign, and the remaining
 * tokens, which become an ActionCommand. Run returns true only once both conditions hold. It
 * passes isFirstRun to the conditions so timed waits restart whenever the user action lapses.
 */
namespace BNFScript {
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;

    public class RequireCommand : Command {
        public WaitCondition actionCondition;
        public WaitCondition secondCondition;
        public GotoCommand gotoCommand;

        public ActionCommand ResultCommand;
        //&	action	dwell	1.5	|	status		perfect		|	action	down	|	Goto	label_5
        //&	action	down		|	
        //&	action	hold		|	status	perfect		|	action	release	|	Goto	label_11
        //&	action	hold		|	
        //&	action	release		|	until	7		:	Goto	label_7
        //&	action	ResetOnlyTree	? Goto label_10

        private bool ConditionTriggerCommand;
        protected bool isFirstRun;


        /// <summary>
        /// str[1] is the condition kind. For action, str[2] is the action name and str[3] is either
        /// its argument or a separator. If str[1] is not action, actionCondition stays null and
        /// parsing continues at index 2.
        /// </summary>
        public RequireCommand(string[] str) {
            isFirstRun = true;

            string token = str[1];
            int currentPos = 2;

            if (token.Equals("action")) {
                // Example: tokens [cmd, action, hold, |, status, perfect, ?, ...] give action hold
                // with an empty argument and the cursor at 3. The pipe moves the cursor to read
                // status perfect, leaving it at 6. The question mark is read there, and the tokens
                // from index 7 go to ActionCommand.
                if (str[3].Equals("|") || str[3].Equals(":") || str[3].Equals("?")) {
                    actionCondition = new UserAction_WaitCondition(str[2], string.Empty);
                    currentPos = 3;
                } else {
                    actionCondition = new UserAction_WaitCondition(str[2], str[3]);
                    currentPos = 4;
                }
            }

            // until reads seconds with the invariant culture, so a decimal point is expected.
            // status and result read a grade name. Any other keyword after the pipe leaves
            // secondCondition null.
            if (str[currentPos].Equals("|")) {
                currentPos += 1;
                token = str[currentPos++];
                if (token.Equals("until")) {
                    secondCondition = new Time_WaitCondition(float.Parse(str[currentPos++], CultureInfo.InvariantCulture));

                } else if (token.Equals("status")) {
                    secondCondition = new Status_WaitCondition(str[currentPos++]);

                } else if (token.Equals("result")) {
                    secondCondition = new Result_WaitCondition(str[currentPos++]);
                }
            }

            // A colon fires the result action on frames where the user action holds, and a
            // question mark on frames where it does not. Any other token only logs a warning and
            // leaves the flag false, which then acts like a question mark.
            if (str[currentPos].Equals(":")) {
                ConditionTriggerCommand = true;
            } else if (str[currentPos].Equals("?")) {
                ConditionTriggerCommand = false;
            } else {
                Debug.LogWarning(" lack of condition trigger command ");
            }

            currentPos += 1;

            // Everything after the trigger sign is handed to ActionCommand, which reads its action
            // name from the second of these tokens.
            List<string> temp = new List<string>(str);
            temp = temp.GetRange(currentPos, str.Length - currentPos);

            ResultCommand = new ActionCommand(temp.ToArray());
        }

        public override bool Run(float dt) {
            // Without a user action the command finishes at once; without a second condition it
            // finishes once the user action holds.
            if (actionCondition == null)
                return true;

            // The user action is checked with dt 0, so no time accumulates in it. The result
            // action may run on every frame the trigger matches, not just once.
            bool actionExsitEnough = actionCondition.Check(isFirstRun, 0);

            if ((ConditionTriggerCommand && actionExsitEnough) ||
                (!ConditionTriggerCommand && !actionExsitEnough)) {
                ResultCommand.Run(dt);
            }

            // When the user action fails, the second condition is checked as a first run, so a
            // Time_WaitCondition resets its count. It then accumulates dt only across consecutive
            // frames in which the action holds.
            if (!actionExsitEnough)
                isFirstRun = true;

            bool secondConditionExsitEnough = false;
            if (secondCondition != null) {
                secondConditionExsitEnough = secondCondition.Check(isFirstRun, dt);
            } else {
                secondConditionExsitEnough = true;
            }

            // Cleared after both checks, so only the very first frame, or a frame right after the
            // action lapsed, counts as a fresh start.
            isFirstRun = false;
            return actionExsitEnough && secondConditionExsitEnough;
        }
    }
}
