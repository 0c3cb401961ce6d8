/*
 * Wraps LoopWrapper's game-service API: sign-in and sign-out, the leaderboard and achievement
 * screens, posting scores and achievements, and resetting achievements. Construction registers
 * OnLoginCallback with LoopWrapper, so logins started elsewhere land in the same handler that
 * Login uses. Every operation reports back later through a result code. The show methods turn
 * NOT_LOGGED_IN into an OK dialog, while the post and reset methods check IsLoggedIn first and
 * skip the call when the player is signed out.
 */
using UnityEngine;
using LoopFramework;
using System;

public class GameServiceMgr : Singleton<GameServiceMgr>
{
    System.Action completeAchievementTask;

    /// <summary>
    /// The callback is wired as soon as an instance exists, before any call to Login.
    /// </summary>
    public GameServiceMgr()
    {
        Debug.Log("GameService Register Callback Login");
        LoopWrapper.Instance.RegisterGameServiceLogInCallback(OnLoginCallback);
    }

    public void Login()
    {
        // The request is skipped when the player is already signed in, so repeated calls don't
        // start a second login.
        if (!IsLoggedIn())
            LoopWrapper.Instance.GameServiceLogIn(OnLoginCallback);
    }

    public void Logout()
    {
        if (IsLoggedIn())
            LoopWrapper.Instance.GameServiceLogOut(OnLogoutCallback);
    }

    public bool IsLoggedIn()
    {
        return LoopWrapper.Instance.IsGameServiceLoggedIn();
    }

    /// <summary>
    /// On success with a live connection it pushes all achievements to the service through the
    /// achievement module and reports inventory status with the social-sign-in trigger; otherwise
    /// it only logs the message. Both branches pick a connection state for tracking.
    /// </summary>
    public void OnLoginCallback(LoopWrapper.SocialResultCode resultCode, bool connected, string message)
    {
        Debug.Log("GameService Login Callback");
        TrackingEvents.TRACKING_CONNECTION_STATE trackingConnectionState;
        if (resultCode == LoopWrapper.SocialResultCode.SUCCESSFUL && connected)
        {
            ProfileMgr.Instance.Achievement.SyncAllAchievement();
            TrackingMgr.Instance.SendInventoryStatus(TrackingEvents.TRACKING_INVENTORY_TRIGGER.TRACKING_INVENTORY_TRIGGER_CONNECT_TO_SNS);
            trackingConnectionState = TrackingEvents.TRACKING_CONNECTION_STATE.TRACKING_CONNECTION_STATE_SUCCESSFUL;
        }
        else
        {
            Debug.Log("GameService error when login " + message);
            trackingConnectionState = TrackingEvents.TRACKING_CONNECTION_STATE.TRACKING_CONNECTION_STATE_FAILED;
        }

        TrackingEvents.TRACKING_SOCIAL_NETWORK trackingSocialNetwork = TrackingEvents.TRACKING_SOCIAL_NETWORK.TRACKING_SOCIAL_NETWORK_GAMER_ID;
        trackingSocialNetwork = TrackingEvents.TRACKING_SOCIAL_NETWORK.TRACKING_SOCIAL_NETWORK_GAMER_ID;
    }

    public void OnLogoutCallback(LoopWrapper.SocialResultCode resultCode, bool connected, string message)
    {
        // Success needs both the SUCCESSFUL code and connected being false; a successful code
        // while still connected is logged as an error.
        if (resultCode == LoopWrapper.SocialResultCode.SUCCESSFUL && !connected)
        {
            Debug.Log("GameService logout successfully");
        }
        else
        {
            Debug.Log("GameService error when logout " + message);
        }
    }

