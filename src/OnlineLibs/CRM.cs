using System;
using System.Runtime.InteropServices;

namespace OnlineLibs
{
	/// <summary>
	/// C# face of the native CRM library: server-driven campaigns. Pointcuts are triggered by
	/// location, and the actions a campaign answers with come back through the trigger callback.
	/// </summary>
	public class CRM {

		/// <summary>
		/// Members carry no explicit values, so each one's position is the integer exchanged with
		/// the native library. Keep this order.
		/// </summary>
		public enum ActionType
		{
			CRM_ACTION_POPUP,
			CRM_ACTION_GIFT,
			CRM_ACTION_GIFT_SECURED,
			CRM_ACTION_LAUNCH_URL,
			CRM_ACTION_LAUNCH_STORE_ITEM,
			CRM_ACTION_LOG,
			CRM_ACTION_LOG_NAME,
			CRM_ACTION_LOG_STATS,
			CRM_ACTION_NOTIFICATION_ICON,
			CRM_ACTION_GLADS_BANNER,
			CRM_ACTION_GLADS_INTERSTITIAL,
			CRM_ACTION_GLADS_INCENTIVIZED_VIDEO,
			CRM_ACTION_NATIVE_AD,
			CRM_LISTNER_INITIALIZE_CRM
		}

		public delegate int CallbackDelegate_TriggerPointcut(ActionType actionType, bool result, [MarshalAs(UnmanagedType.LPStr)] string jsondata);
		public delegate void CallbackDelegate_ConfigRefreshed();


		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_RegisterTiggerPointcutCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_RegisterConfigRefreshedCallback(IntPtr fp);

		/// <summary>
		/// Exactly three name/value pairs; unused ones are passed as empty strings.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_CrmTriggerPointcut(string location, string param1Name, string param1Value, string param2Name, string param2Value, string param3Name, string param3Value);

		/// <summary>
		/// The refreshed configs are announced through the config-refreshed callback.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_CrmRefreshConfigs();
	}
}
