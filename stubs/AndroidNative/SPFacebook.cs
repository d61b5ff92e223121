// Stand-in for the Android Native plugin's SPFacebook: not logged in; Login is recorded and does not succeed unless a test calls TestLogIn(); feed posts are recorded.
using System.Collections.Generic;
using UnityEngine;

public class SPFacebookPost
{
	public string toId, link, linkName, linkCaption, linkDescription, picture, actionName, actionLink, reference;
}

public class SPFacebook : Singleton<SPFacebook>
{
	private bool _isInited;
	private bool _isLoggedIn;

	public List<string> loginRequests = new List<string>();
	public List<SPFacebookPost> posts = new List<SPFacebookPost>();

	public bool IsLoggedIn { get { return _isLoggedIn; } }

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
		if (!_isLoggedIn)
		{
			Debug.LogWarning("SPFacebook: Post while not logged in");
			return;
		}
		posts.Add(new SPFacebookPost { toId = toId, link = link, linkName = linkName, linkCaption = linkCaption, linkDescription = linkDescription,
			picture = picture, actionName = actionName, actionLink = actionLink, reference = reference });
	}

	// test control: the user logs in
	public void TestLogIn()
	{
		_isLoggedIn = true;
	}
}
