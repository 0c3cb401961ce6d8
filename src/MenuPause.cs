/*
 * Handles the pause menu buttons: resume pops this menu, options pushes the options menu on top,
 * and quit empties the menu stack before opening the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPause : MenuScene
{
	public void OnResumePressed()
	{
		UIManager.Instance.PopMenu();
	}
	
	public void OnQuitPressed()
	{
		// The main menu is pushed only in the completion callback, after every menu has been
		// popped, so it ends up alone on the stack.
		UIManager.Instance.PopAllMenu(() =>
		{
			UIManager.Instance.PushMenu(MenuType.MENU_MAIN);
		});
	}

	public void OnOptionsPressed()
	{
        UIManager.Instance.PushMenu(MenuScene.MenuType.MENU_OPTION);
    }
}
