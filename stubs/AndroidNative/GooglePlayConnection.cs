// Stand-in for the Android Native plugin's GooglePlayConnection: the Google Play sign-in. It never connects by itself: connect() waits for a test's TestConnectPlayer().
public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
	private GPConnectionState _state = GPConnectionState.STATE_DISCONNECTED;

	public static GPConnectionState state { get { return instance._state; } }

	public void connect()
	{
		if (_state == GPConnectionState.STATE_DISCONNECTED)
			_state = GPConnectionState.STATE_CONNECTING;
	}

	// test control: the player signs in
	public void TestConnectPlayer()
	{
		_state = GPConnectionState.STATE_CONNECTED;
		dispatch("player_connected");
	}
}
