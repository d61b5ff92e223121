/*
 * World completion popup that sets a localized title and share label and plays a sound on build;
 * closing calls CSCompleteWorld.MoveToWorld(-1), and the share buttons post the 1-based world
 * number.
 */
using UnityEngine;

public class CompletePopup : PopupBase
{
	public TextMesh titleLabel;
	public TextMesh shareLabel;

	public override void BuildGUI()
	{
		// Key 0 gives "World1Name".
		titleLabel.text = LocaleManager.GetText("World" + (PlayerProfile.currentLevel.Key + 1) + "Name");
		shareLabel.text = LocaleManager.GetText("Share");

		SoundManager.PlaySound("PopUp");
	}

	protected override void CloseGUI()
	{
		CSCompleteWorld.instance.MoveToWorld(-1);
	}

	public void OnOK()
	{
		PopupManager.instance.HidePopup(this);
	}

	public void OnFacebook()
	{
		SocialManager.instance.FacebookWorldPost(PlayerProfile.currentLevel.Key + 1);
	}

	public void OnTwitter()
	{
		SocialManager.instance.TwitterWorldPost(PlayerProfile.currentLevel.Key + 1);
	}
}
