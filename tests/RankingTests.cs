// The lobby's rankings: Google Play Games and Facebook through the lobby the host
// builds, RankBar's other forms, then the rules they rest on.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the lobby's ranking list as Google Play Games and Facebook fill it, the RankBar forms it
/// builds, and the sort behind them. Row reduces a bar to its name, score text, rank, border
/// element and whether its medal shows, so a whole list compares as strings. Among these,
/// lobby_ranking_1 marks the player's own bar and lobby_ranking_0 everyone else. Each test starts a
/// fresh device and loads the lobby itself, because some set the sign-in state or leaderboard
/// first.
/// </summary>
public class RankingTests
{
	static UILobby Load()
	{
		Engine.LoadScene("lobby");
		Host.Frames(2);
		return Host.Find("UILobby").GetComponent<UILobby>();
	}

	static List<RankBar> Bars(UILobby lobby)
	{
		// Items are converted in list order. An item without a RankBar, such as the invite bar,
		// comes back null.
		return lobby.rankList.GetItemList().ConvertAll(go => go.GetComponent<RankBar>());
	}

	// name, score text, rank, border element, medal shown
	static string Row(RankBar bar)
	{
		exSpriteBorder b = bar.GetComponent<exSpriteBorder>();
		return bar.nameText.text + " " + bar.scoreNum.text + " " + bar.rankNum.number + " " + b.atlas.elements[b.index].name + " " + bar.rankMark.gameObject.activeSelf;
	}

	static bool Active(string path) { return Host.Find(path).activeSelf; }

	[Fact]
	public void GoogleSignInListsOwnBarThenTheSortedTop()
	{
		Harness.Start();
		UILobby lobby = Load();
		Assert.True(Active("BtnGoogleSignIn"));
		Assert.False(Active("BtnLeaderBoard") || Active("BtnAchievement") || Active("BtnGoogleLogout"));
		// Signing in shows the loading icon and hides the Facebook panel, the best score panel and
		// this button until the reply arrives two frames later.
		Host.Tap("BtnGoogleSignIn");
		Assert.True(Active("loadingIcon"));
		Assert.False(Active("FBLoginPanel") || Active("BestScorePanel") || Active("BtnGoogleSignIn"));
		Host.Frames(2);
		Assert.False(Active("loadingIcon"));
		// The own bar comes first with no score, ranked after the three leaderboard entries. Only
		// the top three carry a medal.
		Assert.Equal(new[] {
			"Player NO SCORE 4 lobby_ranking_1 False",
			"Mina 152,300 1 lobby_ranking_0 True",
			"Joon 98,700 2 lobby_ranking_0 True",
			"Haru 45,100 3 lobby_ranking_0 True" }, Bars(lobby).ConvertAll(Row));
		// The rank 2 bar shows medal element lobby_rank_1, one below its rank.
		Assert.Equal("lobby_rank_1", Bars(lobby)[2].rankMark.GetCurrentElement().name);
		Assert.Equal("gp_pic", Bars(lobby)[1].pic.renderer.material.mainTexture.name);
		Harness.NoErrors();
	}

	[Fact]
	public void GoogleSignInIsRememberedScrollsOpensScreensAndSignsOut()
	{
		Harness.Start();
		UnityPlayer.currentActivity.leaderboard.Add(new LeaderboardScore("Sora", 1000));
		Load();
		Host.Tap("BtnGoogleSignIn");
		Host.Frames(2);
		// The sign-in is saved only when the lobby loads again. That reload also puts the last
		// animal, id 7, up for sale.
		Assert.Equal(0, PlayerPrefs.GetInt("google_login"));
		UILobby lobby = Load();
		Assert.Equal(1, PlayerPrefs.GetInt("google_login"));
		Assert.Equal(9, UserProfile.Instance().AnimalLevel[7]);
		// Five bars: the own bar plus four leaderboard entries.
		Assert.Equal(5, Bars(lobby).Count);

		Transform scroll = lobby.rankList.transform.Find("scroll");
		Host.Drag(new Vector2(900, 300), new Vector2(900, 450));
		// During a 150-pixel drag the list follows part of the way. After two seconds it is back
		// at 0.
		Assert.InRange(scroll.localPosition.y, 100, 280);
		Host.Seconds(2);
		Assert.Equal(0, scroll.localPosition.y);

		Host.Tap("BtnLeaderBoard");
		Host.Tap("BtnAchievement");
		Assert.Equal(new[] { "leaderboards", "achievements" }, UnityPlayer.currentActivity.opened);
		Host.Tap("BtnGoogleLogout");
		// Signing out empties the list and the profile's ranks, and shows the sign-in and Facebook
		// panels again.
		Assert.Empty(lobby.rankList.GetItemList());
		Assert.Empty(UserProfile.Instance().rankInfoList);
		Assert.False(UnityPlayer.currentActivity.signedIn);
		Assert.True(Active("BtnGoogleSignIn") && Active("FBLoginPanel"));
		Harness.NoErrors();
	}

