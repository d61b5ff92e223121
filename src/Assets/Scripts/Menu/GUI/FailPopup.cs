/*
 * Error popup whose title SetUp picks from the failure type; when PopupManager.isPopup is false it
 * hides the menu GUI, or else the game GUI, on build and shows the same one again on close.
 */
using UnityEngine;


public class FailPopup : PopupBase
{
    public TextMesh titleText;
	
	public override void BuildGUI()
	{
		if (PopupManager.instance.isPopup == false)
		{
			// The menu GUI takes priority; the game GUI is touched only when no MenuGUI instance
			// exists.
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

    /// <summary>
    /// Each listed FailPopupTypes value maps to one localized key; any other value leaves the
    /// existing title text unchanged.
    /// </summary>
    public void SetUp(FailPopupTypes type)
    {
        switch (type)
        {
            case FailPopupTypes.SERV:
                titleText.text = LocaleManager.GetText("GooglePlayFail");
                break;
            case FailPopupTypes.FB:
                titleText.text = LocaleManager.GetText("FacebookFail");
                break;
            case FailPopupTypes.TWITTER:
                titleText.text = LocaleManager.GetText("TwitterFail");
                break;
            case FailPopupTypes.INET:
                titleText.text = LocaleManager.GetText("InternetFail");
                break;
            case FailPopupTypes.G_P:
                titleText.text = LocaleManager.GetText("GooglePlusFail");
                break;
        }
    }

	private void OnOK()
	{
		PopupManager.instance.HidePopup(this);
	}
}
