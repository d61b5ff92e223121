/*
 * Quit confirmation popup: OK hides the current popup and then quits the application, and Cancel
 * only hides it.
 */
using UnityEngine;

public class ExitPopup : PopupBase
{
	public TextMesh text;

	public override void BuildGUI()
	{
		text.text = LocaleManager.GetText("exit.text");
	}

	private void OnOK()
	{
		PopupManager.instance.HideCurrentPopup(true);
		Application.Quit();
	}

	private void OnCancel()
	{
		PopupManager.instance.HideCurrentPopup(true);
	}
}
