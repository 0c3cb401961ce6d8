/*
 * Holds item lists parsed from JSON: OfflineItemsData.CreateFromJSON expects {"items":[...]} and
 * fills OfflineItem, OfflinePrice and OfflineBundleItem by public field name.
 */
using System;
using UnityEngine;


namespace OnlineLibs.offlineitems
{
	[Serializable]
	public class OfflineItemsData
	{
		public OfflineItem[] items;
		
		public static OfflineItemsData CreateFromJSON (string json)
		{	
			return JsonUtility.FromJson<OfflineItemsData> (json);
		}
	}
	
	[Serializable]
	public class OfflineItem
	{
		public string name;
		public OfflinePrice[] prices;
		public string _id;
		public int amount;
		public int replaced_amount;
		public OfflineBundleItem[] bundle;
	}
	
	[Serializable]
	public class OfflinePrice
	{
		public string currency;
		/// <summary>
		/// An int, unlike BillingMethod.price, so only whole-number prices are held.
		/// </summary>
		public int price;
		public int replaced_price; 
	}
	
	[Serializable]
	public class OfflineBundleItem{
		public string item;
		public int replaced_quantity;
		public int quantity;
	}
}
