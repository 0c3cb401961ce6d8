/*
 * Connects Unity game code to the native library named by dllname. C# callbacks are kept in static
 * fields, and Start turns them into function pointers, hands them to the library, and then
 * initializes it with the configuration serialized to JSON. After Start, Update passes on the real
 * elapsed time in milliseconds, and the pause, resume and quit hooks pass on Unity lifecycle
 * events. Callers store their delegates through the Register methods before Start, because Start
 * reads the fields only once and logs a warning for each one still null. The native side calls
 * back into ReadStreamingAsset and GetPartialIAPSignature, which hand it memory allocated with
 * Marshal.AllocHGlobal.
 */
using LoopFramework;
using AOT;
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using OnlineLibs;

namespace OnlineLibs
{
	/// <summary>
	/// Every member is static, so the bridge works the same whether or not an instance of this
	/// MonoBehaviour exists in a scene.
	/// </summary>
	public class OnlineLibsCBridge : MonoBehaviour 
	{
		public const string dllname = "OnlineLibsCBridge";
		/// <summary>
		/// Start uses this config twice: it copies it into s_config and serializes it as the
		/// creation settings for TELTENO_OnInit.
		/// </summary>
		public static GameConfig androidConfig;
		public static GameConfig iOSConfig;
		public static GameConfig win32Config = null;
		/// <summary>
		/// GetPartialIAPSignature reads this field, so it must be set before the native side asks
		/// for a signature; Start sets it as its first step.
		/// </summary>
		public static GameConfig s_config;
		/// <summary>
		/// Holds the Time.realtimeSinceStartup value from the previous Update call. It starts at 0,
		/// so the first delta covers the whole time since startup.
		/// </summary>
		private static double m_timestamp;
		


		//All Call backs as static
		private static OnlineLibs.IAP.IAPManager.CallbackDelegate_TransactionCompleted s_transactionCompletedCallback;
		/// <summary>
		/// Marshal.GetFunctionPointerForDelegate does not keep a delegate alive. Keeping each
		/// delegate in a static field keeps it reachable while native code holds its pointer.
		/// </summary>
		private static CRM.CallbackDelegate_TriggerPointcut s_triggerPointcutCallback;
		private static CRM.CallbackDelegate_ConfigRefreshed s_crmConfigRefreshedCallback;
		private static Gaia.CallbackDelegate_GaiaInit s_gaiaInitCallback;
		private static Gaia.CallbackDelegate_ListDatacenters s_gaiaListDatacentersCallback;
		private static OnlineLibsCBridge.CallbackDelegate_Log s_logCallback;
		private static OnlineLibsCBridge.CallbackDelegate_ReadStreamingAsset s_readStreamingAssetCallback;
		private static OnlineLibsCBridge.CallbackDelegate_GetIAPSignature s_getIapSignature;
		private static OnlineLibsCBridge.CallbackDelegate_BridgeInit s_bridgeInitCallback;
		private static OnlineLibsCBridge.CallbackDelegate_UserMusicStatusChanged s_userMusicStatusChangedCallback;

		public delegate void CallbackDelegate_BridgeInit();
		/// <summary>
		/// The long carries either an unmanaged address (index 1) or a plain value (indexes 2 and
		/// 3), depending on the index.
		/// </summary>
		private delegate long CallbackDelegate_GetIAPSignature(int index);
		public delegate void CallbackDelegate_Log([MarshalAs(UnmanagedType.LPStr)] string msg);
		/// <summary>
		/// Returns an unmanaged buffer, and the byte count comes back through the ref parameter.
		/// </summary>
		public delegate IntPtr CallbackDelegate_ReadStreamingAsset([MarshalAs(UnmanagedType.LPStr)] string filename, ref int data);
		public delegate void CallbackDelegate_UserMusicStatusChanged(bool isPlaying);
		
		
		//the function the bridge call to init the DLL and DO NOT call it agin.
		[DllImport(dllname)]
		public static extern void TELTENO_OnInit(IntPtr fp, [MarshalAs(UnmanagedType.LPStr)]string creationSettings);
		
		//the function the bridge call to call the dll onUpdate interface and DO NOT call it agin.
		[DllImport(dllname)]
		public static extern void TELTENO_OnUpdate(uint dt);
		
		//pause/resume/Destory
		[DllImport(dllname)]
		private static extern void TELTENO_OnPause();
		[DllImport(dllname)]
		private static extern void TELTENO_OnResume();
		[DllImport(dllname)]
		public static extern void TELTENO_OnDestroy();
		[DllImport(dllname)]
		public static extern void TELTENO_InitializeBridge();
		[DllImport(dllname)]
		public static extern int TELTENO_GetStatus();
		
