/*
 * Fills one day cell of the daily reward row. It compares the cell's day with the current day to
 * choose claimed, current or future styling. It then looks up the reward's icon through
 * GachaShopMgr and formats the localized day and reward texts. Each SetData call sets every
 * visual, and nothing is kept between calls.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MenuDailyRewardItem : MonoBehaviour
{
    public enum Status {
        CLAIMED,
        CURRENT_DAY,
        FUTURE_DAY
    }

    public Color imageCurrentDayColor;
    public Color imageColorAnotherDay;
    public GameObject checkMark;
    public Image frame;
    public Image shadowIconReward;
    public Image iconReward;
    public Sprite fireflyIcon;
    public Sprite seedIcon;
    public Sprite specialIcon;
    public Text dayText;
    public Text rewardText;

    public Color textCurrentDayColor;
    public Color textColorAnotherDay;

    public void SetData( int dayInWeek, int currentDayInWeeks, GlobalDefine.RewardInfo rewardInfo )
    {
        // Days before the current one count as claimed; e.g. with current day 2, days 0 and 1 are
        // CLAIMED, 2 is CURRENT_DAY and 3 onward FUTURE_DAY.
        Status status = Status.CLAIMED;
        if( dayInWeek == currentDayInWeeks )
        {
            status = Status.CURRENT_DAY;
        }
        else if( dayInWeek > currentDayInWeeks )
        {
            status = Status.FUTURE_DAY;
        }

        checkMark.SetActive( status == Status.CLAIMED );
        frame.color = status == Status.CURRENT_DAY ? imageCurrentDayColor : imageColorAnotherDay;
        ShopItem shopItem = GachaShopMgr.Instance.GetShopItemByID( rewardInfo.type, rewardInfo.id );

        iconReward.sprite = shopItem.icon;
        iconReward.color = status == Status.CURRENT_DAY ? imageCurrentDayColor : imageColorAnotherDay;
        shadowIconReward.sprite = shopItem.icon;

        // Only gold and firefly icons are resized to their sprite's native size; other types keep
        // the layout size of the Image.
        if (rewardInfo.type == GlobalDefine.ItemType.GOLD || rewardInfo.type == GlobalDefine.ItemType.FIREFLY)
        {
            iconReward.SetNativeSize();
            shadowIconReward.SetNativeSize();
        }

        string desc = Localization.Instance.GetString("DR_DAY");
        // dayInWeek is zero-based, so index 0 is shown as day 1.
        dayText.text = string.Format( desc, dayInWeek + 1 );

        dayText.color = status == Status.CURRENT_DAY ? textCurrentDayColor : textColorAnotherDay;

        // Types other than these three keep desc as the DR_DAY format string fetched above.
        switch (rewardInfo.type)
        {
            case GlobalDefine.ItemType.GOLD:
                desc = Localization.Instance.GetString("DR_SEEDS");
                break;
            case GlobalDefine.ItemType.FLOWER:
                desc = Localization.Instance.GetString("DR_FLOWER");
                break;
            case GlobalDefine.ItemType.THEME:
                if( dayInWeek == 4 )
                {
                    desc = Localization.Instance.GetString("DR_THEME_NORMAL_DAY");
                }
                else
                {
                    desc = Localization.Instance.GetString("DR_THEME_NORMAL_DAY");
                }
              
                break;
        }

        // Gold formats only the amount; other types look up the store item for its rarity, which
        // fills the second placeholder only on day index 4 or for themes and is empty otherwise.
        if (rewardInfo.type == GlobalDefine.ItemType.GOLD)
        {
            rewardText.text = string.Format(desc, rewardInfo.total);
        }
        else
        {
            GlobalDefine.Rarity rarity = GachaShopMgr.Instance.GetStoreItemByID( rewardInfo.id).rarity;
            // Any rarity other than RARE gets the epic text.
            string rarityText = Localization.Instance.GetString( rarity == GlobalDefine.Rarity.RARE ? "DR_RARE" : "DR_EPIC" );
            rewardText.text = string.Format(desc, rewardInfo.total,
                dayInWeek == 4 || rewardInfo.type == GlobalDefine.ItemType.THEME ? rarityText : string.Empty );
            
        }

		rewardText.color = status == Status.CURRENT_DAY ? textCurrentDayColor : textColorAnotherDay;
    }
}
