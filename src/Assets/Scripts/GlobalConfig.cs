/*
 * Holds the game's fixed settings (version, service keys, save paths) and gives access to the
 * achievement table stored in Resources at Data/Achievements.
 */
using UnityEngine;

public static class GlobalConfig
{
	public const string VERSION = "1.0";

	public const string FLURRY_API_KEY_ANDROID = "YOUR_FLURRY_API_KEY";
	public const string PH_TOKEN = "YOUR_PLAYHAVEN_TOKEN";
	public const string PH_SECRET = "YOUR_PLAYHAVEN_SECRET";
	public const string TWITTER_APP_KEY = "YOUR_TWITTER_APP_KEY";
	public const string TWITTER_APP_SECRET = "YOUR_TWITTER_APP_SECRET";

	public const string PURHASE_DB_PATH = "Purchases";
	public const string TIMES_DB_PATH = "Times";
	private const string ACHIEVMENTS_DB_PATH = "Data/Achievements";

	/// <summary>
	/// Loads the asset anew on every read with no caching, and gives null if the resource is
	/// absent.
	/// </summary>
	public static TextAsset achievmentsDB
	{
		get { return Resources.Load<TextAsset>(ACHIEVMENTS_DB_PATH); }
	}
}
