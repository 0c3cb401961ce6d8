/*
 * Drives the chest-opening screen through a caller-supplied callback. SetData stores the callback
 * and shows the open button. Each press of that button runs the callback. ShowReward updates the
 * remaining count and the reward popup, and swaps back to the back button once no chests remain.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MenuOpenChest : MenuScene
{
    public Text m_chestInfo;
    public Text m_chestPopup;

    public Button m_openChestButton;
    public Button m_backButton;

    private Action m_openChestCallBack;

    public void SetData(int chestNumber, Action callback)
    {
        m_openChestCallBack = callback;
        // A count of zero or less leaves both buttons as they already were.
        if (chestNumber > 0)
        {
            m_openChestButton.gameObject.SetActive(true);
            m_backButton.gameObject.SetActive(false);
            m_chestInfo.text = "Chest: " + chestNumber.ToString();
        }
    }

    public void ShowReward(string rewardType, int amount, int remain)
    {
        Debug.Log("Reward: " + rewardType + "  total: " + amount);
        m_chestInfo.text = "Chest: " + remain.ToString();
        m_chestPopup.gameObject.SetActive(true);
        // For example, amount 50 and rewardType "Gold" show "You got 50 Gold".
        m_chestPopup.text = "You got " + amount + " " + rewardType;
        if (remain == 0)
        {
            m_openChestButton.gameObject.SetActive(false);
            m_backButton.gameObject.SetActive(true);
        }
    }

    public void OnOpenChestButtonPressed()
    {
        // The callback is null until SetData has run, so an earlier press does nothing.
        if (m_openChestCallBack != null)
        {
            m_openChestCallBack();
        }
    }
}
