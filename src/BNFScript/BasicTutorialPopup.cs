/*
 * A hold-style tutorial popup that the script drives through string commands. It owns a title
 * text, a guide text bubble, a hold effect animator and a second animator played on demand. Awake
 * caches the components and hides the bubble and the hold effect, and every RunCommand overload
 * relies on that having run. Text parameters are localization keys resolved through
 * Localization.Instance. The four-argument form picks one of two keys by reading a tutorial
 * variable.
 */
namespace BNFScript {
    using UnityEngine;
    using UnityEngine.UI;

    public class BasicTutorialPopup : TutorialPopup {

        public Text Title;
        public Transform HoldEffect;
        public Transform GuideTxtPopup;
        public Animator BlawesomeEffect;

        private HandAnimHandle handAnimHandle;

        private GuideTextHandle currentPopup;
        private Animator holdEffectAnimator;
        private int numHandDown;

        /// <summary>
        /// GuideTxtPopup must carry a GuideTextHandle and HoldEffect an Animator, since the cached
        /// results are used without checks.
        /// </summary>
        public override void Awake() {
            currentPopup = GuideTxtPopup.GetComponent<GuideTextHandle>();
            Title.text = string.Empty;
            holdEffectAnimator = HoldEffect.GetComponent<Animator>();
            HoldEffect.gameObject.SetActive(false);
            currentPopup.gameObject.SetActive(false);
            numHandDown = 0;
        }

        /// <summary>
        /// Commands other than SetText and SetTitleText are ignored. SetText activates the bubble
        /// before filling it, so a hidden bubble becomes visible with the new text.
        /// </summary>
        public override void RunCommand(string command, string param) {
            if (command.Equals("SetText")) {
                currentPopup.gameObject.SetActive(true);
                currentPopup.SetText(Localization.Instance.GetString(param));
            }
            if (command.Equals("SetTitleText")) {
                Title.text = Localization.Instance.GetString(param);
            }
        }

        /// <summary>
        /// param3 names a tutorial variable: a value of 0 selects param1, and any other value
        /// selects param2. The literal NONE in the chosen slot hides the bubble or clears the title
        /// instead of looking up a key. Example: with the variable at 1 and param2 NONE, SetText
        /// leaves the bubble hidden.
        /// </summary>
        public override void RunCommand(string command, string param1, string param2, string param3) {
            if (command.Equals("SetText")) {
                int isFirstTime = TutorialManager.Instance.GetValueVariable(param3);
                // The bubble is shown first and hidden again only in the NONE case.
                currentPopup.gameObject.SetActive(true);
                if (isFirstTime == 0) {
                    if (param1.Equals("NONE"))
                        currentPopup.gameObject.SetActive(false);
                    else
                        currentPopup.SetText(Localization.Instance.GetString(param1));
                } else {
                    if (param2.Equals("NONE"))
                        currentPopup.gameObject.SetActive(false);
                    else
                        currentPopup.SetText(Localization.Instance.GetString(param2));
                }
            }
            if (command.Equals("SetTitleText")) {
                int isFirstTime = TutorialManager.Instance.GetValueVariable(param3);
                if (isFirstTime == 0) {
                    if (param1.Equals("NONE"))
                        Title.text = string.Empty;
                    else
                        Title.text = Localization.Instance.GetString(param1);
                } else {
                    if (param2.Equals("NONE"))
                        Title.text = string.Empty;
                    else
                        Title.text = Localization.Instance.GetString(param2);
                }
            }
        }

        /// <summary>
        /// Three-argument commands (a command name plus two parameters) have no effect on this
        /// popup.
        /// </summary>
        public override void RunCommand(string command, string param1, string param2) {
        }

        /// <summary>
        /// All three known triggers are cleared before the new one is set, so a trigger queued
        /// earlier cannot fire after it. The hold effect is made active first so its animation can
        /// play.
        /// </summary>
        public void SetHandAnimation(string trigger) {
            HoldEffect.gameObject.SetActive(true);
            holdEffectAnimator.ResetTrigger("Hold");
            holdEffectAnimator.ResetTrigger("Hidden");
            holdEffectAnimator.ResetTrigger("Release");
            holdEffectAnimator.SetTrigger(trigger);
        }
        /// <summary>
        /// Each name is tested on its own with exact, case-sensitive matching, and unlisted names
        /// do nothing. HandDown, HandInit and HandHidden map to the Hold, Release and Hidden
        /// triggers. The HUD commands toggle the object returned by UIManager.
        /// </summary>
        public override void RunCommand(string command) {
            if (command.Equals("HandDown")) {
                SetHandAnimation("Hold");
            }
            if (command.Equals("HandInit")) {
                SetHandAnimation("Release");
            }
            if (command.Equals("HandHidden")) {
                SetHandAnimation("Hidden");
            }
            if (command.Equals("ShowBlawesome")) {
                // Resetting before setting restarts the trigger even if one is still pending.
                BlawesomeEffect.ResetTrigger("Blawesome");
                BlawesomeEffect.SetTrigger("Blawesome");
            }
            if (command.Equals("HideTitleText")) {
                Title.text = string.Empty;
            }
            if (command.Equals("HideText")) {
                currentPopup.gameObject.SetActive(false);
            }
            if (command.Equals("HideHUD")) {
                UIManager.Instance.GetHUD().gameObject.SetActive(false);
            }
            if (command.Equals("ShowHUD")) {
                UIManager.Instance.GetHUD().gameObject.SetActive(true);
            }
        }
    }
}
