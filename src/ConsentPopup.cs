/*
 * A dialog popup whose back press never closes it and only shows the cannot-go-back notice.
 */
using UnityEngine;

public class ConsentPopup : DialogPopup
{
	 
    public override void OnBackPressed()
    {
        LoopFramework.Utility.ShowCannotGoBack();
    }
}
