/*
 * Keeps the player's gold, fireflies, unlocked and selected flowers and themes, and pending reward
 * gold in one struct that is stored as JSON. Setup restores the struct from the saved string or,
 * for a new profile, seeds the default unlocks from the gacha shop. It then pays out any reward
 * gold still pending. Changes go through the methods below, which update the struct, notify
 * registered gold and flower listeners, feed run statistics and request the deferred end-of-frame
 * save. ProfileMgr later collects the JSON through GetSaveString.
 */
using System.Collections.Generic;

using UnityEngine;

public class InventoryManager
{
    private struct InventorySave
    {
        public int gold;
        public int firefly;
        public List<string> flowerUnlockedList;
        public List<string> themeUnlockedList;
        public List<string> selectedFlowerList;
        public string selectedTheme;

        /// <summary>
        /// Holds gold parked by PutGoldToRewardBox; PutRewardToInventory adds it to gold, and Setup
        /// also calls that method on load.
        /// </summary>
        public List<int> rewardGoldList;
    }
    private InventoryManager.InventorySave inventorySave;

    public int TotalGold { get { return inventorySave.gold; } private set { } }

    public int TotalFireFies { get { return inventorySave.firefly; } private set { } }

    public List<string> SelectedFlowerList { get { return inventorySave.selectedFlowerList; } }

    public string SelectedTheme { get { return inventorySave.selectedTheme; } }

    public void Setup()
    {
        if (!ParseSaveString())
        {
            inventorySave.gold = 0;
            inventorySave.gold = 0;
            // A fresh profile starts with every default flower selected and the first default
            // theme as the current one, so the default theme list must not be empty.
            GachaShopMgr.Instance.UnlockDefaultItem(out inventorySave.flowerUnlockedList, out inventorySave.themeUnlockedList);
            inventorySave.selectedFlowerList = new List<string>(inventorySave.flowerUnlockedList);
            inventorySave.selectedTheme = inventorySave.themeUnlockedList[0];
            inventorySave.rewardGoldList = new List<int>();
        }

        // Reward gold that was saved but not paid out in an earlier session is credited here.
        if (inventorySave.rewardGoldList.Count > 0)
        {
            PutRewardToInventory();
        }
    }

    public delegate void OnGoldChangeCallback();
    public delegate void OnFireFlyChangeCallback();
    public delegate void OnFlowerChangeCallback();
    public delegate void OnThemeChangeCallback();

    /// <summary>
    /// Multicast delegates that stay null until the first registration, hence the null checks
    /// before each call.
    /// </summary>
    private OnGoldChangeCallback goldChangeHandlers;
    private OnFlowerChangeCallback flowerChangeHandlers;

    /// <summary>
    /// Register for a gold change callback
    /// </summary>
    /// <param name="callback"></param>
    public void RegisterGoldChangeCallback(OnGoldChangeCallback callback)
    {
        goldChangeHandlers += callback;
    }

    /// <summary>
    /// Un register from a gold change callback
    /// </summary>
    /// <param name="callback"></param>
    public void UnRegisterGoldChangeCallback(OnGoldChangeCallback callback)
    {
        goldChangeHandlers -= callback;
    }

    public void RegisterFlowerChangeCallback(OnFlowerChangeCallback callback)
    {
        flowerChangeHandlers += callback;
    }

    public void UnRegisterFlowerChangeCallback(OnFlowerChangeCallback callback)
    {
        flowerChangeHandlers -= callback;
    }

    /// <summary>
    /// Change gold in inventory by a gold value
    /// </summary>
    /// <param name="gold"></param>
    public void PutGoldToInventory(int gold, bool NeedTriggerSFXCollect = true, bool needSave = true)
    {
        // A negative amount lowers gold, but only positive amounts play the collect sound; the
        // amount is recorded as earned either way.
        inventorySave.gold += gold;
        RunRecord.Instance.Add(RecordElement.EARN_BUD, gold);

        if (gold > 0 && NeedTriggerSFXCollect)
            SoundMgr.Instance.PlaySFX_GameObject(SoundDefine.GAMEOBJECT.COLLECT,false);

        // Listeners fire after the new total is stored, so they read the updated TotalGold.
        if (goldChangeHandlers != null)
            goldChangeHandlers();

        if (needSave)
            SaveInventory();
    }

    public void PutGoldToRewardBox(int gold)
    {
        inventorySave.rewardGoldList.Add(gold);
    }

    public void PutRewardToInventory()
    {
        // Each reward is credited without sound, and each credit requests a save; the deferred
        // save turns these requests into one write.
        inventorySave.rewardGoldList.ForEach((reward) =>
        {
            PutGoldToInventory(reward, false);
        });
        inventorySave.rewardGoldList.Clear();
    }

    /// <summary>
    /// Decrease player gold by a gold value
    /// </summary> 
    /// <returns>true if gold in inventory is great than value, otherwise false</returns>
    public bool SpendGold(int gold)
    {
        // Spending exactly the balance is allowed and leaves 0; asking for more than the balance
        // changes nothing and returns false.
        if (gold > inventorySave.gold)
            return false;

        inventorySave.gold -= gold;
        SaveInventory();

        if (goldChangeHandlers != null)
            goldChangeHandlers();

        return true;
    }

