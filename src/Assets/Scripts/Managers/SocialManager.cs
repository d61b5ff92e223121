/*
 * Shares achievements and completed worlds on Facebook and Twitter, attaching an image hosted
 * under IMG_LINK. Each public post method logs the attempt to analytics and shows a fail popup
 * when the device has no network. Otherwise it builds localized text and an image URL, then hands
 * off to the step for that network. Twitter sharing opens a tweet-compose URL in the browser,
 * while Facebook sharing goes through the SPFacebook plugin, which Load must initialize first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialManager : NonScriptableSingleton<SocialManager>
{
	private const string PRODUCTION_FB_NAME = "God of Light";
	private const string PRODUCTION_TW_NAME = "@ExampleGamePage";

	public const string FB_LINK = "https://www.facebook.com/examplegamepage";
	public const string FB_APP_LINK = "fb://page/FACEBOOK_PAGE_ID";
	
	public const string TW_LINK = "https://mobile.twitter.com/ExampleGamePage";
	public const string TW_APP_LINK = "twitter://user?screen_name=ExampleGamePage";

	private const string IMG_LINK = "https://pbs.twimg.com/media/";
	private const string FILE_EXT = ".png";
	/// <summary>
	/// Maps achievement ids to image file names; GetImgLink(string) throws KeyNotFoundException for
	/// any id not listed here.
	/// </summary>
	private Dictionary<string, string> _achLinks;
	/// <summary>
	/// Image file names indexed by zero-based world, with five entries.
	/// </summary>
	private string[] _worldLinks;

	public SocialManager()
	{
		_achLinks = new Dictionary<string, string>
		{
			{"AchWorldCompleted0", "BihYxgnCAAAkGWW"},
			{"AchWorldCompleted1", "BihY1swCAAAB5jo"},
			{"AchWorldCompleted2", "BihY6ShCEAAT4md"},
			{"AchWorldCompleted3", "Bu1C7LGIIAAK-VW"},
			{"AchWorldCompleted4", "Bu1C9e0IUAAMqy1"},
			{"AchAllStartWorld0", "BihW4juCMAEx76f"},
			{"AchAllStartWorld1", "BihW7bHCYAEsn2K"},
			{"AchAllStartWorld2", "BihW947CIAA5ohH"},
			{"AchAllStartWorld3", "Bu1B-isIAAEBuDZ"},
			{"AchAllStartWorld4", "Bu1CBADIQAArCy9"},
			{"AchAllEnergyWorld0", "BihWtblCQAASAzb"},
			{"AchAllEnergyWorld1", "BihWv2fCAAAnQ7a"},
			{"AchAllEnergyWorld2", "BihWyxvCYAESrua"},
			{"AchAllEnergyWorld3", "Bu1B4OcIIAASBQJ"},
			{"AchAllEnergyWorld4", "Bu1B6qqIgAAVAMr"},
			{"AchColors", "BihXKrgCAAAJ9we"},
			{"AchTutorCompleted", "BihYs8oCQAABIf_"},
			{"AchFireflies", "BihXNcUCEAAwFL_"},
			{"AchHOARDER", "BihXP4cCEAAPHeb"},
			{"AchMIRROR", "BihXUraCIAEgyjZ"},
			{"AchPRISM", "BihYof1CEAEEzAL"},
			{"AchBLACK_HOLE", "BihXASGCMAAvxl2"},
			{"AchLENS", "BihXSY2CMAAZzR0"},
			{"AchBUTTON", "BihXFD_CcAAcXzV"},
			{"AchPORTAL", "BihYkciCAAAwdyu"},
			{"AchCloudlet", "BihXH70CcAEwn9K"},
			{"AchCONSTRUCTION", "Bu1CFHkIIAAmDsS"},
			{"AchDARK_LENS", "Bu1CHUMIcAAZF29"},
			{"AchICE_LENS", "Bu1CpAYCAAATz2y"},
			{"AchSPOTLIGHT_DARK", "Bu1C1M0CMAAvWgK"},
			{"AchSPOTLIGHT_ICE", "Bu1C375IMAA63rX"},
			{"AchGameCompleted", "Bu1CgP8CAAAnB8_"},
			{"AchAllEnergy", "Bu1B1kwIcAEnjo_"},
			{"AchEverything", "Bu1CKxtIUAA9HVB"},
			{"AchMegaScore", "Bu1CwLsCYAEy99r"},
		};
		
		_worldLinks = new string[]
		{
			"BihWgKxCYAEeW9n",
			"BihWoZeCYAErDUT",
			"BihWrACCUAAsZQI",
			"Bu1BKDjCIAEwUpk",
			"Bu1BVVlCcAA8cr-"
		};
	}

	/// <summary>
	/// Initializes both social plugins and must be called before any post method; the Twitter keys
	/// come from GlobalConfig.
	/// </summary>
	public void Load()
	{
		Singleton<SPFacebook>.instance.Init();
		Singleton<AndroidTwitterManager>.instance.Init(GlobalConfig.TWITTER_APP_KEY, GlobalConfig.TWITTER_APP_SECRET);
	}

	public void FacebookAchievmentPost(string achievmentId)
	{
		// Analytics are logged before the connectivity check, so offline attempts are counted too.
		AnalyticsManager.LogFacebook("Achievment post");
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupManager.instance.ShowFailPopup(FailPopupTypes.FB, true);
		}
		else
		{
			fbPost(achievmentId);
		}
	}

	public void FacebookWorldPost(int world)
	{
		// The same flow as the achievement post, but keyed by world number.
		AnalyticsManager.LogFacebook("World post");
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupManager.instance.ShowFailPopup(FailPopupTypes.FB, true);
		}
		else
		{
			fbPost(world);
		}
	}

	public void TwitterAchievmentPost(string achievmentId)
	{
		AnalyticsManager.LogTwitter("Achievment post");
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupManager.instance.ShowFailPopup(FailPopupTypes.TWITTER, true);
		}
		else
		{
			twPost(achievmentId);
		}
	}

	public void TwitterWorldPost(int world)
	{
		AnalyticsManager.LogTwitter("World post");
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupManager.instance.ShowFailPopup(FailPopupTypes.TWITTER, true);
		}
		else
		{
			twPost(world);
		}
	}

	private string GetImgLink(int world)
	{
		return IMG_LINK + _worldLinks[world] + FILE_EXT;
	}

	private string GetImgLink(string achievmentId)
	{
		return IMG_LINK + _achLinks[achievmentId] + FILE_EXT;
	}

	/// <summary>
	/// Here world is one-based: the locale key uses it as given, while the image index is world -
	/// 1, so world 1 selects _worldLinks[0]. The text reuses the Facebook locale key and appends
	/// the Twitter handle.
	/// </summary>
	private void twPost(int world)
	{
		string text = LocaleManager.GetText("Facebook.World" + world + "Post") + " " + PRODUCTION_TW_NAME + " ";
		StartTwitterBacchanalia(text, GetImgLink(world - 1));
	}

	private void twPost(string achId)
	{
		// The achievement tweet uses one shared localized sentence, and only the image differs per
		// achievement.
		string text = LocaleManager.GetText("Facebook.AchievmentPost") + " " + PRODUCTION_TW_NAME + " ";
		StartTwitterBacchanalia(text, GetImgLink(achId));
	}

	private void StartTwitterBacchanalia(string message, string imgUrl)
	{
		// The message and image URL are joined and escaped into a single text parameter, so the
		// image URL travels inside the tweet text.
		Application.OpenURL("http://twitter.com/intent/tweet" +
							"?text=" + UnityEngine.WWW.EscapeURL(message + imgUrl));
	}

	private void fbPost(int world)
	{
		// Uses the same one-based world convention as twPost: the name and caption keys use world,
		// and the image uses world - 1.
		string name = LocaleManager.GetText("World" + world + "Name");
		string caption = LocaleManager.GetText("Facebook.World" + world + "Post");
		StartFacebookBacchanalia(name, caption, GetImgLink(world - 1));
	}

	private void fbPost(string achId)
	{
		// The achievement title comes from the locale key formed by appending .title to the id.
		string name = LocaleManager.GetText(achId + ".title");
		string caption = LocaleManager.GetText("Facebook.AchievmentPost");
		StartFacebookBacchanalia(name, caption, GetImgLink(achId));
	}

	private void StartFacebookBacchanalia(string cpt, string dscr, string url)
	{
		// When the player is not logged in, this only starts a login asking for email and publish
		// permissions and posts nothing, so the user has to share again after logging in.
		if (!Singleton<SPFacebook>.instance.IsLoggedIn)
		{
			Singleton<SPFacebook>.instance.Login("email,publish_actions");
		}
		else
		{
			// cpt and dscr receive the localized name and caption, FB_LINK and the page name fill
			// the link fields, and the remaining text arguments are left empty.
			Singleton<SPFacebook>.instance.Post(string.Empty, FB_LINK, PRODUCTION_FB_NAME, cpt, dscr, url, string.Empty , string.Empty, string.Empty);
		}
	}
}
