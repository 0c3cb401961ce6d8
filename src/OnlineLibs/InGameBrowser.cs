/*
 * Declares native calls, none of which return a value. Four open fixed pages and take no
 * arguments. Four more take a useExternalBrowser flag that is passed straight through, and one of
 * these also takes a url. Callers therefore get no success signal from any of them.
 */
using System.Runtime.InteropServices;

namespace OnlineLibs
{
	public class InGameBrowser
	{
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_ShowPrivacyPolicy();
		
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_ShowEULA();
		
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_ShowTermsOfUse();
		
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_ShowCustomerCare();
		
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_IGBOpenURL(string url, bool useExternalBrowser);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_ShowGameReview(bool useExternalBrowser);

		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_ShowGameUpdateVersion(bool useExternalBrowser);
		
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_ShowFacebookPage(bool useExternalBrowser);
	}
}
