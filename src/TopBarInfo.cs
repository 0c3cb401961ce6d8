/*
 * Shows the player's gold and firefly counts from the profile inventory. Gold is written at Setup
 * and again by the inventory's change callback. The firefly count is polled every frame and
 * written only when it differs from the cached value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBarInfo : MonoBehaviour
{
    public Text GoldText;
    public Text FireFlyText;

    int m_targetGold = 0;
    int m_currentFireFlies = 0;

    void Awake() {
    }

    public void Start() {
        Setup();
    }

    public void Setup()
    {
        UpdateGoldInfo();
        // Gold is pushed by the inventory callback, registered once however often Setup runs and
        // released in OnDestroy.
        ProfileMgr.Instance.Inventory.UnRegisterGoldChangeCallback(UpdateGoldInfo);
        ProfileMgr.Instance.Inventory.RegisterGoldChangeCallback(UpdateGoldInfo);
    }

    void OnDestroy()
    {
        ProfileMgr.Instance.Inventory.UnRegisterGoldChangeCallback(UpdateGoldInfo);
    }

    public void UpdateGoldInfo()
    {
        m_targetGold = ProfileMgr.Instance.Inventory.TotalGold;
        GoldText.text = m_targetGold.ToString();
    }

    void Update()
    {
        if (FireFlyText != null)
        {
            int fireFlies = ProfileMgr.Instance.Inventory.TotalFireFies;
            // The cache starts at 0, so a real count of 0 never triggers a write and the text
            // keeps its authored content.
            if (fireFlies != m_currentFireFlies)
            {
                FireFlyText.text = fireFlies.ToString();
                m_currentFireFlies = fireFlies;
            }
        }
    }
}