		//log callback
		[DllImport (dllname, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterLogCallback(IntPtr fp);
		
		//console log in mac:
		[DllImport (dllname, CallingConvention = CallingConvention.Cdecl)]
		public static extern void TELTENO_EnableConsoleLogs();
		
		//streamingAsset callback
		[DllImport (dllname, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterReadStreamingAssetCallback(IntPtr fp);

		//WP8.Android: for special language needs to call this function. pass the iso code into it.
		[DllImport (dllname)]
		public static extern void TELTENO_SetGameLanguage([MarshalAs(UnmanagedType.LPStr)]string isoCode);
		
		[DllImport(dllname)]
		public static extern void TELTENO_ShowCannotGoBack();

		//User Music Opition.
		[DllImport (dllname, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool TELTENO_IsUserMusicIsPlaying();

		// Runtime permission request & check API
		[DllImport(dllname)]
		public static extern bool TELTENO_RequestStoragePermission();
		[DllImport(dllname)]
		public static extern bool TELTENO_IsStoragePermissionEnabled();
		[DllImport(dllname)]
		public static extern bool TELTENO_RequestMicrophonePermission();
		[DllImport(dllname)]
		public static extern bool TELTENO_IsMicrophonePermissionEnabled();
		
		//Can android device can show google play rate screen.
		[DllImport(dllname)]
		public static extern bool TELTENO_CanUseSystemRateGameFunction();

		//register User Music Status Changed Callback
		[DllImport (dllname,CallingConvention = CallingConvention.Cdecl)]
		public static extern void TELTENO_RegisterUserMusicStatusChanged(IntPtr fp);

		//Share image in mobile and others
		[DllImport (dllname,CallingConvention = CallingConvention.Cdecl)]
		public static extern void TELTENO_NativeShare(string body, string subject, string url, string filePath, string mimeType, bool chooser, string chooserText);

		//Ixtarex Shop API:
		[DllImport(dllname)]
		public static extern int TELTENO_GetIxtarexShopDownloadLinkBufferSize(bool isBeta);

		[DllImport(dllname)]
		public static extern void TELTENO_GetIxtarexShopDownloadLink(StringBuilder link, int bufferSize, bool isBeta);

		//Set AbsoluteDataPath: For Mac openBrowser Resume OnlineLibsUnity Data.
		[DllImport (dllname)]
		public static extern void TELTENO_SetApplicationDataPath(string path);
		
		/// <summary>
		/// All bits of flag must be set in the status. For example, status 6 (binary 110) with flag
		/// 4 gives true, and with flag 5 (binary 101) gives false.
		/// </summary>
		public static bool CheckBridgeFlag(BridgeStatus flag)
		{
			int status = TELTENO_GetStatus();
			return (status & (int)flag) == (int)flag;
		}
		
		
		//Initialize
		#region initialize
		public static void SetGameConfig(GameConfig config)
		{
			s_config = config;
		}

		[MonoPInvokeCallback(typeof(CallbackDelegate_GetIAPSignature))]
		private static long GetPartialIAPSignature(int index)
		{
			// Index 1 copies the ASCII bytes of iapSignature1 into a new unmanaged block and
			// returns its address. Indexes 2 and 3 return config values directly, and any other
			// index returns 0. The block is not released here; the native caller receives it.
			switch (index) {
			case 1:
				byte[] arr = System.Text.Encoding.ASCII.GetBytes(s_config.iapSignature1);
				IntPtr ptr = Marshal.AllocHGlobal(arr.Length);
				Marshal.Copy(arr, 0, ptr, arr.Length);
				return (long)ptr;
			case 2:
				return s_config.iapSignature2;
			case 3:
				return s_config.iapSignature3;
			}
			return 0;
		}

		[MonoPInvokeCallback(typeof(CallbackDelegate_ReadStreamingAsset))]
		private static IntPtr ReadStreamingAsset([MarshalAs(UnmanagedType.LPStr)] string fileName, ref int data)
		{
			// The file name is appended with a forward slash, so it may itself contain subfolders.
			string filePath = Application.streamingAssetsPath + "/" + fileName;
			
			// A missing file is only logged. The read below still runs and ends in the error
			// branch if it fails.
			if(!System.IO.File.Exists(filePath))
			{
				Debug.Log(filePath + " not found");
			}
			
			WWW data_www = new WWW(filePath);
			// This loop spins the calling thread until the read finishes, which lets the method
			// return its result synchronously to native code.
			while(!data_www.isDone){}
			
			if(!string.IsNullOrEmpty(data_www.error))
			{
				Debug.Log("---------------" + data_www.error);
				// On error the method returns a null pointer and leaves data unchanged, so the
				// native side must check the pointer before using the length.
				return new IntPtr(0);
			}
			
			byte[] arr = data_www.bytes;
			// Marshal.SizeOf(byte) is 1, so size equals the byte count. A 2048-byte file allocates
			// 2048 bytes.
			var size = Marshal.SizeOf(typeof(byte)) * arr.Length;
			
			var ptr = Marshal.AllocHGlobal(size);
			Marshal.Copy(arr, 0, ptr, arr.Length);
			
			// The byte count goes back through the ref parameter because the returned pointer
			// carries no length.
			data = arr.Length;
			
			return ptr;
		}
		#endregion

		//HELPER functions
		#region Helper
		public static void RegisterLogCallback(CallbackDelegate_Log deleg)
		{
			// Each public Register method only stores the delegate. The native library receives it
			// only when Start passes it on, so these must be called before Start.
			s_logCallback = deleg;
		}

		public static void RegisterBridgeInitCallback(CallbackDelegate_BridgeInit deleg)
		{
			s_bridgeInitCallback = deleg;
		}
		
		public static void RegisterTransactionCompletedCallback(OnlineLibs.IAP.IAPManager.CallbackDelegate_TransactionCompleted deleg)
		{
			s_transactionCompletedCallback = deleg;
		}
		
		public static void RegisterTriggerPointcutCallback(CRM.CallbackDelegate_TriggerPointcut deleg)
		{
			s_triggerPointcutCallback = deleg;
		}
		
		public static void RegisterCrmConfigRefreshedCallback(CRM.CallbackDelegate_ConfigRefreshed deleg)
		{
			s_crmConfigRefreshedCallback = deleg;
		}
		
		public static void RegisterGaiaInitCallback(Gaia.CallbackDelegate_GaiaInit deleg)
		{
			s_gaiaInitCallback = deleg;
		}
		
		public static void RegisterGaiaListDatacentersCallback(Gaia.CallbackDelegate_ListDatacenters deleg)
		{
			s_gaiaListDatacentersCallback = deleg;
		}
		
		/// <summary>
		/// This method and RegisterReadStreamingAssetCallback are private because Start supplies
		/// their delegates itself.
		/// </summary>
		private static void RegisterGetIAPSignatureCallback(CallbackDelegate_GetIAPSignature deleg)
		{
			s_getIapSignature = deleg;
		}
		
		private static void RegisterReadStreamingAssetCallback(CallbackDelegate_ReadStreamingAsset deleg)
		{
			s_readStreamingAssetCallback = deleg;
		}

		public static void RegisterUserMusicStatusChangedCallback(CallbackDelegate_UserMusicStatusChanged deleg)
		{
			s_userMusicStatusChangedCallback = deleg;
		}
		#endregion

		//Lifecycle
		#region lifecycle
		public static void Start()
		{
			// The config is taken from androidConfig whatever the platform, and the same object is
			// serialized for TELTENO_OnInit further down.
			SetGameConfig(androidConfig);
			LoopFramework.Utility.Log("OnlineLibsCBridge::Start()");

			if(s_logCallback != null)
			{
				TELTENO_RegisterLogCallback(Marshal.GetFunctionPointerForDelegate(s_logCallback));
			}
			else
			{
				LoopFramework.Utility.Log("TELTENO C# Warning: log callback not registered");
			}

			// Console logs are turned on every time, whether or not a log callback was registered.
			TELTENO_EnableConsoleLogs();

			if(s_transactionCompletedCallback != null)
			{
				OnlineLibs.IAP.IAPManager.TELTENO_RegisterTransactionCompletedCallback(Marshal.GetFunctionPointerForDelegate(s_transactionCompletedCallback));
			}
			else
			{
				LoopFramework.Utility.Log("TELTENO C# Warning: iap transaction completed callback not registered");
			}

			if(s_triggerPointcutCallback != null)
			{
				CRM.TELTENO_RegisterTiggerPointcutCallback(Marshal.GetFunctionPointerForDelegate(s_triggerPointcutCallback));
			}
			else
			{
				LoopFramework.Utility.Log("TELTENO C# Warning: trigger pointcut callback not registered");
			}

			if(s_crmConfigRefreshedCallback != null)
			{
				CRM.TELTENO_RegisterConfigRefreshedCallback(Marshal.GetFunctionPointerForDelegate(s_crmConfigRefreshedCallback));
			}
			else
			{
				LoopFramework.Utility.Log("TELTENO C# Warning: crm refresh callback not registered");
			}

			if(s_gaiaInitCallback != null)
			{
				Gaia.TELTENO_RegisterGaiaInitCallback(Marshal.GetFunctionPointerForDelegate(s_gaiaInitCallback));
			}
			else
			{
				LoopFramework.Utility.Log("TELTENO C# Warning: gaia init callback not registered");
			}

			if(s_gaiaListDatacentersCallback != null)
			{
				Gaia.TELTENO_RegisterGaiaListDatacentersCallback(Marshal.GetFunctionPointerForDelegate(s_gaiaListDatacentersCallback));
			}
			else
			{
				Debug.Log("TELTENO C# Warning: gaia list datacenters callback not registered 1");
			}

			if(s_userMusicStatusChangedCallback != null)
			{
				TELTENO_RegisterUserMusicStatusChanged(Marshal.GetFunctionPointerForDelegate(s_userMusicStatusChangedCallback));
			}
			else
			{
				Debug.Log("TELTENO C# Warning: User Music Status Changed callback not registered");
			}

			// The ads classes register their own native callbacks here, before the library is
			// initialized.
			GLAds.RegisterCallbacks();
			AdsManager.RegisterCallbacks();

			// The streaming-asset and signature callbacks are registered before TELTENO_OnInit, so
			// native code can already use them while it initializes.
			RegisterReadStreamingAssetCallback(new CallbackDelegate_ReadStreamingAsset(ReadStreamingAsset));
			TELTENO_RegisterReadStreamingAssetCallback(Marshal.GetFunctionPointerForDelegate(s_readStreamingAssetCallback));

			RegisterGetIAPSignatureCallback(new CallbackDelegate_GetIAPSignature(GetPartialIAPSignature));
			OnlineLibs.IAP.IAPManager.TELTENO_RegisterGetSignatureCallback(Marshal.GetFunctionPointerForDelegate(s_getIapSignature));

			// If s_bridgeInitCallback is still null, Marshal.GetFunctionPointerForDelegate throws
			// ArgumentNullException, so RegisterBridgeInitCallback must be called before Start.
			string creationSettings = JsonUtility.ToJson(androidConfig);
			// Per the comment on the import, TELTENO_OnInit must be called only once, so Start must
			// not run twice.
			TELTENO_OnInit(Marshal.GetFunctionPointerForDelegate(s_bridgeInitCallback), creationSettings);

			// The data path is set after TELTENO_OnInit, once the library exists.
			TELTENO_SetApplicationDataPath(Application.dataPath);

			// Sets the ads language to "en" after initialization, overriding nothing set earlier
			// in this method.
			GLAds.SetGameLanguage("en");
		}

		/// <summary>
		/// The native delta comes from the real-time clock, not from dtSec. For example, a previous
		/// value of 10.000 and a current value of 10.0167 give 16.7 ms, which the uint cast
		/// truncates to 16.
		/// </summary>
		public static void Update(float dtSec)
		{
			double lastTimestamp = m_timestamp;
			m_timestamp = Time.realtimeSinceStartup;
			double elapsedMs = (m_timestamp - lastTimestamp) * 1000d;
			TELTENO_OnUpdate((uint)elapsedMs);
		}

		public static void OnApplicationQuit()
		{
			Debug.Log("TELTENO::OnQuit");
			// The library is paused before it is destroyed, the same sequence it sees when the app
			// goes to the background.
			TELTENO_OnPause();
			TELTENO_OnDestroy();
			LoopFramework.Utility.Log("Application ending after " + Time.time + " seconds");
		}

		public static void OnApplicationPause(bool pauseStatus)
		{
			LoopFramework.Utility.Log("[OnlineLibsCBridge] OnApplicationPause pauseStatus = " + pauseStatus);
			// Unity passes true when the app loses focus and false when it returns, which map to
			// the native pause and resume calls.
			if(pauseStatus)
			{
				TELTENO_OnPause();
			}
			else
			{
				TELTENO_OnResume();
			}
		}

		/// <summary>
		/// Passing IntPtr.Zero to each native registration clears the pointers held on the native
		/// side, including the social login and post callbacks that other classes register.
		/// </summary>
		private static void UnRegisterAllCallback()
		{
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbLoginChangedCallback(IntPtr.Zero);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbPostResultCallback(IntPtr.Zero);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbAccessTokenResultCallback(IntPtr.Zero);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbUserAvatarResultCallback(IntPtr.Zero);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbUserIdResultCallback(IntPtr.Zero);
			OnlineLibs.SocialLib.GLSocialManager.TELTENO_RegisterFbUserNameResultCallback(IntPtr.Zero);
			TELTENO_RegisterReadStreamingAssetCallback(IntPtr.Zero);
			OnlineLibs.IAP.IAPManager.TELTENO_RegisterTransactionCompletedCallback(IntPtr.Zero);
			OnlineLibs.IAP.IAPManager.TELTENO_RegisterGetSignatureCallback(IntPtr.Zero);
			CRM.TELTENO_RegisterTiggerPointcutCallback(IntPtr.Zero);
			CRM.TELTENO_RegisterConfigRefreshedCallback(IntPtr.Zero);
			Gaia.TELTENO_RegisterGaiaInitCallback(IntPtr.Zero);
			TELTENO_RegisterUserMusicStatusChanged(IntPtr.Zero);
		}
		#endregion
	}
}