	static void Touch(TouchPhase phase, float y)
	{
		// Places one touch at x 900 and steps one frame, so each call is one frame of a hand-built
		// gesture.
		Input.SetTouch(new Vector2(900, y), phase);
		Engine.Step();
	}

	[Fact]
	public void RankListSpringsBackOnlyFromPastItsEnds()
	{
		Harness.Start();
		foreach (string name in new[] { "Sora", "Yuna", "Dami" }) UnityPlayer.currentActivity.leaderboard.Add(new LeaderboardScore(name, 1000));
		UILobby lobby = Load();
		Host.Tap("BtnGoogleSignIn");
		Host.Frames(2);
		Assert.Equal(7, Bars(lobby).Count);

		// Past the start, back inside and held still: the list stays where it is let go.
		Transform scroll = lobby.rankList.transform.Find("scroll");
		Touch(TouchPhase.Began, 300);
		// Moving from 300 to 250 drags the list 50 past its start. Moving on to 400 and holding
		// there for eight frames leaves it 100 inside, where it stays after release.
		Touch(TouchPhase.Moved, 250);
		for (int i = 0; i < 8; i++) Touch(TouchPhase.Moved, 400);
		Touch(TouchPhase.Ended, 400);
		Assert.Equal(100, scroll.localPosition.y, 2);
		Host.Seconds(2);
		Assert.Equal(100, scroll.localPosition.y, 2);

		// Signed in again with fewer entries, all fit: a drag springs back to the start.
		Host.Tap("BtnGoogleLogout");
		// Removing three of the six entries leaves three, so the list shows four bars.
		UnityPlayer.currentActivity.leaderboard.RemoveRange(3, 3);
		Host.Tap("BtnGoogleSignIn");
		Host.Frames(2);
		Assert.Equal(4, Bars(lobby).Count);
		Host.Drag(new Vector2(900, 300), new Vector2(900, 450));
		Host.Seconds(2);
		Assert.Equal(0, scroll.localPosition.y);
		Harness.NoErrors();
	}

	[Fact]
	public void FacebookLoginListsFriendsThenTheInviteBar()
	{
		Harness.Start();
		GlobalData.useFacebook = true;
		UILobby lobby = Load();
		Assert.False(Active("BtnFBLogout"));
		Host.Tap("BtnFBLogin");
		// Within six frames the player ranks second, between the top score of 54,000 and a friend
		// with no score. The player keeps the own border, and the invite bar comes last.
		Host.Frames(6);
		List<GameObject> items = lobby.rankList.GetItemList();
		Assert.Equal(4, items.Count);
		Assert.Equal(new[] {
			"Mina 54,000 1 lobby_ranking_0 True",
			"Player NO SCORE 2 lobby_ranking_1 True",
			"Joon NO SCORE 3 lobby_ranking_0 True" }, Bars(lobby).GetRange(0, 3).ConvertAll(Row));
		Assert.Equal("InviteBar(Clone)", items[3].name);
		// The login is saved as isLogin 1 together with the player's fid.
		Assert.Equal(1, PlayerPrefs.GetInt("isLogin"));
		Assert.Equal("1000001", PlayerPrefs.GetString("fid"));
		Assert.False(Active("FBLoginPanel") || Active("loadingIcon"));

		Host.Tap("BtnInvite");
		Assert.Equal(new[] { "request Please come play Lets eat Jelly with me" }, FB.sent);
		Host.Tap("BtnFBLogout");
		Assert.Empty(lobby.rankList.GetItemList());
		Assert.Equal(0, PlayerPrefs.GetInt("isLogin"));
		Assert.False(FB.IsLoggedIn || UserProfile.Instance().IsFBLogin);
		Assert.True(Active("FBLoginPanel") && Active("BestScorePanel"));
		Harness.NoErrors();
	}

	[Fact]
	public void RankBarShowsAFacebookUserOrANameOnly()
	{
		Harness.Start();
		GameObject prefab = Load().prefabRankBar;
		FBUser user = new FBUser();
		user.Init("42", null, "Mina", true);

		RankBar empty = (Object.Instantiate(prefab) as GameObject).GetComponent<RankBar>();
		// Given 1 and rank -1, the bar takes the own border and hides every child.
		empty.Init(1, -1, user, 3, 100);
		Assert.Equal("lobby_ranking_1", empty.GetComponent<exSpriteBorder>().atlas.elements[empty.GetComponent<exSpriteBorder>().index].name);
		foreach (Transform child in empty.transform) Assert.False(child.gameObject.activeSelf);

		RankBar fb = (Object.Instantiate(prefab) as GameObject).GetComponent<RankBar>();
		fb.Init(0, 12, user, 7, 1234);
		Assert.Equal("Mina 7 1,234 12", fb.nameText.text + " " + fb.levelNum.text + " " + fb.scoreNum.text + " " + fb.rankNum.number);
		// A Facebook user gets the lobby_picture texture, and a name-only bar gets line_pic.
		Assert.Equal("lobby_picture", fb.pic.renderer.material.mainTexture.name);

		RankBar named = (Object.Instantiate(prefab) as GameObject).GetComponent<RankBar>();
		named.Init(0, 2, "Guest", 4, 999);
		Assert.Equal("Guest 999 2 lobby_ranking_0 True", Row(named));
		Assert.Equal("4", named.levelNum.text);
		Assert.Equal("line_pic", named.pic.renderer.material.mainTexture.name);

		// A ranking entry with no social id, and the level it carries.
		RankBar info = (Object.Instantiate(prefab) as GameObject).GetComponent<RankBar>();
		info.Init(0, 5, new RankInfo { name = "Sora", score = 800, level = 6 });
		// A RankInfo bar at rank 5 shows no medal and displays the level it carries.
		Assert.Equal("Sora 800 5 lobby_ranking_0 False", Row(info));
		Assert.Equal("6", info.levelNum.text);
		Harness.NoErrors();
	}

