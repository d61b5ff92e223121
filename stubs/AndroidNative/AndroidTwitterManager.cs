// Stand-in for the Android Native plugin's AndroidTwitterManager: Init keeps the app's key and secret; nothing logs in.
public class AndroidTwitterManager : Singleton<AndroidTwitterManager>
{
	public string consumerKey { get; private set; }
	public string consumerSecret { get; private set; }

	public void Init(string consumerKey, string consumerSecret)
	{
		this.consumerKey = consumerKey;
		this.consumerSecret = consumerSecret;
	}
}
