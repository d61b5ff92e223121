/*
 * Main menu popup: on build it shows the energy count and keeps it current through
 * PurchaseProcessor.UpdateEnergy_Event until close, opens the "main_menu" placement, sets the shop
 * button's visibility and logs analytics. Its buttons open other popups, start play, or open
 * social pages after a reachability check.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuPopup : PopupBase
{
	public GameObject fireflyButton;
    public GameObject facebookButton;
    public GameObject twitterButton;
    public GameObject gameCenterButton;
    public GameObject elnodorButton;
	public TextMesh counterFF;
	public GameObject amazonDestroy;
	
	public GameObject[] amazonMove;
	
	public override void BuildGUI()
	{
		counterFF.text = FireflyManager.instance.energy.ToString();
		// Paired with the removal in CloseGUI.
		PurchaseProcessor.UpdateEnergy_Event += OnUpdateEnergy;
	
		PlayhavenWrapper.instance.OpenPlacement("main_menu");

        CheckBtn();
		AnalyticsManager.LogEventSimple("Go to main menu");
	}

    public override void RefreshGUI()
    {
        CheckBtn();
    }

    protected override void CloseGUI()
    {
        PurchaseProcessor.UpdateEnergy_Event -= OnUpdateEnergy;
    }

    public void OnPlay()
    {
        // Outside the opening cutscene scene, Play zooms the camera and logs the 1-based world
        // number; in that scene it starts the cutscene if it has not finished. Either way the
        // popup then hides.
        if (Application.loadedLevelName != "CSOpening")
        {
            CameraController.instance.ZoomToCurrent();

            AnalyticsManager.LogEventWithArgs("Go to level select menu", new Dictionary<string, string>() { { "TREE_NAME: ", (MainMenuManager.instance.currentWorldNum + 1).ToString() } });
        }
        else
        {
            if (!CSOpenCutscene.instance.isFinished)
            {
              CSOpenCutscene.instance.StartCS();
            }
        }

        PopupManager.instance.HidePopup(this);
    }

    /// <summary>
    /// Settings opens another popup without hiding this one, unlike Play.
    /// </summary>
    public void OnSettings() { PopupManager.instance.ShowPopup(PopupTypes.SETTINGS); }

	private void OnFirefly() { PopupManager.instance.ShowPopup(PopupTypes.FIREFLY); }
    
	private void OnUpdateEnergy() { counterFF.text = FireflyManager.instance.energy.ToString(); }

    private void OnGameCenter()
    {
        AnalyticsManager.LogEventSimple("GameCenter visit"); 
		PopupManager.instance.ShowPopup(PopupTypes.ACHIEVMENTS);
    }

    private void OnElnodor()
    {
        AnalyticsManager.LogEventSimple("Go to Moregames");

        // With no network a fail popup is shown instead of the placement; the analytics event is
        // logged either way.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            PopupManager.instance.ShowFailPopup(FailPopupTypes.INET);
        else PlayhavenWrapper.instance.OpenPlacement("mg_widget");
    }

    private void OnFacebook()
    {
        AnalyticsManager.LogFacebook("Open page");

        if (Application.internetReachability == NetworkReachability.NotReachable)
            PopupManager.instance.ShowFailPopup(FailPopupTypes.FB);
        else OpenFacebook();
    }

    private void OnTwitter()
    {
        AnalyticsManager.LogTwitter("Open page");

        if (Application.internetReachability == NetworkReachability.NotReachable)
            PopupManager.instance.ShowFailPopup(FailPopupTypes.TWITTER);
        else OpenTwitter();
    }

	void OnApplicationPause (bool pause)
	{
	}

    void OpenFacebook()
    {
        // Opens the installed app through its own link scheme when SysCommon finds the package,
        // otherwise the web page.
        if (SysCommon.IsPackageAppPresent("com.facebook.katana"))
            Application.OpenURL("fb://page/000000000000000"); 
        else Application.OpenURL("https://www.facebook.com/examplegamepage");       
    }
    
    void OpenTwitter()
    {
        if (SysCommon.IsPackageAppPresent("com.twitter.android"))
            Application.OpenURL("twitter://user?screen_name=ExampleGameAccount");
        else Application.OpenURL("https://mobile.twitter.com/ExampleGameAccount");
    }

    void CheckBtn()
    {
        // The shop button is shown when PlayerProfile entry [0][6] is completed or
        // FireflyManager.isFireflyAvailable is true, and hidden otherwise.
        if (PlayerProfile.instance[0][6].levelState == LevelState.COMPLETED || FireflyManager.isFireflyAvailable)
        {
            fireflyButton.SetActive(true);
        }
        else
        {
            fireflyButton.SetActive(false);
        }
    }
}
