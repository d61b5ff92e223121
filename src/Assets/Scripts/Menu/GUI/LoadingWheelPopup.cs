using UnityEngine;

public class LoadingWheelPopup : PopupBase
{	
	public override void BuildGUI()
	{
		if (NonScriptableSingleton<PopupManager>.instance.isPopup == false)
		{
			if(!SingleScript<MenuGUI>.isNull) 
			{
				SingleScript<MenuGUI>.instance.Hide();
			}
			else if(!SingleScript<GameGUI>.isNull)
			{
				SingleScript<GameGUI>.instance.gameObject.SetActive(false);
			}
		}
	}
	
	protected override void CloseGUI()
	{
		if (NonScriptableSingleton<PopupManager>.instance.isPopup == false)
		{
			if(!SingleScript<MenuGUI>.isNull) 
			{
				SingleScript<MenuGUI>.instance.Show();
			}
			else if(!SingleScript<GameGUI>.isNull)
			{
				SingleScript<GameGUI>.instance.gameObject.SetActive(true);
			}
		}
	}
}
