using AOT;
using LoopFramework.ExternalUtility;
using OnlineLibs;
using static OnlineLibs.AdsManager;
using static OnlineLibs.Gaia;
using OnlineLibs.SocialLib;
using System;
using UnityEngine;
using LoopFramework.Fsm;

#if OL_FRAMEWORK
#if OL_ADMOB
using GoogleMobileAds.Api;
#endif
#if UNITY_WSA && !UNITY_EDITOR
using System.Linq;
using Windows.Storage;
#endif
#endif
namespace LoopFramework
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, IAdsListener
    {
        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSLoginChanged))]
        static void OnFacebookLoginGaia(bool success)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.Facebook;
            socialEvent.ResultType = SocialResultType.LOGIN_GAIA_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(OnlineLibs.Gaia.CallbackDelegate_GetAssetURL))]
        public static void OnGetFacebookSharePicture(int gaiaResponse, string response)
        {
            Singleton<LoopWrapper>.Instance.m_postContent.assetURL = response;

            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.Facebook;
            socialEvent.ResultType = SocialResultType.GET_FACEBOOK_SHARE_PICTURE_RESULT;
            socialEvent.AddBoolData("isShare", gaiaResponse == 0);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_FbPostResult))]
        static void OnFacebookPostResult(bool isSuccess, string errorMessage)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.Facebook;
            socialEvent.ResultType = SocialResultType.SHARE_FACEBOOK_RESULT;
            socialEvent.AddBoolData("success", isSuccess);
            socialEvent.AddStringData("errorMsg", errorMessage);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSAccessTokenResult))]
        static void OnFacebookAccessTokenResult(string accessToken)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.Facebook;
            socialEvent.ResultType = SocialResultType.GET_ACCESS_TOKEN_RESULT;
            socialEvent.AddStringData("accessToken", accessToken);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSUserAvatarResult))]
        static void OnFacebookUserAvatarResult(bool success, string avatarUrl, string errorMsg)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.Facebook;
            socialEvent.ResultType = SocialResultType.GET_AVATAR_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("avatarUrl", avatarUrl);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSUserIdResult))]
        static void OnFacebookUserIdResult(bool success, string userId, string errorMsg)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.Facebook;
            socialEvent.ResultType = SocialResultType.GET_USER_ID_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("userId", userId);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSUserNameResult))]
        static void OnFacebookUserNameResult(bool success, string userName, string errorMsg)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.Facebook;
            socialEvent.ResultType = SocialResultType.GET_USERNAME_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("userName", userName);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate_ImportFriends))]
        static void OsirisImportFriendsResult(bool success)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.Facebook;
            socialEvent.ResultType = SocialResultType.IMPORT_FACEBOOK_FRIENDS_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSLoginChanged))]
        public static void OnGameAPILoginChanged(bool connected, string errorMsg)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameAPI;
            socialEvent.ResultType = SocialResultType.LOGIN_STATUS_CHANGED;
            socialEvent.AddBoolData("connected", connected);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSUserIdResult))]
        public static void OnGameAPIUserIdResult(bool success, string userId, string errorMsg)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameAPI;
            socialEvent.ResultType = SocialResultType.GET_USER_ID_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("userId", userId);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSAccessTokenResult))]
        public static void OnGameApiAccessTokenResult(string accessToken)
        {
            Utility.Log("[LoopFramework.SocialHelper] OnGameApiAccessTokenResult hasAccessToken = " + !string.IsNullOrEmpty(accessToken));
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameAPI;
            socialEvent.ResultType = SocialResultType.GET_ACCESS_TOKEN_RESULT;
            socialEvent.AddStringData("accessToken", accessToken);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_PostAchievementResult))]
        static void OnGameApiPostAchievementResult(bool success)
        {
            Utility.Log("[LoopFramework.SocialHelper] OnGameApiPostAchievementResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameAPI;
            socialEvent.ResultType = SocialResultType.POST_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_ChangeAchievementResult))]
        static void OnGameApiChangeAchievementResult(bool success)
        {
            Utility.Log("[LoopFramework.SocialHelper] OnGameApiChangeAchievementResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameAPI;
            socialEvent.ResultType = SocialResultType.CHANGE_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_ResetAchievementsResult))]
        static void OnGameApiResetAchievementsResult(bool success)
        {
            Utility.Log("[LoopFramework.SocialHelper] OnGameApiResetAchievementsResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameAPI;
            socialEvent.ResultType = SocialResultType.RESET_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_GetAllAchievementsResult))]
        static void OnGameApiGetAllAchievementsResult(bool success)
        {
            Utility.Log("[LoopFramework.SocialHelper] OnGameApiGetAllAchievementsResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameAPI;
            socialEvent.ResultType = SocialResultType.GET_ALL_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_ShowLeaderboardByIdResult))]
        static void OnGameApiShowLeaderboardResult(bool success)
        {
            Utility.Log("[LoopFramework.SocialHelper] OnGameApiShowLeaderboardResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameAPI;
            socialEvent.ResultType = SocialResultType.SHOW_LEADERBOARD_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_PostLeaderboardScoreResult))]
        static void OnGameApiPostLeaderboardScoreResult(bool success)
        {
            Utility.Log("[LoopFramework.SocialHelper] OnGameApiPostLeaderboardScoreResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameAPI;
            socialEvent.ResultType = SocialResultType.POST_LEADERBOARD_SCORE_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSLoginChanged))]
        public static void OnGameCenterLoginChanged(bool connected, string errorMsg)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameCenter;
            socialEvent.ResultType = SocialResultType.LOGIN_STATUS_CHANGED;
            socialEvent.AddBoolData("connected", connected);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSUserIdResult))]
        public static void OnGameCenterUserIdResult(bool success, string userId, string errorMsg)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameCenter;
            socialEvent.ResultType = SocialResultType.GET_USER_ID_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("userId", userId);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSAccessTokenResult))]
        public static void OnGameCenterAccessTokenResult(string accessToken)
        {
            Utility.Log("[LoopFramework.SocialHelper] OnGameCenterAccessTokenResult hasAccessToken = " + !string.IsNullOrEmpty(accessToken));
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameCenter;
            socialEvent.ResultType = SocialResultType.GET_ACCESS_TOKEN_RESULT;
            socialEvent.AddStringData("accessToken", accessToken);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_ShowLeaderboardByIdResult))]
        public static void OnGameCenterShowLeaderboardResult(bool success)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameCenter;
            socialEvent.ResultType = SocialResultType.SHOW_LEADERBOARD_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_PostLeaderboardScoreResult))]
        public static void OnGameCenterPostLeaderboardScoreResult(bool success)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameCenter;
            socialEvent.ResultType = SocialResultType.POST_LEADERBOARD_SCORE_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_ChangeAchievementResult))]
        static void OnGameCenterChangeAchievementResult(bool success)
        {
            Utility.Log("[LoopFramework.SocialHelper] OnGameCenterChangeAchievementResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameCenter;
            socialEvent.ResultType = SocialResultType.CHANGE_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_GetAllAchievementsResult))]
        public static void OnGameCenterGetAllAchievementResult(bool success)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameCenter;
            socialEvent.ResultType = SocialResultType.GET_ALL_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_PostAchievementResult))]
        public static void OnGameCenterPostAchievementResult(bool success)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameCenter;
            socialEvent.ResultType = SocialResultType.POST_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_ResetAchievementsResult))]
        public static void OnGameCenterResetAchievementsResult(bool success)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = telteno.SNS.GameCenter;
            socialEvent.ResultType = SocialResultType.RESET_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        private void ProcessSocialEvent(SocialEvent socialEvent)
        {
            switch (socialEvent.SNSType)
            {
                case telteno.SNS.Facebook:
                    ProcessFacebookEvent(socialEvent);
                    break;
                case telteno.SNS.GameCenter:
                case telteno.SNS.GameAPI:
                    ProcessGameServiceEvent(socialEvent);
                    break;
                default:
                    break;
            }
        }

        private void ProcessFacebookEvent(SocialEvent socialEvent)
        {
            switch (socialEvent.ResultType)
            {
                case SocialResultType.LOGIN_STATUS_CHANGED:
                    {
                        bool isLoggedIn = socialEvent.GetBoolData("connected");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() LOG_IN_CHANGED connected:" + isLoggedIn + " errorMsg:" + errorMsg);
                        
                        //not sure why there was a problem with static variable in iOS, thus using the same variable here
                        isFacebookLoggedIn = isLoggedIn;
                        
                        //update credential valid or invalid bool
                        RequestCredential();
                        //update access token
                        RequestAccessToken();
                        
                        if (isLoggedIn)
                        {
                            OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialUserName(telteno.SNS.Facebook);//save Facebook's username
                            OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialAccessToken(telteno.SNS.Facebook);//save accessToken for Gaia
                            OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialUserAvatar(telteno.SNS.Facebook);//save avatar
                            _facebookUserInfo.UID = GetFacebookUserID(); //save UID

                            _shouldImportFriend = true;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                if (errorMsg.Contains("Operation canceled") || errorMsg.Contains("User canceled") || _isLoggingOut)
                                {
                                    errorMsg = string.Empty;
                                }
                            }

                            _isLoggingOut = false;
                            _shouldImportFriend = false;
                            _facebookUserInfo.Clear();
                        }

                        if (facebookLoginStatusHandler != null)
                        {
                            facebookLoginStatusHandler(isLoggedIn, errorMsg);
                        }

                        break;
                    }
                case SocialResultType.LOGIN_GAIA_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() LOGIN_GAIA_RESULT success:" + isSuccess);

                        RequestCredential();
                        RequestAccessToken();
                        if (facebookLoginGaiaHandler != null)
                        {
                            facebookLoginGaiaHandler(isSuccess);
                        }
                        break;
                    }
                case SocialResultType.GET_FACEBOOK_SHARE_PICTURE_RESULT:
                    {
                        bool isShare = socialEvent.GetBoolData("isShare");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() GET_FACEBOOK_SHARE_PICTURE_RESULT isShare:" + isShare);
                        if (isShare)
                        {

                            //post meta-data to Facebook
                            string fbLink = m_postContent.Link + "?title=" + WWW.EscapeURL(m_postContent.Title) + "&description=" + WWW.EscapeURL(m_postContent.Message);

                            GLSocialManager.TELTENO_GLSocialFbShare(m_postContent.Message, fbLink, m_postContent.Title, m_postContent.assetURL, m_postContent.Message, m_postContent.Description, m_postContent.GameName);
                        }
                        else if (facebookPostToWallResultHandler != null)
                        {
                            facebookPostToWallResultHandler(false);
                        }
                        break;
                    }
                case SocialResultType.SHARE_FACEBOOK_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() SHARE_FACEBOOK_RESULT success:" + isSuccess + " errorMsg:" + errorMsg);
                        if (facebookPostToWallResultHandler != null)
                        {
                            facebookPostToWallResultHandler(isSuccess);
                        }

                        break;
                    }
                case SocialResultType.GET_USER_ID_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        string userId = socialEvent.GetStringData("userId");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() GET_USER_ID_RESULT success:" + isSuccess + " userId:" + userId + " errorMsg:" + errorMsg);
                        if (facebookUserIdResultHandler != null)
                        {
                            facebookUserIdResultHandler(isSuccess, userId);
                        }

                        break;
                    }
                case SocialResultType.GET_ACCESS_TOKEN_RESULT:
                    {
                        string accessToken = socialEvent.GetStringData("accessToken");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() GET_ACCESS_TOKEN_RESULT hasAccessToken:" + !string.IsNullOrEmpty(accessToken));
                        _facebookUserInfo.AccessToken = accessToken;

                        if (facebookAccessTokenResultHandler != null)
                        {
                            facebookAccessTokenResultHandler(accessToken);
                        }

                        break;
                    }
                case SocialResultType.GET_USERNAME_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        string userName = socialEvent.GetStringData("userName");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() GET_USERNAME_RESULT success:" + isSuccess + " userName:" + userName + " errorMsg:" + errorMsg);

                        if (isSuccess)
                        {
                            Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() GET_USERNAME_RESULT userName:" + userName);
                            Username = userName;
                            _facebookUserInfo.UserName = userName;
                        }

                        if (facebookUserNameResultHandler != null)
                        {
                            facebookUserNameResultHandler(isSuccess, userName);
                        }

                        break;
                    }
                case SocialResultType.GET_AVATAR_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        string avatarUrl = socialEvent.GetStringData("avatarUrl");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() GET_AVATAR_RESULT success:" + isSuccess + " avatarUrl:" + avatarUrl + " errorMsg:" + errorMsg);

                        if (isSuccess)
                        {
                            _facebookUserInfo.Avatar = avatarUrl;
                        }

                        if (facebookUserAvatarResultHandler != null)
                        {
                            facebookUserAvatarResultHandler(isSuccess, avatarUrl);
                        }

                        break;
                    }
                case SocialResultType.IMPORT_FACEBOOK_FRIENDS_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessFacebookEvent() IMPORT_FACEBOOK_FRIENDS_RESULT success:" + isSuccess);


                        break;
                    }
                default:
                    break;
            }
        }

        private void ProcessGameServiceEvent(SocialEvent socialEvent)
        {
            Utility.Log("[LoopFramework.SocialHelper] Process " + socialEvent.SNSType + " event");
            switch (socialEvent.ResultType)
            {
                case SocialResultType.LOGIN_STATUS_CHANGED:
                    {
                        bool isLoggedIn = socialEvent.GetBoolData("connected");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessGameServiceEvent() LOG_IN_CHANGED connected:" + isLoggedIn + " errorMsg:" + errorMsg);

                        if (isLoggedIn && _pendingRequest != null)
                        {
                            ProcessPendingRequest(_pendingRequest);
                        }
                        _pendingRequest = null;

                        if (gameServiceLogInHandler != null)
                        {
                            gameServiceLogInHandler(SocialResultCode.SUCCESSFUL, isLoggedIn, errorMsg);
                        }
                        break;
                    }
                case SocialResultType.GET_USER_ID_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        string userId = socialEvent.GetStringData("userId");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessGameServiceEvent() GET_USER_ID_RESULT success:" + isSuccess + " userId:" + userId + " errorMsg:" + errorMsg);

                        if (gameServiceUserIdResultHandler != null)
                        {
                            gameServiceUserIdResultHandler(isSuccess ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED, userId, errorMsg);
                        }
                        break;
                    }
                case SocialResultType.GET_ACCESS_TOKEN_RESULT:
                    {
                        string accessToken = socialEvent.GetStringData("accessToken");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessGameServiceEvent() GET_ACCESS_TOKEN_RESULT hasAccessToken:" + !string.IsNullOrEmpty(accessToken));
                        
                        if (gameServiceGetAccessTokenResultHandler != null)
                        {
                            gameServiceGetAccessTokenResultHandler(SocialResultCode.SUCCESSFUL, accessToken);
                        }
                        break;
                    }
                case SocialResultType.SHOW_LEADERBOARD_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessGameServiceEvent() SHOW_LEADERBOARD_RESULT success:" + isSuccess);

                        if (gameServiceShowLeaderboardResultHandler != null)
                        {
                            gameServiceShowLeaderboardResultHandler(isSuccess ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                        }
                        break;
                    }
                case SocialResultType.POST_LEADERBOARD_SCORE_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessGameServiceEvent() POST_LEADERBOARD_SCORE_RESULT success:" + isSuccess);

                        if (gameServicePostLeaderboardScoreResultHandler != null)
                        {
                            gameServicePostLeaderboardScoreResultHandler(isSuccess ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                        }
                        break;
                    }
                case SocialResultType.GET_ALL_ACHIEVEMENT_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessGameServiceEvent() GET_ALL_ACHIEVEMENT_RESULT success:" + isSuccess);
                        
                        if (gameServiceShowAllAchievementsResultHandler != null)
                        {
                            gameServiceShowAllAchievementsResultHandler(isSuccess ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                        }
                        break;
                    }
                case SocialResultType.POST_ACHIEVEMENT_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessGameServiceEvent() POST_ACHIEVEMENT_RESULT success:" + isSuccess);

                        if (gameServicePostAchievementResultHandler != null)
                        {
                            gameServicePostAchievementResultHandler(isSuccess ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                        }
                        break;
                    }
                case SocialResultType.CHANGE_ACHIEVEMENT_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessGameServiceEvent() CHANGE_ACHIEVEMENT_RESULT success:" + isSuccess);

                        if (gameServiceChangeAchievementResultHandler != null)
                        {
                            gameServiceChangeAchievementResultHandler(isSuccess ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                        }
                        break;
                    }
                case SocialResultType.RESET_ACHIEVEMENT_RESULT:
                    {
                        bool isSuccess = socialEvent.GetBoolData("success");
                        Utility.Log("[LoopFramework.SocialHelper] ProcessGameServiceEvent() RESET_ACHIEVEMENT_RESULT success:" + isSuccess);

                        if (gameServiceResetAchievementsResultHandler != null)
                        {
                            gameServiceResetAchievementsResultHandler(isSuccess ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                        }
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
