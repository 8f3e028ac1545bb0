// Stand-in for the Facebook SDK: init, login as a stand-in player, logout, the graph queries
// "me" and "me/friends", score posts kept in memory, feeds and app requests. Every answer comes
// a frame later, as from the network; with no network the answer carries an error.
using System.Collections.Generic;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();

public enum HttpMethod { GET, POST }

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	public class User
	{
		public string id, name;
		public bool installed;
		public User(string id, string name, bool installed) { this.id = id; this.name = name; this.installed = installed; }
	}

	public static readonly User me = new User("1000001", "Player", true);
	public static readonly List<User> friends = new List<User>
	{
		new User("1000002", "Mina", true), new User("1000003", "Joon", true), new User("1000004", "Sora", false),
	};
	public static readonly Dictionary<string, int> scores = new Dictionary<string, int> { { "1000002", 54000 } };
	public static readonly List<string> sent = new List<string>();

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string AppId { get; private set; }
	public static string UserId { get { return IsLoggedIn ? me.id : string.Empty; } }
	public static string AccessToken { get { return IsLoggedIn ? "stand-in-access-token" : string.Empty; } }

	public static void Init(InitDelegate onInitComplete, string appId)
	{
		AppId = appId;
		IsInitialized = true;
		if (onInitComplete != null) Engine.Post(() => onInitComplete());
	}

	/// <summary>
	/// The scope is ignored: with the network up, login always succeeds with no permission prompt,
	/// unlike the SDK, where the user may refuse or cancel.
	/// </summary>
	public static void Login(string scope, FacebookDelegate callback)
	{
		Answer(callback, () =>
		{
			IsLoggedIn = true;
			return "{\"is_logged_in\":true,\"user_id\":\"" + me.id + "\",\"access_token\":\"" + AccessToken + "\"}";
		});
	}

	public static void Logout() { IsLoggedIn = false; }

	// Queries are "path?fields=..."; posting {"score": n} to "me/scores" keeps the player's score.
	public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		string path = query.Split('?')[0].Trim('/');
		Answer(callback, () =>
		{
			if (!IsLoggedIn) return null;
			if (path == "me/scores" && method == HttpMethod.POST)
			{
				scores[me.id] = int.Parse(formData["score"]);
				return "true";
			}
			if (path == "me") return UserJson(me);
			if (path == "me/friends")
			{
				List<string> rows = new List<string>();
				foreach (User f in friends) rows.Add(UserJson(f));
				return "{\"data\":[" + string.Join(",", rows) + "]}";
			}
			return null;
		});
	}

	public static void Feed(string link, string linkName, string linkCaption, string linkDescription, string picture, FacebookDelegate callback)
	{
		Answer(callback, () => Posted("feed " + linkName + " " + link, "{\"id\":\"" + me.id + "_1\"}"));
	}

	/// <summary>
	/// The recipients in to are ignored and the answer's "to" list is always empty, whereas the
	/// SDK's result names the chosen recipients.
	/// </summary>
	public static void AppRequest(string message, string[] to, FacebookDelegate callback)
	{
		Answer(callback, () => Posted("request " + message, "{\"request\":\"1\",\"to\":[]}"));
	}

	static string Posted(string what, string answer)
	{
		if (!IsLoggedIn) return null;
		sent.Add(what);
		return answer;
	}

	static string UserJson(User u)
	{
		string json = "{\"id\":\"" + u.id + "\",\"name\":\"" + u.name + "\",";
		if (u.installed) json += "\"installed\":true,";
		int score;
		if (scores.TryGetValue(u.id, out score)) json += "\"scores\":{\"data\":[{\"score\":" + score + "}]},";
		return json + "\"picture\":{\"data\":{\"is_silhouette\":true,\"url\":\"\"}}}";
	}

	delegate string Work();

	static void Answer(FacebookDelegate callback, Work work)
	{
		Engine.Post(() =>
		{
			string text = null, error = null;
			if (Application.internetReachability == NetworkReachability.NotReachable) error = "network unreachable";
			else
			{
				text = work();
				if (text == null) error = IsLoggedIn ? "unknown request" : "not logged in";
			}
			if (callback != null) callback(new FBResult(text ?? string.Empty, error));
		});
	}

	// A fresh device: not initialized, logged out, no score posted.
	public static void Reset()
	{
		IsInitialized = IsLoggedIn = false;
		scores.Clear();
		scores["1000002"] = 54000;
		sent.Clear();
	}
}
