/*
 * Final-world completion popup: it shows localized title, message and share text, plays a sound,
 * grants the game-completed achievement when built, and on close calls
 * CSCompleteWorld.MoveToWorld(-1).
 */
using UnityEngine;

public class CompleteGamePopup : PopupBase
{
	public TextMesh titleText;
	public TextMesh messageText2;
	public TextMesh shareLabel;

	public override void BuildGUI()
	{
		// Key is zero-based, so Key 2 reads "World3Name"; the share handlers pass the same 1-based
		// number.
		titleText.text = LocaleManager.GetText("World" + (PlayerProfile.currentLevel.Key + 1) + "Name");
		messageText2.text = LocaleManager.GetText("CompleteWorld3");
		shareLabel.text = LocaleManager.GetText("Share");
		SoundManager.PlaySound("PopUp");

		AchManager.instance.AchievementDone("AchGameCompleted");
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
