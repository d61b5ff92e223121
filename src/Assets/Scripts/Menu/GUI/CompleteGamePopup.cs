using UnityEngine;

public class CompleteGamePopup : PopupBase
{
	public TextMesh titleText;
	public TextMesh messageText2;
	public TextMesh shareLabel;

	public override void BuildGUI()
	{
		titleText.text = LocaleManager.GetText("World" + (PlayerProfile.currentLevel.Key + 1) + "Name");
		messageText2.text = LocaleManager.GetText("CompleteWorld3");
		shareLabel.text = LocaleManager.GetText("Share");
		SoundManager.PlaySound("PopUp");

		SingleScript<AchManager>.instance.AchievementDone("AchGameCompleted");
	}

	protected override void CloseGUI()
	{
		SingleScript<CSCompleteWorld>.instance.MoveToWorld(-1);
	}

	public void OnOK()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	public void OnFacebook()
	{
		NonScriptableSingleton<SocialManager>.instance.FacebookWorldPost(PlayerProfile.currentLevel.Key + 1);
	}

	public void OnTwitter()
	{
		NonScriptableSingleton<SocialManager>.instance.TwitterWorldPost(PlayerProfile.currentLevel.Key + 1);
	}
}
