/*
 * Sign-in popup: the sign-in button checks reachability, then listens for "player_connected" and
 * connects. The listener is removed when the player connects, which also closes the popup, or on
 * close if the connection is still pending.
 */
using UnityEngine;

public class GooglePopup : PopupBase
{
	public TextMesh text;
    bool _inProcess;

	public override void BuildGUI()
	{
		text.text = LocaleManager.GetText("google.signin");
	}

	protected override void CloseGUI()
    {
        // _inProcess records whether the listener is still attached, so it is removed here only
        // when no connection was reported.
        if (_inProcess == true)
            Singleton<GooglePlayConnection>.instance.removeEventListener("player_connected", OnPlayerConnected);
    }

    private void OnBack()
    {
        PopupManager.instance.HidePopup(this);
    }

    private void OnGPlus()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            PopupManager.instance.ShowFailPopup(FailPopupTypes.INET);
        else
        {
            _inProcess = true;
            Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", OnPlayerConnected);
            Singleton<GooglePlayConnection>.instance.connect();
        }
    }

    private void OnPlayerConnected()
    {
        Singleton<GooglePlayConnection>.instance.removeEventListener("player_connected", OnPlayerConnected);
        _inProcess = false;
        PopupManager.instance.HidePopup(this);

    }
}
