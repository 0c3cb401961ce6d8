/*
 * The tap-style counterpart of the hold popup, with the same title, guide bubble and text
 * commands. Here the hand is a tap animator driven by Tap and Hide triggers. Awake caches the
 * bubble handle and the tap animator and hides the bubble, but unlike the hold popup it leaves
 * TapEffect's active state as placed. The script reaches it through the RunCommand overloads,
 * whose text arguments are localization keys.
 */
namespace BNFScript {
    using UnityEngine;
    using UnityEngine.UI;

    public class BasicTutorialTapPopup : TutorialPopup {

        public Text Title;
        public Transform TapEffect;
        public Transform GuideTxtPopup;
        public Animator BlawesomeEffect;

        private HandAnimHandle handAnimHandle;

        private GuideTextHandle currentPopup;
        private Animator tapTutorialAnimator;
        private int numHandDown;

        public override void Awake() {
            currentPopup = GuideTxtPopup.GetComponent<GuideTextHandle>();
            Title.text = string.Empty;
            tapTutorialAnimator = TapEffect.GetComponent<Animator>();
            currentPopup.gameObject.SetActive(false);
            numHandDown = 0;
        }

        /// <summary>
        /// Unknown commands are ignored. SetText shows the bubble and then fills it from the
        /// localized key.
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
        /// The variable named by param3 chooses the key: 0 selects param1, and anything else
        /// selects param2. NONE in the chosen slot hides the bubble or empties the title. Example:
        /// with the variable at 0 and param1 NONE, SetText gives a hidden bubble and SetTitleText
        /// an empty title.
        /// </summary>
        public override void RunCommand(string command, string param1, string param2, string param3) {
            if (command.Equals("SetText")) {
                int isFirstTime = TutorialManager.Instance.GetValueVariable(param3);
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
        /// Three-argument commands (a command name plus two parameters) do nothing on this popup.
        /// </summary>
        public override void RunCommand(string command, string param1, string param2) {
        }

        /// <summary>
        /// Both known triggers are cleared before the new one is set, so a stale pending trigger
        /// cannot fire afterwards. Each call is also logged as a warning.
        /// </summary>
        public void SetHandAnimation(string trigger) {
            tapTutorialAnimator.ResetTrigger("Tap");
            tapTutorialAnimator.ResetTrigger("Hide");
            Debug.LogWarning("[Tuto] Trigger Hand Animation : " + trigger);
            tapTutorialAnimator.SetTrigger(trigger);
        }
        /// <summary>
        /// HandHide and HandTap map to the Hide and Tap triggers. The Blawesome, text and HUD
        /// commands behave as in the hold popup, with exact, case-sensitive matching.
        /// </summary>
        public override void RunCommand(string command) {
            if (command.Equals("HandHide")) {
                SetHandAnimation("Hide");
            }
            if (command.Equals("HandTap")) {
                SetHandAnimation("Tap");
            }
            if (command.Equals("ShowBlawesome")) {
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