    /// <summary>
    /// Increase firefly amount to player inventory
    /// </summary>
    public void PutFirefliesToInventory(int total)
    {
        // Only the firefly count changes: no listener is told, and the run record gets one
        // Increase call whatever the amount.
        inventorySave.firefly += total;
        RunRecord.Instance.Increase(RecordElement.FIREFLYES);
        SaveInventory();
    }

    public List<string> GetFlowerUnlockedList()
    {
        // The live list is returned, not a copy, so callers that change it change the saved
        // inventory.
        return inventorySave.flowerUnlockedList;
    }

    public List<string> GetThemUnlockedList()
    {
        return inventorySave.themeUnlockedList;
    }

    public void UnlockFlower(string id, bool autoSelected = true)
    {
        // An id that is already unlocked returns here with no event, no selection and no save.
        foreach (string flowerId in inventorySave.flowerUnlockedList)
        {
            if (flowerId.Equals(id)) //if that flower id is already unlock then dont need to unlock again
                return;
        }

        inventorySave.flowerUnlockedList.Add(id);
        if (flowerChangeHandlers != null)
            flowerChangeHandlers();

        if (autoSelected)
            inventorySave.selectedFlowerList.Add(id);

        SaveInventory();
        GachaShopMgr.Instance.UpdateStoreList();
        Game.Instance.ThemeMgr.SetFlower(inventorySave.selectedFlowerList);

        // The unlock is recorded by the shop item's rarity; other rarity values are not recorded.
        switch (GachaShopMgr.Instance.GetStoreItemByID(id).rarity)
        {
            case GlobalDefine.Rarity.COMMON:
                RunRecord.Instance.Add(RecordElement.GET_COMMON_FLOWER, 1);
                break;
            case GlobalDefine.Rarity.RARE:
                RunRecord.Instance.Add(RecordElement.GET_RARE_FLOWER, 1);
                break;
            case GlobalDefine.Rarity.EPIC:
                RunRecord.Instance.Add(RecordElement.GET_EPIC_FLOWER, 1);
                break;
        }
    }

    /// <summary>
    /// Set selected state for flower
    /// </summary>
    /// <param name="id">flower ID</param> 
    public bool SetSelectedFlower(string id , bool isSelected)
    {
        // At least one flower always stays selected, because removal needs more than one selected.
        // Returns false when the id is locked or its state already matches. It does not request a
        // save itself.
        if (inventorySave.flowerUnlockedList.Contains(id))
        {
            if (inventorySave.selectedFlowerList.Count > 1 && inventorySave.selectedFlowerList.Contains(id) && isSelected == false)
            {
                Debug.Log("Remove flower " + id + " id from selected list");
                inventorySave.selectedFlowerList.Remove(id);
                return true;
            }
            else if (inventorySave.selectedFlowerList.Contains(id) == false && isSelected == true)
            {
                Debug.Log("Add flower " + id + " id to selected list");
                inventorySave.selectedFlowerList.Add(id);
                return true;
            }
        }
        return false;
    }

    public void UnlockTheme(string id)
    {
        foreach (string themeId in inventorySave.themeUnlockedList)
        {
            if (themeId.Equals(id)) //theme is already unlocked
                return;
        }

        inventorySave.themeUnlockedList.Add(id);
        SetSelectedTheme(id, true);
        Game.Instance.SetTheme(id);
        GachaShopMgr.Instance.UpdateStoreList();
        SaveInventory();

        // Common themes record nothing; rare and epic themes each count toward their own record.
        switch (GachaShopMgr.Instance.GetStoreItemByID(id).rarity)
        {
            case GlobalDefine.Rarity.COMMON:
                break;
            case GlobalDefine.Rarity.RARE:
                RunRecord.Instance.Add(RecordElement.GET_RARE_THEME, 1);
                break;
            case GlobalDefine.Rarity.EPIC:
                RunRecord.Instance.Add(RecordElement.GET_EPIC_THEME, 1);
                break;
        }
    }

    /// <summary>
    /// Set selected state for theme
    /// </summary>
    /// <param name="id">theme ID</param>
    public bool SetSelectedTheme(string id , bool isSelected)
    {
        // isSelected is not read: any unlocked id becomes the single selected theme, even when
        // false is passed.
        if (inventorySave.themeUnlockedList.Contains(id))
        {
           inventorySave.selectedTheme = id;
            return true;
        }
        return false;
    }

    private void SaveInventory()
    {
        GameSaveMgr.Instance.Save();
    }

    private bool ParseSaveString()
    {
        string saveString = GameSaveMgr.Instance.GetInventorySave();
        if (string.IsNullOrEmpty(saveString))
        {
            return false;
        }

        // JsonUtility fills the struct from the same fields that GetSaveString writes.
        inventorySave = JsonUtility.FromJson<InventorySave>(saveString);
        
        return true;
    }

    public string GetSaveString()
    {
       
        return JsonUtility.ToJson(inventorySave);
    }
}