	// Rules

	[Fact]
	public void SortPutsBestFirstKeepsTiesInOrderAndMissingScoresLast()
	{
		Harness.Start();
		UserProfile p = UserProfile.Instance();
		// Names record insert order, so scores 5, -1, 10, 5, 0 become n0 to n4.
		foreach (int score in new[] { 5, -1, 10, 5, 0 }) p.rankInfoList.Add(new RankInfo { score = score, name = "n" + p.rankInfoList.Count });
		p.SortRankInfo();
		// 10 comes first, then the two 5s in their original order, then 0, and -1 after it.
		Assert.Equal(new[] { "n2", "n0", "n3", "n4", "n1" }, p.rankInfoList.ConvertAll(r => r.name));
	}

	[Fact]
	public void OwnBarComesFirstWithTheServiceRankAndItsScoreRaisesTheBest()
	{
		Harness.Start();
		// Signed in with 50,000, the service ranks the player third. The own bar at the top
		// repeats that rank, and the fourth entry loses its medal. The best score of 100 is raised
		// to 50,000 and saved.
		UnityPlayer.currentActivity.signedIn = true;
		UnityPlayer.currentActivity.playerScore = 50000;
		UserProfile.Instance().BestScore = 100;
		UILobby lobby = Load();
		Assert.Equal(new[] {
			"Player 50,000 3 lobby_ranking_1 True",
			"Mina 152,300 1 lobby_ranking_0 True",
			"Joon 98,700 2 lobby_ranking_0 True",
			"Player 50,000 3 lobby_ranking_0 True",
			"Haru 45,100 4 lobby_ranking_0 False" }, Bars(lobby).ConvertAll(Row));
		Assert.Equal(50000, UserProfile.Instance().BestScore);
		Assert.Equal(50000, PlayerPrefs.GetInt("BestScore"));
		Harness.NoErrors();
	}

	[Fact]
	public void FacebookProfileQueryFailingShowsTheLoginAgain()
	{
		Harness.Start();
		GlobalData.useFacebook = true;
		UILobby lobby = Load();
		Host.Tap("BtnFBLogin");
		// Waits up to ten frames for the Facebook login, then cuts the network so the profile
		// query that follows fails.
		for (int i = 0; i < 10 && !FB.IsLoggedIn; i++) Host.Frames(1);
		Application.internetReachability = NetworkReachability.NotReachable;
		Host.Frames(6);
		Harness.NoErrors();
		Assert.False(Active("loadingIcon"));
		Assert.True(Active("FBLoginPanel"));
		// The failure ends loading, shows the login panel again and clears isLogin. A retry with
		// the network back lists four items.
		Assert.Equal(0, PlayerPrefs.GetInt("isLogin"));

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Host.Tap("BtnFBLogin");
		Host.Frames(6);
		Assert.Equal(4, lobby.rankList.GetItemList().Count);
		Harness.NoErrors();
	}

	[Fact]
	public void SavedFacebookLoginLogsInByItselfOrIsClearedWithoutNetwork()
	{
		// Runs twice. Online, the saved login signs in by itself and lists four items; offline, it
		// is cleared and the login panel shows.
		foreach (bool online in new[] { true, false })
		{
			Harness.Start();
			GlobalData.useFacebook = true;
			PlayerPrefs.SetInt("isLogin", 1);
			UserProfile.Instance().IsFBLogin = true;
			if (!online) Application.internetReachability = NetworkReachability.NotReachable;
			UILobby lobby = Load();
			Host.Frames(6);
			Assert.Equal(online ? 4 : 0, lobby.rankList.GetItemList().Count);
			Assert.Equal(online, FB.IsLoggedIn);
			Assert.Equal(online ? 1 : 0, PlayerPrefs.GetInt("isLogin"));
			Assert.Equal(online, UserProfile.Instance().IsFBLogin);
			Assert.Equal(!online, Active("FBLoginPanel"));
			Harness.NoErrors();
		}
	}
}
