using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OnlineLibs
{
	/// <summary>
	/// C# face of the native Gaia online services: federation login and credentials, service and
	/// asset URLs, data centers, leaderboards, the user profile (age, gender), friend import, the
	/// game-campaign config and the new-version status.
	/// </summary>
	public class Gaia {

		/// <summary>
		/// The operation a Gaia event reports. The native library reports INIT through the Gaia init
		/// callback; LIST_DATACENTERS marks the data-center list when it is queued with the Gaia events.
		/// </summary>
		public enum GaiaOperationCode
		{
			INIT = 0,
			LIST_DATACENTERS
		}

		/// <summary>
		/// 0 is success; any other value is a failure code of the native library.
		/// </summary>
		public enum GaiaErrorCode
		{
			SUCCESS = 0
		}

		public delegate void CallbackDelegate_GaiaInit(GaiaOperationCode operationCode, GaiaErrorCode errorCode, [MarshalAs(UnmanagedType.LPStr)] string response);
		/// <summary>
		/// errorCode 0 means config holds the game-campaign config as JSON text.
		/// </summary>
		public delegate void CallbackDelegate_GetConfig(int errorCode, [MarshalAs(UnmanagedType.LPStr)] string config);
		/// <summary>
		/// response is a JSON array of data-center names; the first one is the current one.
		/// </summary>
		public delegate void CallbackDelegate_ListDatacenters(int errorCode, [MarshalAs(UnmanagedType.LPStr)] string response);
		public delegate void CallbackDelegate_GetLeaderboard(int responseCode, [MarshalAs(UnmanagedType.LPStr)] string response);
		public delegate void CallbackDelegate_GetAssetURL(int gaiaResponse, [MarshalAs(UnmanagedType.LPStr)] string response);
		public delegate void CallbackDelegate_ImportFriends(bool success);
		public delegate void CallbackDelegate_SetAge(int errorCode);
		public delegate void CallbackDelegate_SetGender(int errorCode);


		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_RegisterGaiaInitCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_RegisterGaiaListDatacentersCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_RegisterGetCrmConfigCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_RegisterOsirisImportFriendsResultCallback(IntPtr fp);

		/// <summary>
		/// Asks for the game-campaign config; the answer comes through the callback registered with
		/// TELTENO_RegisterGetCrmConfigCallback.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GetCrmConfig();

		/// <summary>
		/// The new-version status: 0 none, 1 optional update, 2 required update.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_GetVersionUpdateStatus();

		/// <summary>
		/// Two-step read: the size (terminating NUL included, 0 when there is none) first, then
		/// the text into a StringBuilder of that capacity.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_GetCredentialBufferSize();

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GetCredential(StringBuilder credential, int bufferSize);

		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_GetAccessTokenBufferSize();

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GetAccessToken(StringBuilder accessToken, int bufferSize);

		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_GetServiceURLBufferSize(string serviceName);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GetServiceURL(string serviceName, StringBuilder url, int bufferSize);

		/// <summary>
		/// The answer comes through callback, a CallbackDelegate_GetAssetURL.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GetAssetURL(string assetName, IntPtr callback);

		/// <summary>
		/// type: 1 top, 2 around me, 3 friends, 4 location. The answer comes through callback, a
		/// CallbackDelegate_GetLeaderboard.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_GetLeaderboard(int type, string name, bool isAscending, int offset, int limit, bool centerAroundUser, int distance, bool includeCurrentUser, IntPtr callback);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_SetUserAge(uint age, bool sendToServer, IntPtr callback);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_SetUserGender(uint gender, bool sendToServer, IntPtr callback);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_OsirisImportFriends(string accessToken);
	}
}
