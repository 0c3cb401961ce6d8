/*
 * Base class for menu screens, where opening and closing run as coroutines guarded by the
 * isInAnimation flag. Each open or close first waits for any running transition to end. With an
 * Animator, it fires a trigger and waits until OnFinishOpenMenu or OnFinishCloseMenu clears the
 * flag. An override of those callbacks that skips the base call leaves the flag set, so every
 * later open or close waits forever. Subclasses supply the menu type, see-through behaviour and
 * back, pause and resume handling.
 */
using UnityEngine;
using System;
using System.Collections;

public class MenuScene : UIElement {
	public enum MenuType
	{
		/// <summary>
		/// NONE is what GetMenuType returns unless overridden. POPUP sits at 100, apart from the
		/// sequential screen values, and is the only value IsPopup accepts.
		/// </summary>
		NONE = -1,
		MENU_MAIN = 0,
		MENU_OPTION,
		MENU_ABOUT,
		MENU_SHOP,
		MENU_CHEAT,
		MENU_DAILYREWARD,
		MENU_GACHA,
		MENU_ENDSCREEN,
		POPUP = 100,
	};

	protected Animator animator;
	protected bool isMenuShow;
	protected bool isInAnimation;

	#region Unity Functions

	public override void Awake()
	{
		animator = GetComponent<Animator>();
	}
  
	#endregion 
	
	public virtual MenuType GetMenuType()
	{
		return MenuType.NONE;
	}
	
	public bool IsPopup()
	{
		return GetMenuType() == MenuType.POPUP;
	}
	
	public void SetIsShown(bool value)
	{
		isMenuShow = value;
	}
	
	public bool IsInAnimation()
	{
		return isInAnimation;
	}

	/// <summary>
	/// Without an Animator, or with isPlayAnimation false, both open callbacks run at once in the
	/// same frame.
	/// </summary>
	public IEnumerator OpenMenu(bool isPlayAnimation = true)
	{
		while(isInAnimation)
			yield return null;
		
		gameObject.SetActive(true);
		if (animator == null || !isPlayAnimation)
		{
			OnStartOpenMenu();
			OnFinishOpenMenu();
		}
		else
		{
			animator.SetTrigger("ShowMenu");
			// The flag is set after the trigger, and the loop below waits until OnFinishOpenMenu
			// resets it.
			isInAnimation = true;
			
			while (isInAnimation)
				yield return null;
		}
	}

	/// <summary>
	/// Unlike OpenMenu, this always plays the hide animation when an Animator exists.
	/// </summary>
	public IEnumerator CloseMenu()
	{
		while (isInAnimation)
			yield return null;

		if (animator == null)
		{
			OnStartCloseMenu();
			OnFinishCloseMenu();
		}
		else
		{
			animator.SetTrigger("HideMenu");
			isInAnimation = true;
			
			while (isInAnimation)
				yield return null;
		}
	}
	
	public virtual bool CanSeeThrough()
	{
		return false;
	}
	
	#region Call Backs
	
	public virtual void OnCreateMenu()
	{
	}
	
	public virtual void OnDestroyMenu()
	{
	}
	
	public virtual void OnStartOpenMenu()
	{
	}
	
	public virtual void OnFinishOpenMenu()
	{
		isInAnimation = false;
		isMenuShow = true;
	}
	
	public virtual void OnStartCloseMenu()
	{
		LoopFramework.LoopWrapper.Instance.HideAllAds();
		isMenuShow = false;
	}

	public virtual void OnFinishCloseMenu()
	{
		isInAnimation = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Realtime waiting lets the delay finish even while Time.timeScale is zero.
	/// </summary>
	private IEnumerator CloseMenuDelay_End(float delay, bool destroy)
	{
		yield return new WaitForSecondsRealtime(delay);
		OnFinishCloseMenu();
		isInAnimation = false;
		if (destroy)
		{
			OnDestroyMenu();
			GameObject.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Skips the Animator entirely and simply deactivates the menu, immediately or after the delay.
	/// </summary>
	public IEnumerator CloseMenuDelay(float delay = 0f, bool destroy = false)
	{
		while (isInAnimation)
			yield return null;

		OnStartCloseMenu();

		if (delay > 0f)
		{
			// Holding the flag makes other open or close calls wait out the delay.
			isInAnimation = true;
			StartCoroutine(CloseMenuDelay_End(delay, destroy));
		}
		else
		{
			OnFinishCloseMenu();
			if (destroy)
			{
				OnDestroyMenu();
				GameObject.Destroy(gameObject);
			}
		}
	}

	public IEnumerator CloseMenuWithAnimation(float delay = 0f, bool destroy = false)
    {
		while (isInAnimation)
			yield return null;

		if (animator == null)
		{
			OnStartCloseMenu();
			
			if (delay > 0f)
			{
				isInAnimation = true;
				StartCoroutine(CloseMenuDelay_End(delay, destroy));
			}
			else
			{
				OnFinishCloseMenu();
				if (destroy)
				{
					OnDestroyMenu();
					GameObject.Destroy(gameObject);
				}
			}
		}
		else
		{
			// In this branch the delay is ignored, and destruction waits for OnFinishCloseMenu to
			// clear the flag.
			animator.SetTrigger("HideMenu");
			OnStartCloseMenu();
			            
			isInAnimation = true;
            while(isInAnimation)
            	yield return null;
            
			if (destroy)
			{
				OnDestroyMenu();
				GameObject.Destroy(gameObject);
			}
		}
    }
	
	#endregion
	
	#region Utils
	
	public void SetButtonsEnable(bool enable)
	{
		// Inactive buttons are skipped here. Each button needs a Graphic component, or the next
		// line fails.
		CustomButton[] buttons = this.transform.GetComponentsInChildren<CustomButton>();
		foreach (CustomButton button in buttons)
		{
			button.gameObject.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = enable;
		}
	}
	
	public void SetButtonEnable(string name, bool enable)
	{
		CustomButton[] buttons = this.transform.GetComponentsInChildren<CustomButton>(true);
		foreach (CustomButton button in buttons)
		{
			// This is a case-sensitive match, and every button with that name is activated, even
			// if enable is false.
			if (String.Compare(button.name, name) == 0)
			{
				button.gameObject.SetActive(true);
				button.gameObject.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = enable;
			}
		}
	}
	
	#endregion
	
	#region BackButton
	
	public virtual void OnBackPressed()
	{
		// By default the back press pops the top menu through UIManager, passing null.
		UIManager.Instance.PopMenu(null);
	}
	
	public virtual void OnMenuPressed()
	{
	}
	
	#endregion

	#region GameCallback
	
	public virtual void OnGamePaused()
	{
	}
	
	public virtual void OnGameResumed()
	{
	}
	
	#endregion
}
