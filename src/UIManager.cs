/*
 * Central UI controller, reachable through the static Instance set in Awake. Menus and popups are
 * spawned from Resources prefabs under displayNode and tracked on a stack. Push and pop run as
 * coroutines guarded by one isInTransition flag, so any push or pop asked for while another runs
 * is dropped. When a transition starts, the shared input blocker is detached and hidden. It is
 * then placed under the new top menu. The class also holds the HUD, ads callbacks, a counted
 * loading popup and one-shot UI events, and it routes the Escape key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Game;
using LoopFramework;
using UnityEngine;

public class UIManager : MonoBehaviour {
    //Core
    public static UIManager Instance = null;

    /// <summary>
    /// Delay passed to CloseMenuDelay when a menu is covered by an opaque push or popped from a
    /// stack of several.
    /// </summary>
    private const float CLOSE_STACK_MENU_DELAY_TIME = 0.05f;

    // Element
    public enum ElementLayer {
        BACK,
        FRONT,
        OVERLAY
    }

    public Camera UICamera;
    /// <summary>
    /// Indexed by the ElementLayer value cast to int, so the entry at index i is the parent for the
    /// layer whose value is i.
    /// </summary>
    public Transform[] elementLayers;

    // Prefab cache
    Dictionary<string, GameObject> prefabCache;

    // Common
    [Serializable]
    public struct MenuInfo
    {
        public MenuScene.MenuType type;
        public string name;
    }

    public MenuInfo[] menuInfos;
    Dictionary<MenuScene.MenuType, string> menuPathMap;


    // Popup
    [Serializable]
    public struct PopupInfo
    {
        public PopupScene.PopupType type;
        public string name;
    }
    public PopupInfo[] popupInfos;
    Dictionary<PopupScene.PopupType, string> popupPathMap;

    // Private variables
    public struct MenuStackItem
    {
        public MenuScene menuScene;
        public bool isPopup;
        /// <summary>
        /// True when the menu below was only hidden, not closed, at push time; pop uses this to
        /// choose between re-showing and reopening it.
        /// </summary>
        public bool canSeeThrough;
    }

    /// <summary>
    /// The top entry is the active menu or popup; GetTopMenu and the type getters read it with
    /// Peek.
    /// </summary>
    Stack<MenuStackItem> menuStack;

    // Ads
    Dictionary<string, Action> AdsCallbackData;

    // Display
    public Transform displayNode;
    /// <summary>
    /// One shared blocker, moved under whichever menu is on top as its first child, so it sits
    /// behind that menu's own content.
    /// </summary>
    public Transform inputBlocker;

    // Controller
    bool isInTransition = false;
    /// <summary>
    /// When set, Escape shows a cannot-go-back notice and nothing else happens.
    /// </summary>
    bool isLockBackKey = false;

    //HUD
    public string HUDPath;
    HUDMgr HUDManager;
    /// <summary>
    /// Number of outstanding ShowLoading requests; one loading popup serves all of them.
    /// </summary>
    private int loadingCount;
    private static Action cachedCallback;

    /// <summary>
    /// Names posted by NotifyUIEvent, each consumed once by GetUIEvent.
    /// </summary>
    private List<string> UIEventList = new List<string>();

    // Singleton
    void Awake()
    {
        // A later UIManager's Awake replaces this reference.
        Instance = this;

        prefabCache = new Dictionary<string, GameObject>();

        // Common
        menuPathMap = new Dictionary<MenuScene.MenuType, string>();
        {
            int max = menuInfos.Length;
            for (int i = 0; i < max; ++i)
            {
                // Dictionary.Add throws on a repeated key, so each menu type may appear only once
                // in menuInfos; the same holds for popupInfos below.
                menuPathMap.Add(menuInfos[i].type, menuInfos[i].name);
            }
        }

        // Popup
        popupPathMap = new Dictionary<PopupScene.PopupType, string>();
        {
            int max = popupInfos.Length;
            for (int i = 0; i < max; ++i)
            {
                popupPathMap.Add(popupInfos[i].type, popupInfos[i].name);
            }
        }

        menuStack = new Stack<MenuStackItem>();
        AdsCallbackData = new Dictionary<string, Action>();

        isInTransition = false;
    }

    public void ClearPrefab(string path)
    {
        prefabCache.Remove(path);
    }

    // Callback
    public void RegisterAdsCallback(string key, Action value)
    {
        // Add throws if the key is already registered. GetAdsCallback returns null for an unknown
        // key instead of throwing.
        AdsCallbackData.Add(key, value);
    }

    public Action GetAdsCallback(string key)
    {
        if (AdsCallbackData.ContainsKey(key))
            return AdsCallbackData[key];
        return null;
    }

    public UIElement AddUIElement(string path, ElementLayer layer) 
    {
        GameObject prefab = GetPrefab(path);
        // The layer value picks the parent transform. Elements added this way are not put on the
        // menu stack.
        GameObject inst = Instantiate<GameObject>(prefab, elementLayers[(int)layer]);

        return inst.GetComponent<UIElement>();
    }

    public bool IsInTransition() {
        return isInTransition;
    }

    public void SetLockBackkey(bool isLocked) {
        isLockBackKey = isLocked;
    }

    GameObject GetPrefab(string path)
    {
        return Resources.Load<GameObject>(path);
    }

    // Camera
    public Camera GetUICamera()
    {
        return UICamera;
    }

    private MenuScene SpawnMenu(MenuScene.MenuType type)
    {
        // The indexer throws KeyNotFoundException for a type that has no entry in menuInfos.
        GameObject prefab = GetPrefab(menuPathMap[type]);
        GameObject inst = Instantiate<GameObject>(prefab, displayNode);

        return inst.GetComponent<MenuScene>();
    }

    private PopupScene SpawnPopup(PopupScene.PopupType type)
    {
        GameObject prefab = GetPrefab(popupPathMap[type]);
        GameObject inst = Instantiate<GameObject>(prefab, displayNode);
        // Popups are spawned inactive, unlike menus; the push coroutine opens them afterwards.
        inst.SetActive(false);

        return inst.GetComponent<PopupScene>();
    }

    public MenuScene GetTopMenu()
    {
        if (menuStack.Count == 0)
            return null;
        return menuStack.Peek().menuScene;
    }

    public MenuScene.MenuType GetTopMenuType()
    {
        if (menuStack.Count == 0)
            return MenuScene.MenuType.NONE;
        return menuStack.Peek().menuScene.GetMenuType();
    }

    public PopupScene.PopupType GetTopPopupType() {
        // The cast is reached only when the top entry reports the POPUP menu type; anything else,
        // including an empty stack, gives NONE.
        if (GetTopMenuType() != MenuScene.MenuType.POPUP) {
            return PopupScene.PopupType.NONE;
        }
        return (menuStack.Peek().menuScene as PopupScene).GetPopupType();
    }

    public void ShowOKPopup(string title, string body, Action okAction = null) {
        DialogPopup pop = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG) as DialogPopup;
        // Like the push, the popup is dropped during a transition.
        if (pop == null)
            return;
        pop.SetContent(PopupScene.PopupType.POPUP_OK, title, body, false);
        pop.SetAction(null, null, okAction);
    }

    public void DoOnlineAction(Action action) {
        // When online, the action runs at once. Otherwise a question dialog offers Wi-Fi settings
        // (none during a transition), and the action is not run.
        if (Singleton<LoopWrapper>.Instance.IsOnline) {
            action();
        }
        else {
            DialogPopup pop = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG) as DialogPopup;
            if (pop == null)
                return;
            string title = Localization.Instance.GetString("OL_CHECKING_TITLE");
            string body = Localization.Instance.GetString("OL_GENERAL");
            pop.SetContent(PopupScene.PopupType.POPUP_QUESTION, title, body, false);
            pop.SetAction(NativePlatformUtils.OpenWifiSetting, null, null);
        }
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The lock is checked first, so a locked back key also keeps presses from reaching an
            // on-screen ad.
            if (isLockBackKey) {
                LoopFramework.Utility.ShowCannotGoBack();
                return;
            }
            Debug.Log("[Game] OnBackPressed");
            // An ad on screen takes the back press. Otherwise it goes to the HUD, which requires
            // AddHUD to have run.
            if (Singleton<LoopWrapper>.Instance.IsAdsOnScreen())
                Singleton<LoopWrapper>.Instance.HandleBackPressed();
            else
                HUDManager.OnBackPressed();
        }
    }

    private void EnableInputBlocker(MenuScene menuScene)
    {
        // Reparenting and then making it the first sibling puts the blocker behind the menu's own
        // children.
        inputBlocker.SetParent(menuScene.transform);
        inputBlocker.SetAsFirstSibling();
        inputBlocker.gameObject.SetActive(true);
    }

    private void DisableInputBlocker()
    {
        if (inputBlocker == null)
        {
            return;
        }
        // Returned under the manager and hidden until the next EnableInputBlocker.
        inputBlocker.SetParent(transform);
        inputBlocker.SetAsFirstSibling();
        inputBlocker.gameObject.SetActive(false);
    }

    public PopupScene PushPopup(PopupScene.PopupType type, Action endAction = null) {
        // Returns null while another push or pop is running; callers must handle that.
        if (isInTransition) {
            return null;
        }
        Debug.Log("Push Popup Successfully");
        PopupScene popupScene = SpawnPopup(type);
        // A see-through popup merely hides the menu below when that menu is not itself a popup.
        // Over another popup the flag becomes false, so the lower popup is closed instead.
        StartCoroutine(PushMenu_Coroutine(popupScene, popupScene.CanSeeThrough() && GetTopMenuType() != MenuScene.MenuType.POPUP, endAction));
        // Returned while the push coroutine may still be running; isInTransition stays true until
        // it ends.
        return popupScene;
    }

    public MenuScene PushMenu(MenuScene.MenuType type, Action endAction = null, bool isPlayAnimation = true)
    {
        if (isInTransition)
        {
            return null;
        }

        // Pushing the type already on top is ignored and returns null.
        if (GetTopMenuType() == type)
        {
            Debug.Log(" push same menu " + type + " top menu " + GetTopMenuType());
            return null;
        }

        MenuScene newMenu = SpawnMenu(type);
        StartCoroutine(PushMenu_Coroutine(newMenu, newMenu.CanSeeThrough(), endAction, isPlayAnimation));

        return newMenu;
    }
    
    IEnumerator PushMenu_Coroutine(MenuScene menuScene, bool canSeeThrough, Action endAction, bool isPlayAnimation = true)
    {
        // Set before the first yield, so requests made in the same frame are dropped as well.
        isInTransition = true;
        DisableInputBlocker();
        // Top menu invisible
        if (menuStack.Count > 0)
        {
            if (!canSeeThrough)
            {
                // Either way the menu below stays on the stack. An opaque push closes it after the
                // short delay, and a see-through push only hides it.
                yield return GetTopMenu().CloseMenuDelay(CLOSE_STACK_MENU_DELAY_TIME, false);
            }
            else
            {
                GetTopMenu().SetIsShown(false);
            }
        }

        // Instantiate
        menuScene.OnCreateMenu();
        // The new menu opens before it is pushed, so during its opening GetTopMenu still returns
        // the menu below.
        yield return menuScene.OpenMenu(isPlayAnimation);

        // Menu Blocker
        EnableInputBlocker(menuScene);

        // Top menu visible
        MenuStackItem stackItem = new MenuStackItem();
        stackItem.menuScene = menuScene;
        stackItem.isPopup = menuScene.IsPopup();
        stackItem.canSeeThrough = canSeeThrough;
        // Only now does the new menu become the top entry.
        menuStack.Push(stackItem);

        // Unloading is awaited before the flag clears, so endAction runs after it and only when
        // the push actually ran.
        yield return Resources.UnloadUnusedAssets();
        isInTransition = false;

        if (endAction != null)
            endAction();
    }

    // Call to this function to pop all menu stack
    public void PopAllMenu(Action endAction = null) {
        // Clears the whole stack; like PopMenu, it is dropped during a transition and endAction is
        // then never called.
        StartCoroutine(PopupAllMenu_Coroutine(endAction));
        
    }

    public void PopMenu(Action endAction = null)
    {
        StartCoroutine(PopMenu_Coroutine(endAction));
    }

    IEnumerator PopupAllMenu_Coroutine(Action endAction) {
        if (isInTransition)
            yield break;
        isInTransition = true;
        DisableInputBlocker();
        // Only the top entry is closed with CloseMenu; the entries below are destroyed without
        // closing.
        if (menuStack.Count > 0) {
            // Pop top menu
            MenuStackItem stackItem = menuStack.Pop();
            yield return stackItem.menuScene.CloseMenu();
            stackItem.menuScene.OnDestroyMenu();
            Destroy(stackItem.menuScene.gameObject);
            while (menuStack.Count > 0) {
                stackItem = menuStack.Pop();
                stackItem.menuScene.OnDestroyMenu();
                Destroy(stackItem.menuScene.gameObject);
            }
        }
        yield return null;
        // One frame after the destroys, a full collection runs before unused assets are unloaded.
        System.GC.Collect();

        yield return null;

        yield return Resources.UnloadUnusedAssets();
        isInTransition = false;

        if (endAction != null) {
            endAction.Invoke();
        }

    }

    /// <summary>
    /// A pop asked for during a transition is dropped, and its endAction is never called.
    /// </summary>
    IEnumerator PopMenu_Coroutine(Action endAction)
    {
        Debug.Log("pop call");
        if (isInTransition)
            yield break;
        isInTransition = true;
        DisableInputBlocker();
        // With several entries, the one below is reopened or re-shown to match how it was hidden
        // at push. A single entry is closed and destroyed outright; with none, nothing is popped.
        if (menuStack.Count > 1)
        {
            // Pop top menu
            MenuStackItem stackItem = menuStack.Pop();
            Debug.Log("pop call stack " + stackItem.GetType());
            // The popped menu gets true here, while the push passed false for a menu that stayed
            // on the stack.
            yield return stackItem.menuScene.CloseMenuDelay(CLOSE_STACK_MENU_DELAY_TIME, true);
            MenuScene topMenu = GetTopMenu();
            if (!stackItem.canSeeThrough)
            {
                // A menu closed by an opaque push is reopened; one that was only hidden is shown
                // again.
                yield return topMenu.OpenMenu(true);
            }
            else {
                topMenu.SetIsShown(true);
            }
            // Waits for the popped menu's animation to end before moving the blocker to the new
            // top.
            while (stackItem.menuScene.IsInAnimation())
            {
                yield return null;
            }

            EnableInputBlocker(topMenu);
        }
        else if (menuStack.Count > 0) {
            MenuStackItem stackItem = menuStack.Pop();
            Debug.Log("pop call only 1" + stackItem.GetType());
            // The last entry is closed and destroyed, leaving an empty stack and the blocker
            // hidden.
            yield return stackItem.menuScene.CloseMenu();
            stackItem.menuScene.OnDestroyMenu();
            Destroy(stackItem.menuScene.gameObject);
        }

        yield return null;
        System.GC.Collect();

        yield return Resources.UnloadUnusedAssets();
        isInTransition = false;

        if (endAction != null)
            endAction();
    }

    public bool IsMenuOnScreen() {
        return menuStack.Count > 0;
    }

    public void AddHUD() {
        // Only one HUD is ever added; later calls keep the first.
        if (HUDManager != null)
            return;
        // The cast gives null if the prefab's UIElement is not a HUDMgr.
        HUDManager = AddUIElement(HUDPath, ElementLayer.OVERLAY) as HUDMgr;
    }

    public void TriggerHud(bool val) {
        if (HUDManager == null)
            return;
        // True shows the quest bar and the back button together; false shows nothing.
        HUDManager.SetInventoryInfoShowType(val ? HUDMgr.TopBarType.SHOW_QUEST | HUDMgr.TopBarType.BACK_BTN : HUDMgr.TopBarType.NONE); 

    }

	public void UpdateGameInfo() {
        HUDManager.UpdateGameInfo();
    }

	public void ResetGameInfo() {
        if (HUDManager == null)
            return;
        HUDManager.ResetGameInfo();
    }

    public HUDMgr GetHUD() {
        return HUDManager;
    }

    public void ShowResult(TimingResult result, bool isTrunkResult = true) {
        HUDManager.ShowResult(result, isTrunkResult);
    }


    public void HideLoading() {
        // Works only while the loading popup is on top; otherwise it logs an error and leaves the
        // count unchanged.
        PopupScene.PopupType topPopup = GetTopPopupType();
        if (topPopup != PopupScene.PopupType.POPUP_LOADING) {
            Debug.LogError("[UIManager][HideLoading] Top Popup is not Loading Popup. Something wrong here");
            return;
        }
        // Example: two ShowLoading calls then two HideLoading calls take the count 2 to 1, which
        // keeps the popup, then 1 to 0, which pops it. The count never goes below 0.
        loadingCount--;
        if (loadingCount <= 0) {
            loadingCount = 0;
            PopMenu();
        }
    }

    public void ShowLoading() {
        // Only the first outstanding request pushes the popup; one dropped during a transition
        // is not counted.
        loadingCount++;
        if (loadingCount == 1 && PushPopup(PopupScene.PopupType.POPUP_LOADING) == null)
            loadingCount--;
    }

    public void SetButtonsEnable(string menuName, bool enable) {
        StartCoroutine(SetButtonsEnableDelay(menuName, enable));
    }

    IEnumerator SetButtonsEnableDelay(string menuName, bool enable) {
        // Rescans the "Display" child every frame until a transform whose name contains menuName
        // has a MenuScene. Only the first name match in each scan is checked.
        Transform menuNode = transform.Find("Display");
        MenuScene menuFind = null;
        while (menuFind == null) {
            foreach (Transform child in menuNode.GetComponentsInChildren<Transform>()) {
                if (child.name.Contains(menuName)) {
                    menuFind = child.GetComponent<MenuScene>();
                    break;
                }

            }
            // The yielded value only waits one frame.
            yield return false;
        }
        menuFind.SetButtonsEnable(enable);
        yield return true;
    }

    public void SetButtonEnable(string menuName, string buttonName, bool enable) {
        StartCoroutine(SetButtonEnableDelay(menuName, buttonName, enable));
    }

    IEnumerator SetButtonEnableDelay(string menuName, string buttonName, bool enable) {
        Transform menuNode = transform.Find("Display");
        MenuScene menuFind = null;
        while (menuFind == null) {
            foreach (Transform child in menuNode.GetComponentsInChildren<Transform>()) {
                if (child.name.Contains(menuName)) {
                    menuFind = child.GetComponent<MenuScene>();
                    break;
                }

            }
            yield return false;
        }
        menuFind.GetComponent<MenuScene>().SetButtonEnable(buttonName, enable);
        yield return true;
    }

    public void NotifyUIEvent(string name) {
        // Duplicates are kept, and each one answers one GetUIEvent call.
        UIEventList.Add(name);
    }

    public bool GetUIEvent(string evencheck) {
        // Only the first match is removed, so a name posted twice answers true twice.
        for (int i = 0; i < UIEventList.Count; i++) {
            if (UIEventList[i].Equals(evencheck)) {
                UIEventList.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
