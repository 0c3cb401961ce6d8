/*
 * Bridges social login, sharing, achievements and leaderboards to a native library for the Fb,
 * GameCenter and GameAPI variants. Request externs such as TELTENO_GLSocialUserId return nothing,
 * so their results can reach managed code only through callbacks whose function pointers were
 * registered beforehand. Each Register* wrapper turns a managed delegate into such a pointer with
 * Marshal.GetFunctionPointerForDelegate and passes it to the matching native registration. That
 * pointer does not keep the delegate alive, so callers must hold every registered delegate in a
 * long-lived reference for as long as native code may invoke it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OnlineLibs.SocialLib
{
	public class GLSocialManager {

		/// <summary>
		/// Shared by the Fb, GameCenter and GameAPI login-changed wrappers, so one handler can be
		/// registered for all three.
		/// </summary>
		public delegate void CallbackDelegate_SNSLoginChanged(bool connected, string errorMsg);

		/// <summary>
		/// Taken only by RegisterFbPostResultCallback; success and errorMsg come straight from
		/// native code.
		/// </summary>
		public delegate void CallbackDelegate_FbPostResult(bool success, string errorMsg);

		/// <summary>
		/// userId and errorMsg arrive as marshalled strings beside the flag; the same type serves
		/// all three user-id wrappers.
		/// </summary>
		public delegate void CallbackDelegate_SNSUserIdResult(bool success, string userId, string errorMsg);

		/// <summary>
		/// Carries only the token string, with no success flag or error text to check.
		/// </summary>
		public delegate void CallbackDelegate_SNSAccessTokenResult(string accessToken);

		/// <summary>
		/// Shared across the three user-name wrappers, like the user-id type.
		/// </summary>
		public delegate void CallbackDelegate_SNSUserNameResult(bool success, string userName, string errorMsg);

		/// <summary>
		/// Taken by RegisterFbUserAvatarResultCallback; avatarUrl is a string, not image data.
		/// </summary>
		public delegate void CallbackDelegate_SNSUserAvatarResult(bool success, string avatarUrl, string errorMsg);

		/// <summary>
		/// The achievement and leaderboard result types below carry only a success flag and no id,
		/// so a handler cannot tell two requests apart from its arguments.
		/// </summary>
		public delegate void CallbackDelegate_GetAllAchievementsResult(bool success);

		public delegate void CallbackDelegate_PostAchievementResult(bool success);

		public delegate void CallbackDelegate_ChangeAchievementResult(bool success);

		public delegate void CallbackDelegate_ResetAchievementsResult(bool success);

		public delegate void CallbackDelegate_ShowLeaderboardByIdResult (bool success);

		public delegate void CallbackDelegate_PostLeaderboardScoreResult (bool success);

		/// <summary>
		/// No wrapper here takes this type; convert it with Marshal.GetFunctionPointerForDelegate
		/// and pass the pointer to TELTENO_RegisterFbLoginGaiaResultCallback directly.
		/// </summary>
		public delegate void CallbackDelegate_FacebookLoginGaiaResult(bool success);

		/// <summary>
		/// sns selects the service the call targets. Like every void request below, its outcome is
		/// visible only through a registered callback.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialLogin(telteno.SNS sns);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialLogout(telteno.SNS sns);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialAccessToken(telteno.SNS sns);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialUserId(telteno.SNS sns);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialUserName(telteno.SNS sns);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialUserAvatar(telteno.SNS sns);

		/// <summary>
		/// The four int arguments are passed through unchanged and interpreted by native code, so
		/// their ranges are not checked here.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialFbShowLikeButton(string objectID,
			int hPos, int vPos, int style, int auxPosition);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialFbHideLikeButton ();

		/// <summary>
		/// By default a bool return is marshalled as a 4-byte Win32 BOOL, so the native side must
		/// return a 32-bit value; the same applies to the bool arguments in this class.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern bool TELTENO_GLSocialFbIsLikeButtonVisible();

		/// <summary>
		/// Answers synchronously, unlike the void requests, so it can be polled without a callback.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern bool TELTENO_GLSocialIsLoggedIn(telteno.SNS sns);

		/// <summary>
		/// All seven arguments are strings in fixed positions, so swapping two still compiles but
		/// sends the wrong values.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialFbShare(string msg, string link,
			string title, string picture, string description, string actionLabel, string gameName);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialPostAchievement(telteno.SNS sns, string achievementId);

		/// <summary>
		/// score is a 32-bit int, so values beyond int.MaxValue cannot be sent.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialChangeAchievement(telteno.SNS sns, string achievementId, int score);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialResetAchievements(telteno.SNS sns);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialGetAllAchievements(telteno.SNS sns);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialShowLeaderboardById(telteno.SNS sns, string leaderboardId);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialPostLeaderboardScore(telteno.SNS sns, string leaderboardId, int score);

		/// <summary>
		/// Internal: code outside this assembly registers through RegisterFbLoginChangedCallback
		/// instead.
		/// </summary>
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterFbLoginChangedCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		public static extern void TELTENO_RegisterFbLoginGaiaResultCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterFbPostResultCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterFbUserIdResultCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterFbAccessTokenResultCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterFbUserNameResultCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterFbUserAvatarResultCallback(IntPtr fp);

		/// <summary>
		/// The RegisterGameCenter* wrappers below call these GC registrations.
		/// </summary>
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCLoginChangedCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCPostResultCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCUserIdResultCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCAccessTokenResultCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCUserNameResultCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCGetAllAchievementsCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCPostAchievementCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCChangeAchievementCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCResetAchievementsCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCShowLeaderboardByIdCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGCPostLeaderboardScoreCallback(IntPtr fp);

		/// <summary>
		/// The GameAPI registrations mirror the GC set and add a user-avatar registration.
		/// </summary>
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPILoginChangedCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIPostResultCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIUserIdResultCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIAccessTokenResultCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIUserNameResultCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIUserAvatarResultCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIGetAllAchievementsCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIPostAchievementCallback(IntPtr fp);
		
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIChangeAchievementCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIResetAchievementsCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIShowLeaderboardByIdCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGameAPIPostLeaderboardScoreCallback(IntPtr fp);

		/// <summary>
		/// No delegate type for this registration is declared in this class.
		/// </summary>
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterGetGamerIdCallback(IntPtr fp);
		
		// FACEBOOK
		
		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_GetFacebookUserIDBufferSize();
		
		/// <summary>
		/// Pass the value of TELTENO_GetFacebookUserIDBufferSize() as bufferSize, and give userID
		/// at least that capacity before this call.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_GetFacebookUserID(StringBuilder userID, int bufferSize);

		// GCC

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GLSocialGetLeaderboards(telteno.SNS sns);


		/// <summary>
		/// Every Register* wrapper follows this shape: convert deleg to a native function pointer
		/// and hand it to the matching extern. A null deleg makes GetFunctionPointerForDelegate
		/// throw ArgumentNullException before native code is reached.
		/// </summary>
		public static void RegisterFbLoginChangedCallback(CallbackDelegate_SNSLoginChanged deleg){
			TELTENO_RegisterFbLoginChangedCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );
		}

		/// <summary>
		/// A lambda passed inline has no other reference once this returns, so store it in a field
		/// first; otherwise the collector may free it while native code still holds the pointer.
		/// </summary>
		public static void RegisterFbPostResultCallback(CallbackDelegate_FbPostResult deleg){
			TELTENO_RegisterFbPostResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );
		}

		/// <summary>
		/// Registering the same handler here and in the GameCenter and GameAPI variants lets one
		/// method receive user ids from all three.
		/// </summary>
		public static void RegisterFbUserIdResultCallback(CallbackDelegate_SNSUserIdResult deleg){
			TELTENO_RegisterFbUserIdResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}

		/// <summary>
		/// Each call creates a pointer for the delegate it is given; registering a different
		/// delegate later leaves the earlier one free to be collected if nothing else holds it.
		/// </summary>
		public static void RegisterFbAccessTokenResultCallback(CallbackDelegate_SNSAccessTokenResult deleg){
			TELTENO_RegisterFbAccessTokenResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}

		public static void RegisterFbUserNameResultCallback(CallbackDelegate_SNSUserNameResult deleg){
			TELTENO_RegisterFbUserNameResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}

		public static void RegisterFbUserAvatarResultCallback(CallbackDelegate_SNSUserAvatarResult deleg){
			TELTENO_RegisterFbUserAvatarResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}

		/// <summary>
		/// Calls TELTENO_RegisterGCLoginChangedCallback; the GameCenter wrappers differ from the Fb
		/// ones only in which extern they call.
		/// </summary>
		public static void RegisterGameCenterLoginChangedCallback(CallbackDelegate_SNSLoginChanged deleg){
			TELTENO_RegisterGCLoginChangedCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );
		}

		public static void RegisterGameCenterUserIdResultCallback(CallbackDelegate_SNSUserIdResult deleg){
			TELTENO_RegisterGCUserIdResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}

		public static void RegisterGameCenterAccessTokenResultCallback(CallbackDelegate_SNSAccessTokenResult deleg){
			TELTENO_RegisterGCAccessTokenResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}

		/// <summary>
		/// No GC avatar registration is declared, so GameCenter gets no avatar callback after this
		/// user-name one.
		/// </summary>
		public static void RegisterGameCenterUserNameResultCallback(CallbackDelegate_SNSUserNameResult deleg){
			TELTENO_RegisterGCUserNameResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}

		public static void RegisterGameCenterGetAllAchievementsCallback(CallbackDelegate_GetAllAchievementsResult deleg){
			TELTENO_RegisterGCGetAllAchievementsCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		/// <summary>
		/// Change and post use distinct delegate types with identical signatures, so one method
		/// group fits either, but an instance of one type cannot be passed as the other.
		/// </summary>
		public static void RegisterGameCenterChangeAchievementCallback(CallbackDelegate_ChangeAchievementResult deleg){
			TELTENO_RegisterGCChangeAchievementCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameCenterPostAchievementCallback(CallbackDelegate_PostAchievementResult deleg){
			TELTENO_RegisterGCPostAchievementCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameCenterResetAchievementsCallback(CallbackDelegate_ResetAchievementsResult deleg){
			TELTENO_RegisterGCResetAchievementsCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		/// <summary>
		/// Reports only whether showing by id succeeded; the leaderboard id is not passed back.
		/// </summary>
		public static void RegisterGameCenterShowLeaderboardByIdCallback(CallbackDelegate_ShowLeaderboardByIdResult deleg){
			TELTENO_RegisterGCShowLeaderboardByIdCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameCenterPostLeaderboardScoreCallback(CallbackDelegate_PostLeaderboardScoreResult deleg){
			TELTENO_RegisterGCPostLeaderboardScoreCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}

		/// <summary>
		/// The GameAPI wrappers mirror the GameCenter ones and call the TELTENO_RegisterGameAPI*
		/// externs.
		/// </summary>
		public static void RegisterGameAPILoginChangedCallback(CallbackDelegate_SNSLoginChanged deleg){
			TELTENO_RegisterGameAPILoginChangedCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );
		}

		public static void RegisterGameAPIUserIdResultCallback(CallbackDelegate_SNSUserIdResult deleg){
			TELTENO_RegisterGameAPIUserIdResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameAPIAccessTokenResultCallback(CallbackDelegate_SNSAccessTokenResult deleg){
			TELTENO_RegisterGameAPIAccessTokenResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameAPIUserNameResultCallback(CallbackDelegate_SNSUserNameResult deleg){
			TELTENO_RegisterGameAPIUserNameResultCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameAPIGetAllAchievementsCallback(CallbackDelegate_GetAllAchievementsResult deleg){
			TELTENO_RegisterGameAPIGetAllAchievementsCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameAPIChangeAchievementCallback(CallbackDelegate_ChangeAchievementResult deleg){
			TELTENO_RegisterGameAPIChangeAchievementCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameAPIPostAchievementCallback(CallbackDelegate_PostAchievementResult deleg){
			TELTENO_RegisterGameAPIPostAchievementCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		/// <summary>
		/// Like the other achievement results, reset reports one flag for the whole operation.
		/// </summary>
		public static void RegisterGameAPIResetAchievementsCallback(CallbackDelegate_ResetAchievementsResult deleg){
			TELTENO_RegisterGameAPIResetAchievementsCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameAPIShowLeaderboardByIdCallback(CallbackDelegate_ShowLeaderboardByIdResult deleg){
			TELTENO_RegisterGameAPIShowLeaderboardByIdCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
		
		public static void RegisterGameAPIPostLeaderboardScoreCallback(CallbackDelegate_PostLeaderboardScoreResult deleg){
			TELTENO_RegisterGameAPIPostLeaderboardScoreCallback( Marshal.GetFunctionPointerForDelegate( deleg ) );		
		}
	}
}
