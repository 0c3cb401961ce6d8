using System.Collections;
using UnityEngine;

/// <summary>
/// Pushed by Game.ReviveResult after a revive: counts 3, 2, 1 while the run stays paused, then
/// resumes it and closes itself.
/// </summary>
class CountDownPopup : PopupScene
{
    const int COUNT_FROM = 3;

    public NumberCountDownHandle countDownHandle;

    public override PopupType GetPopupType()
    {
        return PopupType.POPUP_COUNT_DOWN;
    }

    /// <summary>
    /// The popup is spawned inactive, so the count starts here, once it is shown.
    /// </summary>
    public override void Start()
    {
        base.Start();
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        // The handle takes its Image and Animator in its own Start, which may run after this one.
        yield return null;
        for (int i = COUNT_FROM; i > 0; i--)
        {
            countDownHandle.TriggerNumber(i);
            // The run is held while the count runs, also when a closing video resumes it.
            for (float shown = 0f; shown < 1f; shown += Time.unscaledDeltaTime)
            {
                Game.Instance.PauseGame();
                yield return null;
            }
        }

        Game.Instance.ResumeGame();
        // A pop asked for during a transition is dropped.
        while (UIManager.Instance.IsInTransition())
            yield return null;
        UIManager.Instance.PopMenu();
    }

    /// <summary>
    /// Left empty so back cannot close the popup and leave the run paused.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
