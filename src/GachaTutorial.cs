/*
 * Tutorial popup for the gacha flow that acts on text commands. ShowIndicator with a parameter
 * makes matching pointing hands visible and hides the rest. HideHUD and ShowHUD toggle the HUD
 * object obtained from UIManager.
 */
using UnityEngine;

public class GachaTutorial : TutorialPopup {
	
	public enum TUTORIAL_HAND_POSITION
	{
		NONE,
		MAIN_MENU,
		GACHA_ROLL,
		GET_REWARD,
		CLOSE_SHOP
	};

	public override void RunCommand(string command, string param)
	{
		if(command.Equals("ShowIndicator"))
		{
			TUTORIAL_HAND_POSITION indicator = TUTORIAL_HAND_POSITION.NONE;
			// An unrecognised parameter leaves NONE, which hides every hand except entries
			// registered with NONE.
			if(param.Equals("mainmenu"))
			{
				indicator = TUTORIAL_HAND_POSITION.MAIN_MENU;
			}
			if(param.Equals("gacharoll"))
			{
				indicator = TUTORIAL_HAND_POSITION.GACHA_ROLL;
			}
			if(param.Equals("getreward"))
			{
				indicator = TUTORIAL_HAND_POSITION.GET_REWARD;
			}
			if(param.Equals("closeshop"))
			{
				indicator = TUTORIAL_HAND_POSITION.CLOSE_SHOP;
			}
			ShowIndicatorHand(indicator);
		}
	}
	
	public override void RunCommand(string command)
	{
		
		if(command.Equals("HideHUD"))
		{
			UIManager.Instance.GetHUD().gameObject.SetActive(false);
		}
		if(command.Equals("ShowHUD"))
		{
			UIManager.Instance.GetHUD().gameObject.SetActive(true);
		}
	}
	
	public void ShowIndicatorHand(TUTORIAL_HAND_POSITION position)
	{
		// Each entry is set active exactly when its position matches, so several entries sharing a
		// position all show together.
		for(int i=0;i<indicatorList.Length;i++)
		{
			if(indicatorList[i].position == position)
			{
				indicatorList[i].handObject.SetActive(true);
			}else
			{
				indicatorList[i].handObject.SetActive(false);
			}
		}
	}

	[System.Serializable]
	public struct IndicatorHand
	{
		public TUTORIAL_HAND_POSITION position;
		public GameObject handObject;
	}
	
	public IndicatorHand[] indicatorList;
}
