using UnityEngine;
using System.Runtime.InteropServices;
using System.Text;

namespace OnlineLibs.offlineitems
{
	public class OfflineStore {

		/// <summary>
		/// Call this before TELTENO_GetOfflineStoreData to size the StringBuilder.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_ComputeAndGetOfflineStoreDataSize();

		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_GetOfflineStoreData(StringBuilder sb,int size);
	}
}
