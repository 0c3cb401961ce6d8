/*
 * A shop grid entry that shows its icon and shadow only once unlocked and activates the rarity
 * child matching the rarity. It reports toggle changes and unlock presses through callbacks with
 * its id. SetData resets it to locked, then unlocks it right away when the item is not locked.
 * UnlockItem can also reveal it with an animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SelectionShopItem : MonoBehaviour 
{
	public Toggle toggle;
	public Image shadowImage;
    public Image image;
    public Transform rarityContainer;
    public GameObject rarityStar;
	/// <summary>
	/// This field hides the inherited name; this.name.text writes the label, not the object name.
	/// </summary>
	public Text name;
	public Animator newAnimator;

	string id = "01";
	bool isLocked = true;
	bool isNew = false;

    public bool IsNew
	{
		get
		{
			return isNew;
		}
	}

	public string ID
	{
		get
		{
			return id;
		}
	}

	Action<string,bool> selectedCallback;
	Action<string> unlockPressedCallback;

	public void SetData( string val, string name,GlobalDefine.Rarity rarity = GlobalDefine.Rarity.COMMON, Sprite icon = null, bool locked = true, bool isNewItem = false, bool isSelected = false, Action<string> unlockFunc = null,Action<string,bool> selectedfunc = null )
	{
		id = val;
		isLocked = true;
		selectedCallback = selectedfunc;
		unlockPressedCallback = unlockFunc;

		image.sprite = icon;
        image.preserveAspect = true;

		// Locked items show no icon or shadow until UnlockItem.
		image.gameObject.SetActive (!locked);

		shadowImage.sprite = icon;
        shadowImage.preserveAspect = true;
        shadowImage.gameObject.SetActive (!locked);

        rarityContainer.gameObject.SetActive(true);
        // A new item shows its rarity and name even while locked; e.g. locked and new shows the
        // star and name but no icon.
        if ( isNewItem == true || !locked )
		{
			// Children of rarityContainer are indexed by the rarity enum value, so their order
			// must follow the enum.
			rarityContainer.GetChild((int)rarity).gameObject.SetActive(true);
			if (this.name != null)
				this.name.text = name;
		}
		else
		{
			if (this.name != null)
				this.name.text = string.Empty;
		}

		this.isNew = isNewItem;

		// With isSelected false the toggle is left as it was.
		if ( isSelected )
		{
			toggle.isOn = true;
		}

		gameObject.SetActive (true);

		if (!locked)
		{
			// Unlocks without the reveal animation.
			UnlockItem(false);
		}
	}

	public void SetToggleSelectedCallback( Action<string,bool> callback )
	{
		this.selectedCallback = callback;
	}

	public void OnToggleSelection(bool isOn)
	{
		if (selectedCallback != null)
			selectedCallback (id,isOn);
	}

	public void SetSelectable( bool isEnabled )
	{
		if( toggle != null)
		{
			toggle.interactable = isEnabled;
		}
	}

	/// <summary>
	/// Acts once per lock: clicks the first child Button if there is one, shows both images, and
	/// with playAnimation plays "RevealInShop" and turns the toggle on.
	/// </summary>
	public void UnlockItem( bool playAnimation = false )
	{
		if (isLocked)
		{
			isLocked = false;
			Button button = GetComponentInChildren<Button> ();

			if (button != null)
			{
				button.onClick.Invoke ();
			}

			shadowImage.gameObject.SetActive(true);
			image.gameObject.SetActive (true);

			if (playAnimation)
			{
				newAnimator.enabled = true;
				newAnimator.Play("RevealInShop");
				toggle.isOn = true;
			}

			SetSelectable (true);

		}
	}

	public void OnUnlockPressed()
	{
		if( unlockPressedCallback != null)
		{
			unlockPressedCallback( id );
		}
	}

	void OnEnable()
	{
		// A revealed entry goes back to "Idle" when re-enabled, because newAnimator stays enabled
		// after a reveal.
		if (newAnimator.enabled)
		{
			newAnimator.Play("Idle");
		}

	}
}
