/*
 * A list entry holding an id, icon and rarity frame that forwards toggle changes and unlock
 * presses to the callbacks given in SetData, passing its id. Unlocking clicks the first child
 * Button once per lock cycle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class SelectionItem : MonoBehaviour
{
	public Image image;
	public Image rarityImage;
	public List<Sprite> raritySpriteList;

	string id = "01";
	bool isLocked = true;

	Action<string,bool> selectedCallback;
	Action<string> unlockPressedCallback;

	public void SetData( string val, GlobalDefine.Rarity rarity = GlobalDefine.Rarity.COMMON, Sprite icon = null, bool locked = true, Action<string> unlockFunc = null,Action<string,bool> selectedfunc = null )
	{
		id = val;
		// Reset to locked on every SetData so a reused entry can unlock again; passing locked as
		// false unlocks it immediately below.
		isLocked = true;
		selectedCallback = selectedfunc;
		unlockPressedCallback = unlockFunc;

		image.sprite = icon;
        image.preserveAspect = true;
		if (rarityImage != null)
        {
            // raritySpriteList is indexed by the rarity's enum value, so it needs one sprite per
            // rarity in enum order.
            rarityImage.sprite = raritySpriteList[(int)rarity];
        }

		gameObject.SetActive (true);

		if (!locked)
			UnlockItem ();
	}
	
	public void OnToggleSelection(bool isOn)
	{
		if (selectedCallback != null)
			selectedCallback (id,isOn);
	}

	public void SetSelectable( bool isEnabled )
	{
		Toggle toggle = GetComponentInChildren<Toggle> ();
		if( toggle != null)
		{
			toggle.interactable = isEnabled;
		}
	}

	public void UnlockItem()
	{
		if (isLocked)
		{
			isLocked = false;
			// Fires the first child Button's onClick, so its listeners run as if pressed; a child
			// Button must exist.
			GetComponentInChildren<Button> ().onClick.Invoke ();
		}
	}

	public void OnUnlockPressed()
	{
		if( unlockPressedCallback != null)
		{
			unlockPressedCallback( id );
		}
	}
}
