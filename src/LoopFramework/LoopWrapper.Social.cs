/*
 * Sets up and drives the social features of the LoopWrapper singleton: Facebook login, sharing and
 * profile lookups, plus a single game service chosen by _supportedSNS for leaderboards and
 * achievements. Start_Social resets the shared state and hands the native GLSocialManager and Gaia
 * libraries function pointers to managed result handlers. Those handlers, as
 * OnFacebookLoginChanged shows, turn native results into SocialEvent objects in
 * _queuedSocialEvents instead of calling game code directly. Facebook listeners are multicast
 * delegates that are added and removed, while each game-service operation keeps exactly one
 * callback that every new request overwrites. Game-service requests either go to the native side
 * or answer at once with NOT_LOGGED_IN or FAILED.
 */
using System;
using System.Collections.Generic;
using AOT;
using UnityEngine;

namespace LoopFramework
{
	public partial class LoopWrapper : Singleton<LoopWrapper>, OnlineLibs.AdsManager.IAdsListener
	{
		/// <summary>
		/// Resets the social state, then registers 26 native result callbacks: seven for Facebook,
		/// one for friend import, nine for GameAPI and nine for GameCenter. Both service sets are
		/// registered whatever value _supportedSNS holds.
		/// </summary>
		private void Start_Social()
		{
			Utility.Log("[LoopFramework.SocialHelper] Start");

			// The queue is created before any callback is registered, so a handler that enqueues
			// an event always finds a queue.
			this._facebookUserInfo = new LoopWrapper.FacebookUserInfo();
			this.isFacebookLoggedIn = false;
			// Every GameService* method targets this service. With GameAPI, logged-out show
			// requests start a login, and GameServiceResetAchievements answers FAILED.
			this._supportedSNS = telteno.SNS.GameAPI;
			this._queuedSocialEvents = new Queue<LoopWrapper.SocialEvent>();
			// Null means no game-service request is waiting on a login.
			this._pendingRequest = null;

			// Each block follows the same three steps: wrap the handler in the delegate type the
			// native side expects, take its unmanaged function pointer, and pass it to the
			// matching register call.
			var facebookLoginChangedHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged(OnFacebookLoginChanged);
			var facebookHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(facebookLoginChangedHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbLoginChangedCallback(facebookHandlerPtr);

			var facebookGaiaLoginChangedHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_FacebookLoginGaiaResult(OnFacebookLoginGaia);
			var facebookGaiaHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(facebookGaiaLoginChangedHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbLoginGaiaResultCallback(facebookGaiaHandlerPtr);

			var facebookPostHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_FbPostResult(OnFacebookPostResult);
			var facebookPostHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(facebookPostHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbPostResultCallback(facebookPostHandlerPtr);

			var facebookAccessTokenHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSAccessTokenResult(OnFacebookAccessTokenResult);
			var facebookAccessTokenHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(facebookAccessTokenHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbAccessTokenResultCallback(facebookAccessTokenHandlerPtr);

			var facebookUserAvatarHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSUserAvatarResult(OnFacebookUserAvatarResult);
			var facebookUserAvatarHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(facebookUserAvatarHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbUserAvatarResultCallback(facebookUserAvatarHandlerPtr);

			var facebookUserIdHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSUserIdResult(OnFacebookUserIdResult);
			var facebookUserIdHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(facebookUserIdHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbUserIdResultCallback(facebookUserIdHandlerPtr);

			var facebookUserNameHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSUserNameResult(OnFacebookUserNameResult);
			var facebookUserNameHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(facebookUserNameHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbUserNameResultCallback(facebookUserNameHandlerPtr);


            // Friend import is registered with Gaia rather than GLSocialManager. Its delegate is
            // still kept in s_socialCallbacks.
            var importFriendsHandler = new OnlineLibs.Gaia.CallbackDelegate_ImportFriends(OsirisImportFriendsResult);
            var importFriendsHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(importFriendsHandler);
            OnlineLibs.Gaia.TELTENO_RegisterOsirisImportFriendsResultCallback(importFriendsHandlerPtr);

			// GameAPI handlers follow. OnGameAPILoginChanged uses the same login-changed delegate
			// type as the Facebook handler above.
			var gameApiLoginChangedHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged(OnGameAPILoginChanged);
			var gameApiLoginChangedHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameApiLoginChangedHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGameAPILoginChangedCallback(gameApiLoginChangedHandlerPtr);

			var gameApiUserIdHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSUserIdResult(OnGameAPIUserIdResult);
			var gameApiUserIdHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameApiUserIdHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGameAPIUserIdResultCallback(gameApiUserIdHandlerPtr);

			var gameApiAccessTokenHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSAccessTokenResult(OnGameApiAccessTokenResult);
			var gameApiAccessTokenHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameApiAccessTokenHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGameAPIAccessTokenResultCallback(gameApiAccessTokenHandlerPtr);

			var gameApiPostAchievementHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_PostAchievementResult(OnGameApiPostAchievementResult);
			var gameApiPostAchievementHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameApiPostAchievementHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGameAPIPostAchievementCallback(gameApiPostAchievementHandlerPtr);

			var gameApiChangeAchievementHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_ChangeAchievementResult(OnGameApiChangeAchievementResult);
			var gameApiChangeAchievementHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameApiChangeAchievementHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGameAPIChangeAchievementCallback(gameApiChangeAchievementHandlerPtr);

			var gameApiResetAchievementsHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_ResetAchievementsResult(OnGameApiResetAchievementsResult);
			var gameApiResetAchievementsHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameApiResetAchievementsHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGameAPIResetAchievementsCallback(gameApiResetAchievementsHandlerPtr);

			var gameApiGetAllAchievementsHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_GetAllAchievementsResult(OnGameApiGetAllAchievementsResult);
			var gameApiGetAllAchievementsHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameApiGetAllAchievementsHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGameAPIGetAllAchievementsCallback(gameApiGetAllAchievementsHandlerPtr);

			var gameApiShowLeaderboardHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_ShowLeaderboardByIdResult(OnGameApiShowLeaderboardResult);
			var gameApiShowLeaderboardHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameApiShowLeaderboardHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGameAPIShowLeaderboardByIdCallback(gameApiShowLeaderboardHandlerPtr);

			var gameApiPostLeaderboardScoreHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_PostLeaderboardScoreResult(OnGameApiPostLeaderboardScoreResult);
			var gameApiPostLeaderboardScoreHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameApiPostLeaderboardScoreHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGameAPIPostLeaderboardScoreCallback(gameApiPostLeaderboardScoreHandlerPtr);

			// GameCenter handlers follow, covering the same nine results as GameAPI, registered
			// through the GC entry points.
			var gameCenterLoginChangedHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged(OnGameCenterLoginChanged);
			var gameCenterLoginChangedHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameCenterLoginChangedHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGCLoginChangedCallback(gameCenterLoginChangedHandlerPtr);

			var gameCenterUserIdHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSUserIdResult(OnGameCenterUserIdResult);
			var gameCenterUserIdHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameCenterUserIdHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGCUserIdResultCallback(gameCenterUserIdHandlerPtr);

			var gameCenterAccessTokenHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSAccessTokenResult(OnGameCenterAccessTokenResult);
			var gameCenterAccessTokenHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameCenterAccessTokenHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGCAccessTokenResultCallback(gameCenterAccessTokenHandlerPtr);

			var gameCenterShowLeaderboardHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_ShowLeaderboardByIdResult(OnGameCenterShowLeaderboardResult);
			var gameCenterShowLeaderboardHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameCenterShowLeaderboardHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGCShowLeaderboardByIdCallback(gameCenterShowLeaderboardHandlerPtr);

			var gameCenterPostLeaderboardScoreHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_PostLeaderboardScoreResult(OnGameCenterPostLeaderboardScoreResult);
			var gameCenterPostLeaderboardScoreHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameCenterPostLeaderboardScoreHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGCPostLeaderboardScoreCallback(gameCenterPostLeaderboardScoreHandlerPtr);

			var gameCenterChangeAchievementHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_ChangeAchievementResult(OnGameCenterChangeAchievementResult);
			var gameCenterChangeAchievementHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameCenterChangeAchievementHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGCChangeAchievementCallback(gameCenterChangeAchievementHandlerPtr);

			var gameCenterGetAllAchievementsHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_GetAllAchievementsResult(OnGameCenterGetAllAchievementResult);
			var gameCenterGetAllAchievementsHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameCenterGetAllAchievementsHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGCGetAllAchievementsCallback(gameCenterGetAllAchievementsHandlerPtr);

			var gameCenterPostAchievementHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_PostAchievementResult(OnGameCenterPostAchievementResult);
			var gameCenterPostAchievementHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameCenterPostAchievementHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGCPostAchievementCallback(gameCenterPostAchievementHandlerPtr);

			var gameCenterResetAchievementsHandler = new OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_ResetAchievementsResult(OnGameCenterResetAchievementsResult);
			var gameCenterResetAchievementsHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(gameCenterResetAchievementsHandler);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterGCResetAchievementsCallback(gameCenterResetAchievementsHandlerPtr);

			// A function pointer does not keep its delegate alive, so the delegates are kept for as
			// long as native code may call them.
			s_socialCallbacks = new Delegate[] {
				facebookLoginChangedHandler, facebookGaiaLoginChangedHandler, facebookPostHandler, facebookAccessTokenHandler,
				facebookUserAvatarHandler, facebookUserIdHandler, facebookUserNameHandler, importFriendsHandler,
				gameApiLoginChangedHandler, gameApiUserIdHandler, gameApiAccessTokenHandler, gameApiPostAchievementHandler,
				gameApiChangeAchievementHandler, gameApiResetAchievementsHandler, gameApiGetAllAchievementsHandler, gameApiShowLeaderboardHandler,
				gameApiPostLeaderboardScoreHandler, gameCenterLoginChangedHandler, gameCenterUserIdHandler, gameCenterAccessTokenHandler,
				gameCenterShowLeaderboardHandler, gameCenterPostLeaderboardScoreHandler, gameCenterChangeAchievementHandler, gameCenterGetAllAchievementsHandler,
				gameCenterPostAchievementHandler, gameCenterResetAchievementsHandler
			};
		}

		/// <summary>
		/// Static, so the delegates stay reachable after Start_Social returns. A second run of
		/// Start_Social replaces the array with the newly registered set.
		/// </summary>
		private static Delegate[] s_socialCallbacks;

		// Kept for as long as the asset URL lookup may answer, as s_socialCallbacks are.
		private static readonly OnlineLibs.Gaia.CallbackDelegate_GetAssetURL s_facebookSharePictureHandler = OnGetFacebookSharePicture;

		// The postAction of the last FacebookShare, taken off the result handler by the next one.
		private Action<bool> m_sharePostAction;

		/// <summary>
		/// Adds callback to a multicast list, so every registered listener runs on each result.
		/// Registering the same callback twice makes it run twice. Combining with a null list
		/// yields the callback itself.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "Action<bool, string> callback")]
		public void RegisterFacebookLoginStatusChangedCallback(Action<bool, string> callback)
		{
			// Example: after registering A and then B, the field holds A+B and both receive each
			// (loggedIn, message) result, A first.
			this.facebookLoginStatusHandler = (Action<bool, string>)Delegate.Combine(this.facebookLoginStatusHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool> callback")]
		public void RegisterFacebookLoginGaiaCallback(Action<bool> callback)
		{
			this.facebookLoginGaiaHandler = (Action<bool>)Delegate.Combine(this.facebookLoginGaiaHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool> callback")]
		public void RegisterFacebookPostToWallResultCallback(Action<bool> callback)
		{
			this.facebookPostToWallResultHandler = (Action<bool>)Delegate.Combine(this.facebookPostToWallResultHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool, string> callback")]
		public void RegisterFacebookUserIdResultCallback(Action<bool, string> callback)
		{
			this.facebookUserIdResultHandler = (Action<bool, string>)Delegate.Combine(this.facebookUserIdResultHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<string> callback")]
		public void RegisterFacebookAccessTokenResultCallback(Action<string> callback)
		{
			this.facebookAccessTokenResultHandler = (Action<string>)Delegate.Combine(this.facebookAccessTokenResultHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool, string> callback")]
		public void RegisterFacebookUserNameResultCallback(Action<bool, string> callback)
		{
			this.facebookUserNameResultHandler = (Action<bool, string>)Delegate.Combine(this.facebookUserNameResultHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool, string> callback")]
		public void RegisterFacebookUserAvatarResultCallback(Action<bool, string> callback)
		{
			this.facebookUserAvatarResultHandler = (Action<bool, string>)Delegate.Combine(this.facebookUserAvatarResultHandler, callback);
		}

		/// <summary>
		/// Delegate.Remove takes out the last occurrence of callback. If callback was never added,
		/// the list is unchanged. Removing the only entry leaves the field null.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "Action<bool, string> callback")]
		public void UnregisterFacebookLoginStatusChangedCallback(Action<bool, string> callback)
		{
			this.facebookLoginStatusHandler = (Action<bool, string>)Delegate.Remove(this.facebookLoginStatusHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool> callback")]
		public void UnregisterFacebookLoginGaiaCallback(Action<bool> callback)
		{
			this.facebookLoginGaiaHandler = (Action<bool>)Delegate.Remove(this.facebookLoginGaiaHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool> callback")]
		public void UnregisterFacebookPostToWallResultCallback(Action<bool> callback)
		{
			this.facebookPostToWallResultHandler = (Action<bool>)Delegate.Remove(this.facebookPostToWallResultHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool, string> callback")]
		public void UnregisterFacebookUserIdResultCallback(Action<bool, string> callback)
		{
			this.facebookUserIdResultHandler = (Action<bool, string>)Delegate.Remove(this.facebookUserIdResultHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<string> callback")]
		public void UnregisterFacebookAccessTokenResultCallback(Action<string> callback)
		{
			this.facebookAccessTokenResultHandler = (Action<string>)Delegate.Remove(this.facebookAccessTokenResultHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool, string> callback")]
		public void UnregisterFacebookUserNameResultCallback(Action<bool, string> callback)
		{
			this.facebookUserNameResultHandler = (Action<bool, string>)Delegate.Remove(this.facebookUserNameResultHandler, callback);
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<bool, string> callback")]
		public void UnregisterFacebookUserAvatarResultCallback(Action<bool, string> callback)
		{
			this.facebookUserAvatarResultHandler = (Action<bool, string>)Delegate.Remove(this.facebookUserAvatarResultHandler, callback);
		}

		[LoopDummyMethodInfo(DummyBody = "return false;")]
		public bool IsFacebookLoggedIn()
		{
			this.isFacebookLoggedIn = OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialIsLoggedIn(telteno.SNS.Facebook);
			return this.isFacebookLoggedIn;
		}

		/// <summary>
		/// Compares doLogIn with the cached isFacebookLoggedIn rather than asking the native side
		/// again. Example: with the flag false, doLogIn true starts a login, and doLogIn false only
		/// logs and returns.
		/// </summary>
		public void ConnectFacebook(bool doLogIn)
		{
			if (doLogIn == this.isFacebookLoggedIn)
			{
				if (doLogIn)
				{
					Utility.Log("[LoopFramework.SocialHelper] Already logged in, do nothing");
				}
				else
				{
					Utility.Log("[LoopFramework.SocialHelper] Already logged out, do nothing");
				}
				return;
			}
			if (doLogIn)
			{
				Utility.Log("[LoopFramework.SocialHelper] Trying to log in");
				// The outcome arrives later through OnFacebookLoginChanged as a queued
				// LOGIN_STATUS_CHANGED event, not as a return value.
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialLogin(telteno.SNS.Facebook);
			}
			else
			{
				Utility.Log("[LoopFramework.SocialHelper] Trying to log out");
				// Set before the native logout call, so the flag is already in place whenever the
				// logout result is handled.
				this._isLoggingOut = true;
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialLogout(telteno.SNS.Facebook);
			}
		}

		/// <summary>
		/// postAction is combined into facebookPostToWallResultHandler and stays there until the
		/// next call of this method takes it off again.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "string message, string title, string picture, string gameName, Action<bool> postAction, string lang = \"en\"")]
		public void FacebookShare(string message, string title, string picture, string gameName, Action<bool> postAction, string lang = "en")
		{
			// Description and Link stay unset here, so the overload fills them in: Description
			// becomes empty, and Link comes from the config or the fixed fallback.
			Utility.Log("[LoopFramework.SocialHelper] FacebookShare()");
			LoopWrapper.FacebookPostContent facebookPostContent;
			facebookPostContent = new LoopWrapper.FacebookPostContent();
			facebookPostContent.Message = message;
			facebookPostContent.Title = title;
			facebookPostContent.Picture = picture;
			facebookPostContent.GameName = gameName;

			// Takes off the postAction of the previous call first. On the first call
			// m_sharePostAction is null, and removing null changes nothing. Example: share with A,
			// then share with B, and the handler holds the registered listeners plus B only.
			// Passing the same action twice still leaves one copy.
			facebookPostToWallResultHandler -= m_sharePostAction;
			m_sharePostAction = postAction;
			facebookPostToWallResultHandler += postAction;
			// If validation fails in the overload, postAction runs with false before this method
			// returns.
			FacebookShare(facebookPostContent, lang);
		}

		/// <summary>
		/// Requires non-empty Message, Title and Picture. If any is missing, every listener in
		/// facebookPostToWallResultHandler gets false at once, and m_postContent is not touched.
		/// Otherwise the content is normalised and stored in m_postContent. Then the Picture asset
		/// URL is requested, and the answer comes through s_facebookSharePictureHandler.
		/// </summary>
		public void FacebookShare(LoopWrapper.FacebookPostContent postContent, string lang="en")
		{
			Utility.Log("[LoopFramework.SocialHelper] _PostToFacebookWall()");
			if (string.IsNullOrEmpty(postContent.Message) || string.IsNullOrEmpty(postContent.Title) || string.IsNullOrEmpty(postContent.Picture))
			{
				if (this.facebookPostToWallResultHandler != null)
				{
					// The failure reaches all combined listeners, both those from
					// RegisterFacebookPostToWallResultCallback and the postAction added by the
					// other overload.
					this.facebookPostToWallResultHandler(false);
				}
				else
				{
					Utility.Log("[LoopFramework.SocialHelper] facebookPostToWallResultHandler == NULL");
				}
				return;
			}
			// Null or empty Description and GameName become string.Empty, so these two fields are
			// never null after this point.
			if (string.IsNullOrEmpty(postContent.Description))
			{
				postContent.Description = string.Empty;
			}
			if (string.IsNullOrEmpty(postContent.GameName))
			{
				postContent.GameName = string.Empty;
			}

			// Stored on the instance, so a later share replaces the content kept by an earlier
			// one.
			this.m_postContent = postContent;
			// A caller-supplied Link is kept as it is. Otherwise the configured shareLink is used
			// when it is non-empty, and the fixed fallback below when it is not.
			if (string.IsNullOrEmpty(this.m_postContent.Link))
			{
				if (!string.IsNullOrEmpty(OnlineLibs.OnlineLibsCBridge.s_config.shareLink))
				{
					this.m_postContent.Link = OnlineLibs.OnlineLibsCBridge.s_config.shareLink;
				}
				else
				{
					this.m_postContent.Link = "http://share.example/game/facebookshare";
				}
				Utility.Log("[LoopFramework.SocialHelper] m_postContent.Link:" + m_postContent.Link);
			}

			// The pointer comes from the static readonly delegate field, not from a local, for the
			// reason given on that field.
			var facebookSharePictureHandlerPtr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(s_facebookSharePictureHandler);
			// Picture is the key sent to the asset lookup.
			OnlineLibs.Gaia.TELTENO_GetAssetURL(postContent.Picture,facebookSharePictureHandlerPtr);
		}

		/// <summary>
		/// Reads the ID synchronously in two native calls: first the required buffer size, then a
		/// fill of a StringBuilder with that capacity. A size of 0 returns string.Empty without the
		/// second call. No login check is made here.
		/// </summary>
		public string GetFacebookUserID()
		{
			int size = OnlineLibs.SocialLib.GLSocialManager.TELTENO_GetFacebookUserIDBufferSize();
			if (size == 0)
			{
				return string.Empty;
			}
			var sb = new System.Text.StringBuilder(size);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_GetFacebookUserID(sb, size);
			return sb.ToString();
		}

		/// <summary>
		/// Does nothing, and invokes no callback, unless the cached flag is true. When it does run,
		/// the ID comes back through OnFacebookUserIdResult, registered in Start_Social.
		/// </summary>
		private void RefreshFacebookUserId()
		{
			if (this.isFacebookLoggedIn)
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialUserId(telteno.SNS.Facebook);
			}
		}

		/// <summary>
		/// Returns nothing. The token comes back through OnFacebookAccessTokenResult. If the cached
		/// flag is false, no request is made and no callback fires.
		/// </summary>
		public void GetFacebookAccessToken()
		{
			if (this.isFacebookLoggedIn)
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialAccessToken(telteno.SNS.Facebook);
			}
		}

		/// <summary>
		/// Same guard as the other Facebook lookups. The name returns through
		/// OnFacebookUserNameResult.
		/// </summary>
		private void RefreshFacebookUserName()
		{
			if (this.isFacebookLoggedIn)
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialUserName(telteno.SNS.Facebook);
			}
		}

		/// <summary>
		/// Same guard. The avatar returns through OnFacebookUserAvatarResult.
		/// </summary>
		private void RefreshFacebookUserAvatar()
		{
			if (this.isFacebookLoggedIn)
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialUserAvatar(telteno.SNS.Facebook);
			}
		}

		/// <summary>
		/// Assigns rather than combines, unlike the Facebook Register methods. GameServiceLogIn and
		/// GameServiceLogOut write the same field, so whichever of the three ran last owns it.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode, bool, string> callback")]
		public void RegisterGameServiceLogInCallback(Action<LoopWrapper.SocialResultCode, bool, string> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] RegisterGameServiceLogInCallback");
			this.gameServiceLogInHandler = callback;
		}

		/// <summary>
		/// Asks the native side on each call, with no cached flag, so the game-service methods
		/// always see the current state.
		/// </summary>
		[LoopDummyMethodInfo(DummyBody = "return false;")]
		public bool IsGameServiceLoggedIn()
		{
			return OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialIsLoggedIn(this._supportedSNS);
		}

		/// <summary>
		/// Starts a login with no already-logged-in check. The result comes through the
		/// login-changed handler registered for the service in Start_Social.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode, bool, string> callback")]
		public void GameServiceLogIn(Action<LoopWrapper.SocialResultCode, bool, string> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServiceLogIn");
			this.gameServiceLogInHandler = callback;
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialLogin(this._supportedSNS);
		}

		/// <summary>
		/// Logout replaces the same handler that login uses.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode, bool, string> callback")]
		public void GameServiceLogOut(Action<LoopWrapper.SocialResultCode, bool, string> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServiceLogOut");
			this.gameServiceLogInHandler = callback;
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialLogout(this._supportedSNS);
		}

		/// <summary>
		/// Same pattern as the other game-service requests: store the callback, replacing any
		/// earlier one, then either ask the native side or answer at once with NOT_LOGGED_IN. The
		/// callback must not be null, because the logged-out branch calls it directly.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode, string, string> callback")]
		public void GameServiceGetUserID(Action<LoopWrapper.SocialResultCode, string, string> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServiceGetUserID");
			this.gameServiceUserIdResultHandler = callback;
			if (this.IsGameServiceLoggedIn())
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialUserId(this._supportedSNS);
			}
			else
			{
				// Answers synchronously with an empty user ID and the message in the third
				// argument.
				this.gameServiceUserIdResultHandler(LoopWrapper.SocialResultCode.NOT_LOGGED_IN, string.Empty, "Not logged in!");
			}
		}

		[LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode, string> callback")]
		public void GameServiceGetAccessToken(Action<LoopWrapper.SocialResultCode, string> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServiceGetAccessToken");
			this.gameServiceGetAccessTokenResultHandler = callback;
			if (this.IsGameServiceLoggedIn())
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialAccessToken(this._supportedSNS);
			}
			else
			{
				// The single string argument carries the message in this case.
				this.gameServiceGetAccessTokenResultHandler(LoopWrapper.SocialResultCode.NOT_LOGGED_IN, "Not logged in!");
			}
		}

		/// <summary>
		/// Unlike the show methods, posting a score when logged out does not start a login. It
		/// answers NOT_LOGGED_IN at once.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "string leaderboardId, int score, Action<SocialResultCode> callback")]
		public void GameServicePostLeaderboardScore(string leaderboardId, int score, Action<LoopWrapper.SocialResultCode> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServicePostLeaderboardScore");
			this.gameServicePostLeaderboardScoreResultHandler = callback;
			if (this.IsGameServiceLoggedIn())
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialPostLeaderboardScore(this._supportedSNS, leaderboardId, score);
			}
			else
			{
				this.gameServicePostLeaderboardScoreResultHandler(LoopWrapper.SocialResultCode.NOT_LOGGED_IN);
			}
		}

		/// <summary>
		/// Three cases. When logged in, the leaderboards are requested. When logged out on GameAPI,
		/// the request is recorded in _pendingRequest and a login is started instead of failing.
		/// Any other logged-out service gets NOT_LOGGED_IN.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode> callback")]
		public void GameServiceShowAllLeaderboards(Action<LoopWrapper.SocialResultCode> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServiceShowLeaderboard");
			this.gameServiceShowLeaderboardResultHandler = callback;
			if (this.IsGameServiceLoggedIn())
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialGetLeaderboards(this._supportedSNS);
			}
			else if (this._supportedSNS == telteno.SNS.GameAPI)
			{
				var event_ = new LoopWrapper.SocialEvent();
				event_.RequestType = LoopWrapper.SocialRequestType.SHOW_ALL_LEADERBOARDS;
				// _pendingRequest holds one request, so a later logged-out show request overwrites
				// this one.
				this._pendingRequest = event_;
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialLogin(this._supportedSNS);
			}
			else
			{
				this.gameServiceShowLeaderboardResultHandler(LoopWrapper.SocialResultCode.NOT_LOGGED_IN);
			}
		}

		[LoopDummyMethodInfo(DummyArgs = "string leaderboardId, Action<SocialResultCode> callback")]
		public void GameServiceShowLeaderboard(string leaderboardId, Action<LoopWrapper.SocialResultCode> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServiceShowLeaderboard");
			this.gameServiceShowLeaderboardResultHandler = callback;
			if (this.IsGameServiceLoggedIn())
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialShowLeaderboardById(this._supportedSNS, leaderboardId);
			}
			else if (this._supportedSNS == telteno.SNS.GameAPI)
			{
				var event_ = new LoopWrapper.SocialEvent();
				event_.RequestType = LoopWrapper.SocialRequestType.SHOW_LEADERBOARD_BY_ID;
				// The ID travels with the pending event under the key "leaderboardId", since the
				// native call cannot be made until login.
				event_.AddStringData("leaderboardId", leaderboardId);
				this._pendingRequest = event_;
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialLogin(this._supportedSNS);
			}
			else
			{
				this.gameServiceShowLeaderboardResultHandler(LoopWrapper.SocialResultCode.NOT_LOGGED_IN);
			}
		}

		/// <summary>
		/// No login fallback: logged-out posts answer NOT_LOGGED_IN immediately.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "string achievementId, Action<SocialResultCode> callback")]
		public void GameServicePostAchievement(string achievementId, Action<LoopWrapper.SocialResultCode> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServicePostAchievement");
			this.gameServicePostAchievementResultHandler = callback;
			if (this.IsGameServiceLoggedIn())
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialPostAchievement(this._supportedSNS, achievementId);
			}
			else
			{
				this.gameServicePostAchievementResultHandler(LoopWrapper.SocialResultCode.NOT_LOGGED_IN);
			}
		}

		/// <summary>
		/// score is forwarded as-is to the native change call. Logged-out calls get NOT_LOGGED_IN.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "string achievementId, int score, Action<SocialResultCode> callback")]
		public void GameServiceChangeAchievement(string achievementId, int score, Action<LoopWrapper.SocialResultCode> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServiceChangeAchievement");
			this.gameServiceChangeAchievementResultHandler = callback;
			if (this.IsGameServiceLoggedIn())
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialChangeAchievement(this._supportedSNS, achievementId, score);
			}
			else
			{
				this.gameServiceChangeAchievementResultHandler(LoopWrapper.SocialResultCode.NOT_LOGGED_IN);
			}
		}

		/// <summary>
		/// Only GameCenter can reset achievements. Example: with the GameAPI value set in
		/// Start_Social, the callback gets FAILED synchronously and nothing is sent to the native
		/// side.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode> callback")]
		public void GameServiceResetAchievements(Action<LoopWrapper.SocialResultCode> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServiceResetAchievements");
			this.gameServiceResetAchievementsResultHandler = callback;
			if (this._supportedSNS == telteno.SNS.GameCenter)
			{
				if (this.IsGameServiceLoggedIn())
				{
					OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialResetAchievements(this._supportedSNS);
				}
				else
				{
					this.gameServiceResetAchievementsResultHandler(LoopWrapper.SocialResultCode.NOT_LOGGED_IN);
				}
			}
			else
			{
				this.gameServiceResetAchievementsResultHandler(LoopWrapper.SocialResultCode.FAILED);
			}
		}

		/// <summary>
		/// Showing achievements goes through the native get-all call. On GameAPI a logged-out
		/// request is recorded as GET_ALL_ACHIEVEMENTS and a login is started.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode> callback")]
		public void GameServiceShowAllAchievements(Action<LoopWrapper.SocialResultCode> callback)
		{
			Utility.Log("[LoopFramework.SocialHelper] GameServiceShowAllAchievements");
			this.gameServiceShowAllAchievementsResultHandler = callback;
			if (this.IsGameServiceLoggedIn())
			{
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialGetAllAchievements(this._supportedSNS);
			}
			else if (this._supportedSNS == telteno.SNS.GameAPI)
			{
				var event_ = new LoopWrapper.SocialEvent();
				event_.RequestType = LoopWrapper.SocialRequestType.GET_ALL_ACHIEVEMENTS;
				this._pendingRequest = event_;
				OnlineLibs.SocialLib.GLSocialManager.TELTENO_GLSocialLogin(this._supportedSNS);
			}
			else
			{
				this.gameServiceShowAllAchievementsResultHandler(LoopWrapper.SocialResultCode.NOT_LOGGED_IN);
			}
		}

		/// <summary>
		/// Static and marked MonoPInvokeCallback so native code can call it under AOT. It does not
		/// call facebookLoginStatusHandler or update isFacebookLoggedIn itself. It records the
		/// result as a Facebook LOGIN_STATUS_CHANGED event carrying "connected" and "errorMsg", and
		/// queues it on the singleton.
		/// </summary>
		[MonoPInvokeCallback(typeof(OnlineLibs.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged))]
		private static void OnFacebookLoginChanged(bool isLoggedIn, string errMessage)
		{
			var event_ = new LoopWrapper.SocialEvent();
			event_.SNSType = telteno.SNS.Facebook;
			event_.ResultType = LoopWrapper.SocialResultType.LOGIN_STATUS_CHANGED;
			event_.AddBoolData("connected", isLoggedIn);
			event_.AddStringData("errorMsg", errMessage);
			Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(event_);
		}
	}
}
