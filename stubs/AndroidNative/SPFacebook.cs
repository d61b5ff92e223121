// Stand-in for the Android Native plugin's SPFacebook: not logged in; Login is recorded and does not succeed unless a test calls TestLogIn(); the links of feed posts are recorded.
using System.Collections.Generic;
using UnityEngine;

public class SPFacebook : Singleton<SPFacebook>
{
	private bool _isInited;

	public List<string> loginRequests = new List<string>();
	public List<string> postedLinks = new List<string>();

	public bool IsLoggedIn { get; private set; }

	public void Init()
	{
		_isInited = true;
	}

	public void Login(string scopes)
	{
		if (!_isInited)
		{
			Debug.LogWarning("SPFacebook: Login before Init");
			return;
		}
		loginRequests.Add(scopes);
	}

	public void Post(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string actionName, string actionLink, string reference)
	{
		if (!IsLoggedIn)
		{
			Debug.LogWarning("SPFacebook: Post while not logged in");
			return;
		}
		postedLinks.Add(link);
	}

	// test control: the user logs in
	public void TestLogIn()
	{
		IsLoggedIn = true;
	}
}
