// The title, the loading screen, Facebook on the title with the game server, the Facebook test
// screen and LibTest's calls, through the scenes the host builds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the title, loading and Facebook test scenes, then checks the ad calls, saved preferences,
/// profile data and server requests each step produces. Title loads the title scene with a
/// restarted game server and cleared ad calls, with or without Facebook enabled. A Facebook login
/// takes two taps on the same button: one logs into Facebook, the other into the game server.
/// Requests reads the server's log from a given index, so a test can look at only the calls one
/// action made.
/// </summary>
public class LoginTests
{
	const string AdUrl = "http://ads.example/banner.php?gamecode=7&area=KR&os=aos";

	static UILogin Title(bool facebook = false)
	{
		AdMobPlugin.Reset();
		GameServer.Stop();
		// Stopping before starting means a test that stopped the server begins again with it
		// running.
		GameServer.Start();
		GlobalData.useFacebook = facebook;
		Engine.LoadScene("login");
		Host.Frames(2);
		return Host.Find("UILogin").GetComponent<UILogin>();
	}

	static string Text(string path) { return Host.Find(path).GetComponent<exSpriteFont>().text; }

	static string Get(string query)
	{
		WWW www = new WWW("http://game-server.example/" + query);
		// One frame lets the request finish before its text is read.
		Host.Frames(1);
		return www.text;
	}

	/// <summary>
	/// Keeps only the text before the first '&amp;', so
	/// "/friend_list.php?uid=1000001&amp;cmd=1&amp;fuids=…" compares as
	/// "/friend_list.php?uid=1000001".
	/// </summary>
	static List<string> Requests(int from) { return GameServer.requests.Skip(from).Select(r => r.Split('&')[0]).ToList(); }

