/*
 * Shows one achievement from the arguments an AchievmentButton collects. The title and description
 * come from locale keys built from the achievement name. An earned achievement shows its texture
 * and share text. An unearned one shows the unknown icon, hides the social buttons, and shows
 * progress only for cumulative achievements. The social handlers show the internet failure popup
 * when offline.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievmentPopup : PopupBase
{
	#region Public Members

	public TextMesh achievmentTitle;
	public TextMesh achievmentDesc;
	public TextMesh progressText;
	public TextMesh shareText;

	public GameObject achievmentIcon;
	public MeshRenderer mRenderer;
	public GameObject facebookButton;
	public GameObject twitterButton;
	public GameObject levelsButton;

	#endregion

	#region Private Members

	string _achievmentId;
	
	#endregion

	#region Public Methods

	public override void ParseArgs(Dictionary<string, string> args)
	{
		// "Name" is required; a missing key throws from the indexer.
		_achievmentId = args["Name"];
		achievmentTitle.text = LocaleManager.GetText(_achievmentId + ".title");
		achievmentDesc.text = LocaleManager.GetText(_achievmentId + ".desc");

		if (args.ContainsKey("Earned"))
		{
			achievmentIcon.transform.Find("achievement_icon").gameObject.SetActive(true);
			mRenderer.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			mRenderer.sharedMaterial.SetTexture("_MainTex", Resources.Load("Textures/Ach/" + _achievmentId) as Texture);
			progressText.text = string.Empty;
			shareText.text = LocaleManager.GetText("Share");
        }
		else
		{
			// Only AchMegaScore gets the button that opens the levels popup.
			if (_achievmentId == "AchMegaScore")
			{
				levelsButton.SetActive(true);
			}
			
			achievmentIcon.transform.Find("achievement_icon_?").gameObject.SetActive(true);
			// For cumulative achievements the text reads like "Progress: 3/10", and it needs the
			// Progress and Required keys that AchievmentButton adds for unearned items.
			progressText.text = AchManager.instance.IsAchievementCum(_achievmentId) ? 
				LocaleManager.GetText("Progress") + ": " + args["Progress"] + '/' + args["Required"] : 
				string.Empty;
            
			facebookButton.SetActive(false);
			twitterButton.SetActive(false);
		    shareText.text = string.Empty;
		}
	}
	#endregion

	#region Private Methods

	void OnLevels()
	{
	    PopupManager.instance.ShowPopup(PopupTypes.LEVELS);
	}

	void OnBack()
	{
		PopupManager.instance.HidePopup(this);
	}

	void OnFacebook()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupManager.instance.ShowFailPopup(FailPopupTypes.INET);
		}
		else
		{
			SocialManager.instance.FacebookAchievmentPost(_achievmentId);
		}
	}

	void OnTwitter()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupManager.instance.ShowFailPopup(FailPopupTypes.INET);
		}
		else
		{
			SocialManager.instance.TwitterAchievmentPost(_achievmentId);
		}

	}
	#endregion

}
