/*
 * Declares native entry points for purchases and purchase data, and the serializable classes that
 * JSON item lists are parsed into. Text comes back in two steps: first a size call, then a copy
 * into a StringBuilder that the caller creates with at least that capacity. Separately,
 * ItemsData.CreateFromJSON builds Item, BundleItem and BillingMethod objects from JSON, matching
 * keys to field names.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using UnityEngine;

namespace OnlineLibs.IAP
{
	public class IAPManager {

		/// <summary>
		/// items arrives as a narrow C string, which the marshaller converts to a .NET string;
		/// result is a plain int code.
		/// </summary>
		public delegate void CallbackDelegate_TransactionCompleted([MarshalAs(UnmanagedType.LPStr)] string items,int result);


		/// <summary>
		/// Pass a pointer from Marshal.GetFunctionPointerForDelegate and keep the delegate
		/// referenced, because the pointer alone does not stop the delegate from being collected.
		/// </summary>
		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void TELTENO_RegisterTransactionCompletedCallback(IntPtr fp);

		[DllImport ("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr TELTENO_RegisterGetSignatureCallback(IntPtr fp);

		/// <summary>
		/// Compute the size for a path first, then call TELTENO_GetSeshatField with a StringBuilder of
		/// at least that capacity.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_ComputeAndGetSeshatFieldSize(string path);

		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_GetSeshatField(string path,StringBuilder sb,int size);

		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_ComputeAndGetIAPDataSize();

		/// <summary>
		/// Two-step read: TELTENO_ComputeAndGetIAPDataSize gives the length, then this copies the data
		/// into sb limited by size.
		/// </summary>
		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_GetIAPData(StringBuilder sb,int size);

		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_IAPBuy(string id);

		[DllImport ("OnlineLibsCBridge")]
		public static extern int TELTENO_RestorePurchases();

	}




	[Serializable]
	public class ItemsData
	{
		public Item[] items;
		
		/// <summary>
		/// JsonUtility needs a top-level object, so the text must have the form {"items":[...]};
		/// keys with no matching field are ignored.
		/// </summary>
		public static ItemsData CreateFromJSON (string json)
		{	
			return JsonUtility.FromJson<ItemsData> (json);

		}
	}

	/// <summary>
	/// Each public field name is the JSON key it reads, so renaming a field, _id included, silently
	/// drops that value.
	/// </summary>
	[Serializable]
	public class Item
	{
		public BillingMethod[] billing_methods;
		public string _id;
		public int cid;
		public string description;
		public string entry_id;
		public string group;
		public bool hidden;
		public string icon;
		public string item;
		public string locale;
		public string name;
		public int sku;
		public string tier;
		public int quantity;
		public int replaced_quantity;
		public BundleItem[] bundle;
	}

	[Serializable]
	public class BundleItem{
		public string item;
		public int replaced_quantity;
		public int quantity;
	}

	[Serializable]
	public class BillingMethod
	{
		public string content_id;
		public string currency;
		public string currency_symbol;
		public string display_price;
		public string replaced_display_price; 
		public string name;
		/// <summary>
		/// price and replaced_price are doubles here, unlike the int prices in OfflinePrice.
		/// </summary>
		public double price;
		public double replaced_price;
		public string type;
	}
}