	[Fact]
	public void TitleRunsTheAdStepsThenATapLoadsTheLoadingScreen()
	{
		Harness.Start();
		Title();
		// A tap at the screen centre followed by 2.5 s runs the title's ad steps. An interstitial
		// is created and requested, and the in-house ad page opens once.
		Host.Tap(new Vector2(640, 360));
		Host.Seconds(2.5f);
		Assert.Equal(new[] { "CreateInterstitialView", "RequestInterstitial" }, AdMobPlugin.calls);
		Assert.Equal(new[] { AdUrl }, UnityPlayer.currentActivity.opened);
		Assert.False(Host.Find("jalridex").activeSelf);
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("SaveLastTime"));
		// The first line of Host.Show names the current scene, so the title is still up after the
		// ads.
		Assert.Equal("scene login", Host.Show().Split('\n')[0]);
		Host.Tap(new Vector2(640, 360));
		Assert.Equal("lobby", GlobalData.LoadNextScene);
		Assert.Equal("loading", Engine.sceneName);
		Harness.NoErrors();
	}

	[Fact]
	public void InHouseAdShowsOncePerDay()
	{
		Harness.Start();
		// With today's time saved, no ad page opens. A time one day back shows the ad again.
		PlayerPrefs.SetString("SaveLastTime", DateTime.Now.ToString());
		Title();
		Host.Tap(new Vector2(640, 360));
		Host.Seconds(2.5f);
		Assert.Empty(UnityPlayer.currentActivity.opened);
		Assert.False(Host.Find("jalridex").activeSelf);

		PlayerPrefs.SetString("SaveLastTime", DateTime.Now.AddDays(-1).ToString());
		Title();
		Host.Tap(new Vector2(640, 360));
		Host.Seconds(2.5f);
		Assert.Single(UnityPlayer.currentActivity.opened);
		Harness.NoErrors();
	}

	[Fact]
	public void LoadingShowsATipAndLoadsTheNextScene()
	{
		Harness.Start();
		GlobalData.LoadNextScene = "lobby";
		Engine.LoadScene("loading");
		Host.Frames(1);
		// The tip is one of the first three GameTip strings.
		Assert.Contains(Host.Find("TipText").GetComponent<TextMesh>().text, new[] { 0, 1, 2 }.Select(i => GlobalData.GetString("GameTip", i)));
		Assert.Equal("Loading...", Host.Find("loading").GetComponent<TextMesh>().text);
		// Two more frames move on to the scene named in LoadNextScene.
		Host.Frames(2);
		Assert.Equal("lobby", Engine.sceneName);
		Harness.NoErrors();
	}

	[Fact]
	public void TitleTextsAndSpritesTakeTheLocalCode()
	{
		Harness.Start();
		Title();
		Assert.Equal("Play", Host.Find("btnPlay/label").GetComponent<TextMesh>().text);
		GameObject touch = Host.Find("touchtostart");
		exSprite sprite = touch.GetComponent<exSprite>();
		// An English system language picks the _en atlas and the _en animation.
		Assert.Same(Resources.Load("LocalizeAtlas_en"), sprite.atlas);
		Assert.Equal("touchtostart", sprite.GetCurrentElement().name);
		Assert.Equal("touchtostart_en", touch.GetComponent<exSpriteAnimation>().playing);
		Harness.NoErrors();
	}

	static void PressFacebookTwice()
	{
		// The first tap logs into Facebook and relabels the button "fb_login". The second logs
		// into the game server, which is given half a second.
		Host.Tap("btnFBLogin");
		Host.Frames(1);
		Assert.True(FB.IsLoggedIn);
		Assert.Equal("fb_login", Text("btnFBLogin/text"));
		Host.Tap("btnFBLogin");
		Host.Seconds(0.5f);
	}

	[Fact]
	public void FacebookOnTheTitleLogsInThenReachesPlay()
	{
		Harness.Start();
		Title(true);
		Assert.True(FB.IsInitialized);
		Assert.Equal(GlobalData.FacebookAppID, FB.AppId);
		PressFacebookTwice();
		Assert.Equal("login", Engine.sceneName);
		Assert.Equal("PLAY", Text("btnFBLogin/text"));
		Assert.False(Host.Find("LoadingPanel").activeSelf);
		// The login makes a single server call, with cmd=0.
		Assert.Equal(new[] { "/login.php?cmd=0" }, Requests(0));
		UserProfile profile = UserProfile.Instance();
		Assert.Equal("1000001", profile.fid);
		Assert.Equal(profile.uid, PlayerPrefs.GetString("uid"));
		Assert.NotEqual(string.Empty, profile.uid);
		// The new profile holds one ranking entry.
		Assert.Single(profile.rankInfoList);

		Host.Tap("btnTest");
		Host.Seconds(0.5f);
		Assert.Equal(2, GameServer.requests.Count);
		Host.Tap("btnLogout");
		Assert.False(FB.IsLoggedIn);
		Assert.Equal("ready", Text("btnFBLogin/text"));
		// Logging out clears the ranking list and resets the label to "ready".
		Assert.Empty(profile.rankInfoList);
		Harness.NoErrors();
	}

	[Fact]
	public void ServerDownEndsTheLoadingAndLetsTheLoginBeTriedAgain()
	{
		Harness.Start();
		Title(true);
		GameServer.Stop();
		// With the server stopped, the server login fails: loading ends and the label is back at
		// "ready". After a restart, one more tap reaches "PLAY".
		PressFacebookTwice();
		Assert.False(Host.Find("LoadingPanel").activeSelf);
		Assert.Equal("ready", Text("btnFBLogin/text"));

		GameServer.Start();
		Host.Tap("btnFBLogin");
		Host.Seconds(0.5f);
		Assert.Equal("PLAY", Text("btnFBLogin/text"));
		Harness.NoErrors();
	}

	[Fact]
	public void ServerLoginReadsTheProfileAndKeepsAKnownUid()
	{
		Harness.Start();
		// A uid already saved is kept and used to read the server's record: level 7, 1200 gold,
		// boosts {2,0,1,0} and the rank entries.
		PlayerPrefs.SetString("uid", "900002");
		Title(true);
		PressFacebookTwice();
		UserProfile p = UserProfile.Instance();
		Assert.Equal("900002", PlayerPrefs.GetString("uid"));
		Assert.Equal(new[] { 7, 40, 1200, 2, 54000 }, new[] { p.Level, p.Exp, p.Gold, p.SelectedAnimal, p.BestScore });
		Assert.Equal(new[] { 2, 0, 1, 0 }, p.Boost);
		Assert.Equal(new[] { 1, 3, 2, 9, 0, 0, 0, 0 }, p.AnimalLevel);
		Assert.Equal(new[] { 3, 5 }, new[] { p.DailyChallengeID, p.DailyChallengeProgress });
		Assert.Equal(2, p.GetRankInfo("1000001").rank_animal);
		Harness.NoErrors();
	}

	[Fact]
	public void FacebookPlayerAddsMissingFriendsOnceAndReadsTheirRanks()
	{
		Harness.Start();
		PlayerPrefs.SetInt("isLogin", 1);
		PlayerPrefs.SetString("fid", "1000001");
		PlayerPrefs.SetString("uid", "stale");
		Title(true);
		// Registers the player and friend 1000009 on the server and links them, then logs into
		// Facebook directly.
		string uid = (string)((Dictionary<string, object>)MiniJSON.Json.Deserialize(Get("login.php?cmd=1&uid=&fid=1000001")))["uid"];
		Get("login.php?cmd=1&uid=&fid=1000009");
		Get("friend_list.php?uid=1000001&cmd=1&fuids=1000009");
		FacebookManager.GetInstance().Login(null);
		Host.Frames(1);

		int sent = GameServer.requests.Count;
		Host.Tap("btnTest");
		Host.Seconds(0.5f);
		Assert.Equal(new[] { "/login.php?cmd=1", "/friend_list.php?uid=1000001", "/friend_list.php?uid=1000001", "/rank.php?uid=1000001" }, Requests(sent));
		// The third request adds the two Facebook friends the server had not yet linked, 1000002
		// and 1000003.
		Assert.Contains("fuids=1000002,1000003", GameServer.requests[sent + 2]);
		// The stale uid is replaced by the one the server returned for this fid.
		Assert.Equal(uid, PlayerPrefs.GetString("uid"));
		Assert.Equal("PLAY", Text("btnFBLogin/text"));
		// Ranks are ordered by score, with the player, at 0, last.
		Assert.Equal(new[] { "1000002:54000:7", "1000003:31000:4", "1000001:0:1" },
			UserProfile.Instance().rankInfoList.Select(r => r.fid + ":" + r.score + ":" + r.level));

		sent = GameServer.requests.Count;
		Host.Tap("btnTest");
		Host.Seconds(0.5f);
		// The second run makes no add call, since the friends are now linked.
		Assert.Equal(new[] { "/login.php?cmd=1", "/friend_list.php?uid=1000001", "/rank.php?uid=1000001" }, Requests(sent));
		Harness.NoErrors();
	}

	[Fact]
	public void FBTestButtonsLogInAndPostTheFeed()
	{
		Harness.Start("fbtest");
		Host.Frames(1);
		Assert.Equal(new[] { "Login", "Feed" }, GUI.Buttons().Select(b => b.Value));
		// Taps at these screen points hit the Login button and then the Feed button.
		Host.Tap(new Vector2(150, 570));
		Host.Frames(1);
		Assert.True(FB.IsLoggedIn);
		Host.Tap(new Vector2(150, 370));
		Host.Frames(1);
		Assert.Equal(new[] { "feed Name http://www.naver.com" }, FB.sent);
		Harness.NoErrors();
	}

	[Fact]
	public void LibTestPostsScoresAndReportsTheSession()
	{
		Harness.Start();
		LibTest lib = Title().libtest;
		Assert.False(lib.isSessionAvailable());
		lib.FacebookLogin(null);
		Host.Frames(1);
		Assert.True(lib.isSessionAvailable());
		Assert.Contains("Login True", lib.GetFbState());
		Assert.Contains("UserID1000001", lib.GetFbState());

		List<string> answers = new List<string>();
		lib.PostScore(1234, r => answers.Add(r.Text));
		Host.Frames(1);
		lib.GetUserInfo(r => answers.Add(r.Text));
		Host.Frames(1);
		// PostScore answers "true", and GetUserInfo then returns the posted score.
		Assert.Equal("true", answers[0]);
		Assert.Contains("\"score\":1234", answers[1]);

		lib.GetFriendList(data => answers.Add(data));
		// invokeQuery returns false here. Neither it nor GetFriendList adds an answer within two
		// frames, so the count stays at 2.
		Assert.False(lib.invokeQuery("SELECT uid FROM user", data => answers.Add(data)));
		Host.Frames(2);
		Assert.Equal(2, answers.Count);
		Harness.NoErrors();
	}
}
