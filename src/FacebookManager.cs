/*
 * Routes the game's Facebook calls through one lazily created instance to the static FB SDK. Each
 * callback of the manager's own delegate type is converted to the SDK's type through Wrap.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's access to the Facebook SDK, reached through GetInstance().
/// </summary>
public class FacebookManager
{
	public delegate void FacebookDelegate(FBResult result);

	static FacebookManager _instance = null;

	public static FacebookManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new FacebookManager();
		}
		return _instance;
	}

	public string AppId { get { return FB.AppId; } }
	public string UserId { get { return FB.UserId; } }
	public string AccessToken { get { return FB.AccessToken; } }

	public void Init(string appId)
	{
		FB.Init(OnInitComplete, appId);
	}

	void OnInitComplete()
	{
		Debug.Log("FB.Init completed");
	}

	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	public void Login(FacebookDelegate cb)
	{
		FB.Login("publish_actions", Wrap(cb));
	}

	public void Logout()
	{
		FB.Logout();
	}

	public void API(string path, string fields, FacebookDelegate cb)
	{
		// Fields go in the query string: path "me" with fields "id,name" requests
		// "me?fields=id,name".
		FB.API(path + "?fields=" + fields, HttpMethod.GET, Wrap(cb));
	}

	public void Feed(string name, string caption, string description, string link, string picture, FacebookDelegate cb)
	{
		// FB.Feed takes the link first, so the arguments are reordered here.
		FB.Feed(link, name, caption, description, picture, Wrap(cb));
	}

	public void Request(string message, string[] to, FacebookDelegate cb)
	{
		FB.AppRequest(message, to, Wrap(cb));
	}

	public void ScoreUpdate(int score, FacebookDelegate cb)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		// The score is sent as a string form field.
		form["score"] = "" + score;
		FB.API("me/scores", HttpMethod.POST, Wrap(cb), form);
	}

	static global::FacebookDelegate Wrap(FacebookDelegate cb)
	{
		// A null callback stays null, so the SDK is given no callback at all.
		if (cb == null)
			return null;
		return result => cb(result);
	}
}