    public void ShowLeaderboard()
    {
        // The result arrives later through the lambda; only NOT_LOGGED_IN reaches the player as a
        // popup, and other failures are only logged.
        LoopWrapper.Instance.GameServiceShowLeaderboard(LoopWrapper.LeaderboardID, (LoopWrapper.SocialResultCode resultCode) =>
        {
            if (resultCode == LoopWrapper.SocialResultCode.SUCCESSFUL)
            {
                Debug.Log("GameService open leaderboard successfully");
            }
            else if (resultCode == LoopWrapper.SocialResultCode.NOT_LOGGED_IN)
            {
                Debug.Log("GameService is not logged in");
                ShowNotLoggedInPopup();
            }
            else
            {
                Debug.Log("GameService fail to open leaderboard");
            }
        });
    }

    public void ShowAchievement()
    {
        LoopWrapper.Instance.GameServiceShowAllAchievements((LoopWrapper.SocialResultCode resultCode) =>
        {
            if (resultCode == LoopWrapper.SocialResultCode.SUCCESSFUL)
            {
                Debug.Log("GameService open achievement successfully");
            }
            else if (resultCode == LoopWrapper.SocialResultCode.NOT_LOGGED_IN)
            {
                Debug.Log("GameService is not logged in");
                ShowNotLoggedInPopup();
            }
            else
            {
                Debug.Log("GameService fail achievement");
            }
        });
    }

    /// <summary>
    /// Shows a one-button dialog with fixed English text; if PushPopup yields something other than
    /// a DialogPopup, the cast gives null and nothing is shown.
    /// </summary>
    private void ShowNotLoggedInPopup()
    {
        string errorTitle = "Error";
        string errorMessage = "You are not signed-in";

        DialogPopup dialogPopup = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG) as DialogPopup;
        if (dialogPopup == null)
            return;

        dialogPopup.SetContent(PopupScene.PopupType.POPUP_OK, errorTitle, errorMessage);
        dialogPopup.SetAction(null);
    }

    /// <summary>
    /// successCallback runs only when the service answers SUCCESSFUL; on failure, or when signed
    /// out, it is never called, so a caller can treat the callback as confirmation that the post
    /// went through.
    /// </summary>
    public void CompleteAchievement(string id, System.Action successCallback)
    {
        if (IsLoggedIn())
        {
            Debug.Log("GameService try to post achievement " + id);
            LoopWrapper.Instance.GameServicePostAchievement(id, (LoopWrapper.SocialResultCode resultCode) =>
            {
                if (resultCode == LoopWrapper.SocialResultCode.SUCCESSFUL)
                {
                    Debug.Log("GameService post achievement success");
                    successCallback();
                }
            });
        }
        else
        {
            Debug.Log("GameService can't post achivement because haven't logged in");
        }
    }

    public void PostScoreLeaderboard()
    {
        if (IsLoggedIn())
        {
            // The high score is floored before the int cast, e.g. 1234.9 posts 1234.
            int score = (int)Math.Floor(ProfileMgr.Instance.ScoreRecorder.GetHighScore());
            LoopWrapper.Instance.GameServicePostLeaderboardScore(LoopWrapper.LeaderboardID, score, (LoopWrapper.SocialResultCode resultCode) =>
            {
                if (resultCode == LoopWrapper.SocialResultCode.SUCCESSFUL)
                {
                    Debug.Log("GameService Post Leaderboard success");
                }
                else
                {
                    Debug.Log("Fail to post leaderboard");
                }
            });
        }
    }

    public void ShowIGP()
    {
        LoopWrapper.Instance.ShowIGP();
    }
    /// <summary>
    /// Runs only when signed in; the result code is logged and not otherwise acted on.
    /// </summary>
    public void ResetAchievement()
    {
        if (IsLoggedIn())
        {
            Debug.Log("GameService call reset achievement");
            LoopFramework.LoopWrapper.Instance.GameServiceResetAchievements((LoopFramework.LoopWrapper.SocialResultCode resultCode) =>
            {
                Debug.Log("GameService Reset Achievement Result: " + resultCode.ToString());
            });
        }
    }
}
