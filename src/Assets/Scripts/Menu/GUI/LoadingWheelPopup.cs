/*
 * Loading wheel popup that, when PopupManager.isPopup is false, hides the menu GUI or else the
 * game GUI on build and shows the same one again on close.
 */
using UnityEngine;

public class LoadingWheelPopup : PopupBase
{	
	public override void BuildGUI()
	{
		if (PopupManager.instance.isPopup == false)
		{
			if(!MenuGUI.isNull) 
			{
				MenuGUI.instance.Hide();
			}
			else if(!GameGUI.isNull)
			{
				GameGUI.instance.gameObject.SetActive(false);
			}
		}
	}
	
	protected override void CloseGUI()
	{
		if (PopupManager.instance.isPopup == false)
		{
			if(!MenuGUI.isNull) 
			{
				MenuGUI.instance.Show();
			}
			else if(!GameGUI.isNull)
			{
				GameGUI.instance.gameObject.SetActive(true);
			}
		}
	}
}
