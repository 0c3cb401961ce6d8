/*
 * Builds and refreshes the flower and theme shop lists. Items come from GachaShopMgr, sorted with
 * unlocked items first and then by priority. SetData creates one SelectionShopItem per item.
 * UpdateData later re-queries the items and rewrites those same entries by index, so both lists
 * must keep their length and order between the two calls. Newly gained items are shown locked,
 * scrolled into view and then unlocked with a sound. Toggle callbacks are attached only after the
 * menu finishes opening. Flower and theme choices go to the inventory, and a theme change runs
 * behind a loading popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using LoopFramework;

/// <summary>
/// Plain data for one shop entry, filled by GachaShopMgr and copied into a SelectionShopItem.
/// </summary>
public class ShopItem
{
    public string		id;
    public Sprite		icon;
	public GlobalDefine.Rarity rarity;
    public string		iconAssetPath;
    public int          priority;
    public bool         isLocked;
	public string		name;
}

public class MenuShop : MenuScene {
    public CustomButton FlowerTabButton;
    public CustomButton ThemeTabButton;
	public Text ProcessText;

    public ShopItem[]   themeList;
    public ShopItem[]   flowerList;

    public RectTransform	flowerScroll;
    public GameObject		flowerTab;

    public GameObject		themeTab;
    public RectTransform	themeScroll;

    public Scrollbar flowerScrollBar;

	/// <summary>
	/// Parallel to flowerList and themeList: entry i of each list shows item i of the matching
	/// array.
	/// </summary>
	private List<SelectionShopItem> m_flowerSelectionList;
	private List<SelectionShopItem> m_themeSelectionList;

	private float m_scrollValue;

    public GameObject[]	 selectionObj;
    /// <summary>
    /// Id of the new flower scrolled to on open; ToggleFlowerItem uses it to skip one click sound.
    /// </summary>
    private string m_newItemID;

    public override void OnCreateMenu()
    {
        base.OnCreateMenu();

        QueryShopItems();
        SetData(flowerList, themeList);
        // Invoking the flower tab's click handler makes the flower tab the one shown first.
        FlowerTabButton.onClick.Invoke();
    }

    public override void OnStartOpenMenu()
    {
        // Rendering stops before the lists are refreshed, and OnFinishCloseMenu turns it back on.
        GameCamera.Instance.StopRender();
        UpdateData();

        base.OnStartOpenMenu();

        LocationTrigger.Fire(AdsLocation.ENTER_SECTION_STORE_FLOWERS_THEMES_BANNER);

        m_newItemID = string.Empty;
        SelectionShopItem newItem = m_flowerSelectionList.Find(x => x.IsNew);
        if (newItem != null)
        {
            int index = m_flowerSelectionList.IndexOf(newItem);
            // Integer division happens before the float conversion, so each row holds three items.
            // For example, 10 items with the new one at index 7 give row 2 and lastRow
            // ceil(10/3.0) = 4, so the scroll value is 1 - 2/4 = 0.5.
            float row = index / 3;
            float lastRow = Mathf.Ceil(m_flowerSelectionList.Count / 3.0f);
            m_scrollValue = 1 - row / lastRow;
            flowerScrollBar.value = m_scrollValue;
            m_newItemID = newItem.ID;
        }
        else
        {
            // A new theme is unlocked at once, while a new flower waits until OnFinishOpenMenu.
            newItem = m_themeSelectionList.Find(x => x.IsNew);
            if (newItem != null)
            {
                newItem.UnlockItem(true);
            }
        }
    }

    public override void OnFinishOpenMenu()
    {
        base.OnFinishOpenMenu();
        UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.MENU);
        // Callbacks are attached only here, because CreateScrollList and UpdateScrollList both
        // pass null, so toggles changed during setup reach no handler.
        m_flowerSelectionList.ForEach(x => x.SetToggleSelectedCallback(ToggleFlowerItem));
        m_themeSelectionList.ForEach(x => x.SetToggleSelectedCallback(ToggleThemeItem));

        // Only the first new flower found is unlocked with the sound.
        SelectionShopItem newItem = m_flowerSelectionList.Find(x => x.IsNew);
        if (newItem != null)
        {
            newItem.UnlockItem(true);
            SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.GACHA_APPEAR_IN_SHOP);
        }

        CheckLockLastFlower();
    }

    public override void OnFinishCloseMenu()
    {
        base.OnFinishCloseMenu();
        GachaShopMgr.Instance.UnloadShopIcon();
        GameCamera.Instance.ActiveRender();
    }

    void QueryShopItems()
    {
        List<ShopItem> queryList = new List<ShopItem>(GachaShopMgr.Instance.GetFlowerList());
		// false sorts before true, so unlocked items come first and ties go by ascending priority.
		// For example, an unlocked item with priority 5 comes before a locked one with priority 1.
		queryList.Sort((x, y) => { return x.isLocked != y.isLocked ? x.isLocked.CompareTo(y.isLocked) : x.priority.CompareTo(y.priority); });
        flowerList = queryList.ToArray();

        queryList = new List<ShopItem>(GachaShopMgr.Instance.GetThemeList());
		queryList.Sort((x, y) => { return x.isLocked != y.isLocked ? x.isLocked.CompareTo(y.isLocked) : x.priority.CompareTo(y.priority); });
        themeList = queryList.ToArray();
    }

    public void SetData(ShopItem[] flowerList, ShopItem[] themeList)
    {
        // Takes the first two ScrollRects under this object, in hierarchy order, as the flower and
        // theme lists.
        UnityEngine.UI.ScrollRect[] scrollLists = GetComponentsInChildren<UnityEngine.UI.ScrollRect>();

        List<string> flowerNewItemList = new List<string>(GachaShopMgr.Instance.NewFlowerList);
        // The ids are copied before the manager's list is cleared, so each new id is reported to
        // only one of SetData or UpdateData.
        GachaShopMgr.Instance.ClearNewFlowerList();

        List<string> themeNewItemList = new List<string>(GachaShopMgr.Instance.NewThemeList);
        GachaShopMgr.Instance.ClearNewThemeList();

        m_flowerSelectionList = CreateScrollList(flowerList, selectionObj[0], scrollLists[0].content, null, ProfileMgr.Instance.Inventory.SelectedFlowerList, flowerNewItemList);
        // A single theme is selected at a time, so it is wrapped in a one-item list to share the
        // flower path.
        m_themeSelectionList = CreateScrollList(themeList, selectionObj[1], scrollLists[1].content, null, new List<string> { ProfileMgr.Instance.Inventory.SelectedTheme }, themeNewItemList);
    }

    public override void OnBackPressed()
    {
        // Notified before the base back handling runs.
        UIManager.Instance.NotifyUIEvent("closeshop");
        base.OnBackPressed();

		LocationTrigger.Fire (AdsLocation.EXIT_SECTION_STORE_FLOWERS_THEMES);

        // Applies the final flower selection to the game and saves before leaving.
        Game.Instance.ThemeMgr.SetFlower(ProfileMgr.Instance.Inventory.SelectedFlowerList);
        GameSaveMgr.Instance.Save();
    }

    List<SelectionShopItem> CreateScrollList(ShopItem[] list, GameObject obj, Transform content, Action<string, bool> toggleFunc, List<string> selectedIDList, List<string> newItemList)
    {
        List<SelectionShopItem> listScroll = new List<SelectionShopItem>();
        for (int i = 0; i < list.Length; i++)
        {
            SelectionShopItem selectionItem = Instantiate(obj, content).GetComponent<SelectionShopItem>();
            // Marked new when the id appears in newItemList.
            bool isNewItem = newItemList.Find(x => x.Equals(list[i].id)) == null ? false : true;
            // A new item is never shown as selected, even if the inventory lists it.
            bool isSelected = (selectedIDList.Find(x => x.Equals(list[i].id)) != null) && !isNewItem;
            selectionItem.SetData(list[i].id, list[i].name, list[i].rarity, list[i].icon, list[i].isLocked, isNewItem, isSelected, null, toggleFunc);
            listScroll.Add(selectionItem);
        }

        return listScroll;
    }

    void UpdateData()
    {
        QueryShopItems();

        List<string> flowerNewItemList = new List<string>(GachaShopMgr.Instance.NewFlowerList);
        GachaShopMgr.Instance.ClearNewFlowerList();

        List<string> themeNewItemList = new List<string>(GachaShopMgr.Instance.NewThemeList);
        GachaShopMgr.Instance.ClearNewThemeList();

        if (flowerNewItemList.Count > 0)
        {
            OpenFlowerTab();
        }
        else if (themeNewItemList.Count > 0)
        {
            OpenThemeTab();
        }

        UpdateScrollList(m_flowerSelectionList, flowerList,
                    ProfileMgr.Instance.Inventory.SelectedFlowerList, flowerNewItemList);

        UpdateScrollList(m_themeSelectionList, themeList,
            new List<string> { ProfileMgr.Instance.Inventory.SelectedTheme }, themeNewItemList);
    }

    void OpenFlowerTab()
    {
        OnFlowerButtonPressed();
        FlowerTabButton.interactable = false;
        ThemeTabButton.interactable = true;
        flowerTab.SetActive(true);
        themeTab.SetActive(false);
    }

    void OpenThemeTab()
    {
        OnThemeButtonPressed();
        FlowerTabButton.interactable = true;
        ThemeTabButton.interactable = false;
        flowerTab.SetActive(false);
        themeTab.SetActive(true);
    }

    void UpdateScrollList(List<SelectionShopItem> selectionShopItemList, ShopItem[] shopItemList, 
        List<string> selectedList, List<string> newList)
    {
        // Assumes shopItemList has at least as many items as the existing entries, and in the same
        // order, because the pairing is by index.
        for (int i = 0; i < selectionShopItemList.Count; i++)
        {
            SelectionShopItem item = selectionShopItemList[i];
            ShopItem shopItem = shopItemList[i];

            bool isNewItem = newList.Find(x => x.Equals(shopItem.id)) == null ? false : true;
            bool isSelected = (selectedList.Find(x => x.Equals(shopItem.id)) != null) && !isNewItem;
            // New items are passed as locked so the later UnlockItem(true) call can reveal them.
            item.SetData(shopItem.id, shopItem.name, shopItem.rarity, shopItem.icon, isNewItem || shopItem.isLocked, isNewItem, isSelected, null, null);
        }
    }

    public void UnlockItem(int val)
    {
		Debug.Log ("unlockItem");
    }

    void CheckLockLastFlower()
    {
        // With one selected flower or fewer, that flower is made unselectable so the player can't
        // clear the last selection. Otherwise every flower is selectable again.
        bool isLastFlower = ProfileMgr.Instance.Inventory.SelectedFlowerList.Count <= 1;
        if (isLastFlower)
        {
            string lastFlowerID = ProfileMgr.Instance.Inventory.SelectedFlowerList [0];
            m_flowerSelectionList.Find(x => x.ID.Equals(lastFlowerID)).SetSelectable(false);
        }
        else
        {
            m_flowerSelectionList.ForEach(x => x.SetSelectable(true));
        }
    }
    
    public void ToggleFlowerItem(string val, bool isOn)
    {
		Debug.Log ("ToggleFlowerItem " + val);
        // The first toggle coming from the revealed new flower clears the id and plays no click;
        // later toggles play the click.
        bool isNewItem = m_newItemID.Equals(val);
        if (isNewItem)
        {
            m_newItemID = string.Empty;
        }
        else
        {
            SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.CLICK_BUTTON);
        }

        ProfileMgr.Instance.Inventory.SetSelectedFlower(val, isOn);
        CheckLockLastFlower();
    }

    public void ToggleThemeItem(string val, bool isOn)
    {
        // Only the theme being switched on is handled; off events return at once.
        if(!isOn)
        {
            return;
        }
		Debug.Log ("ToggleThemeItem " + val);
        SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.CLICK_BUTTON);
        ProfileMgr.Instance.Inventory.SetSelectedTheme(val, isOn);
        // The theme loads in a coroutine started only after the loading popup is pushed.
        // FinishLoadingTheme then pops it.
        UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_LOADING, () =>
        {
            StartCoroutine(Game.Instance.ThemeMgr.SetTheme(val, FinishLoadingTheme));
        });
    }

    void FinishLoadingTheme()
    {
        UIManager.Instance.PopMenu();
    }

    public void OnGachaButtonPressed()
    {
        UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_GACHA);
    }

    public void OnFlowerButtonPressed()
    {
        // Shows unlocked count over total, for example "4 / 12".
        ProcessText.text = ProfileMgr.Instance.Inventory.GetFlowerUnlockedList().Count + " / " + flowerList.Length;
    }

    public void OnThemeButtonPressed()
    {
        ProcessText.text = ProfileMgr.Instance.Inventory.GetThemUnlockedList().Count + " / " + themeList.Length;
    }
}
