/*
 * Lists every achievement as a grid of AchievmentButton tiles with an earned count in the title.
 * BuildGUI builds the grid, subscribes Recreate to the Google Play "achievement_updated" event,
 * and adds the achievements and leaderboard buttons. Recreate unsubscribes, destroys the tiles and
 * rebuilds them once, and _removed then tells CloseGUI the listener is already gone. OnAch and
 * OnLb check network and Google Play connection before opening the platform UI.
 */
using UnityEngine;

/// <summary>
/// This class contains all achievemnts which have current state - achived or not
/// If we re pressed on button we have to show achievments dlg with all needed information
/// </summary>
public class AchievmentsPopup : PopupBase
{
    #region Public Members

    public Object buttonPrefab;
    public TextMesh titleText;
    public Transform parent;
    public Transform scrollGag;

    #endregion

    #region Private Members

    /// <summary>
    /// Set once Recreate has unsubscribed, so CloseGUI does not remove the listener a second time.
    /// </summary>
    private bool _removed;

    #endregion


    #region Public Methods

    public override void BuildGUI()
    {
        Configure();

        Singleton<GooglePlayManager>.instance.addEventListener("achievement_updated", Recreate);

        //Отрисовка кнопок Achievement и Leaderboard

        CreateButton("Android/ach_button", new Vector3(0.0f, transform.position.y + 5, 0.0f));
        CreateButton("Android/lb_button", new Vector3(0.0f, transform.position.y + 5, 0.0f));
    }

    private void Recreate()
    {
        Singleton<GooglePlayManager>.instance.removeEventListener("achievement_updated", Recreate);
        _removed = true;

        // Only tiles under parent are destroyed; the two buttons from BuildGUI sit under the first
        // child of this popup.
        foreach (AchievmentButton button in parent.GetComponentsInChildren<AchievmentButton>())
            Destroy(button.gameObject);
        Configure();
    }

    protected override void CloseGUI()
    {
        if (!_removed)
            Singleton<GooglePlayManager>.instance.removeEventListener("achievement_updated", Recreate);
    }

    private void Configure()
    {
        AchievementDescription[] achievmnets = AchManager.instance.allAchievments;
        titleText.text = LocaleManager.GetText("Achievements.title") + ": " +
                         AchManager.instance.doneAchievements.Length + "/" + achievmnets.Length;

        const int columns = 5;
        const float scale = 70f;

        for (int i = 0; i < achievmnets.Length; i++)
        {
            GameObject btn = Instantiate(buttonPrefab) as GameObject;
            btn.GetComponent<AchievmentButton>().Configure(achievmnets[i]);
            
			btn.transform.parent = parent;
            // Five columns 70 units apart are centred on x: column = i % 5 and x = 70 * (column -
            // 2). The z coordinate drops 70 per row from 100. For example, i = 7 gives column 2, x
            // = 0, and z = (2 - 7) / 5 * 70 + 100 = 30.
            btn.transform.localPosition = new Vector3(scale * ((i % columns) - (columns - 1) * 0.5f), 0f,
                                                                     ((float) (i%columns) - (float)i)/(float)columns*scale + 100f);
			btn.transform.localEulerAngles = new Vector3(270, 180, 0);

            // display last achievement near scroll gag
		    if (i == achievmnets.Length - 1)
		    {
		        // The scroll gag is placed 100 world units in z beyond the last tile.
		        scrollGag.position = btn.transform.position + new Vector3(0f, 0f, 100f);
		    }
		}
	}

    private void CreateButton(string path, Vector3 pos)
    {
        GameObject button = Instantiate(Resources.Load(path), pos, Quaternion.Euler(new Vector3(270,180,0))) as GameObject;
        button.transform.parent = transform.GetChild(0);
            
        button.GetComponent<GolButton>().target = this.gameObject;
    }
    #endregion

    #region Private Methods

    void OnAch()
    {
            // Offline shows the internet failure popup. Not connected to Google Play shows the
            // G_PLUS popup. Only a connected state opens the achievements UI.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                    PopupManager.instance.ShowFailPopup(FailPopupTypes.INET);
                    return;
            }
            if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
            {
                    PopupManager.instance.ShowPopup(PopupTypes.G_PLUS);
                    return;
            }
            if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
            {
                    Singleton<GooglePlayManager>.instance.showAchivmentsUI();
            }
    }

    void OnLb()
    {
            // Same checks as OnAch, ending in the leaderboards UI.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                    PopupManager.instance.ShowFailPopup(FailPopupTypes.INET);
                    return;
            }
            if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
            {
                    PopupManager.instance.ShowPopup(PopupTypes.G_PLUS);
                    return;

            }
            if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
            {
                    Singleton<GooglePlayManager>.instance.showLeaderBoardsUI();
            }
    }
    private void OnBack()
    {
        PopupManager.instance.HidePopup(this);
    }
    #endregion
}
