// Stand-in for the Java side of the Android build: com.unity3d.player.UnityPlayer and the game's
// activity (helper init, the in-house ad popup, Google Play Games sign-in and leaderboard, in-app
// billing, market links and the review request). Answers come back a frame later through
// UnitySendMessage, as from the device. Billing never takes money: it answers cancelled unless a
// test's own call sets payNext.
using System.Collections.Generic;
using UnityEngine;

public static class UnityPlayer
{
	public static UnityPlayerActivity currentActivity { get; private set; } = new UnityPlayerActivity();

	public static void UnitySendMessage(string objectName, string methodName, string message)
	{
		Engine.Post(() =>
		{
			GameObject go = GameObject.Find(objectName);
			if (go != null) go.SendMessage(methodName, message);
		});
	}

	// A fresh device: signed out, nothing bought.
	public static void Reset() { currentActivity = new UnityPlayerActivity(); }
}

public class UnityPlayerActivity
{
	public bool signedIn;
	public string playerName = "Player";
	public long playerScore;
	public bool payNext;
	public readonly List<LeaderboardScore> leaderboard = new List<LeaderboardScore>
	{
		new LeaderboardScore("Mina", 152300), new LeaderboardScore("Joon", 98700), new LeaderboardScore("Haru", 45100),
	};
	public readonly List<string> opened = new List<string>();

	public void InitHelper(bool debug) { }

	// The popup closes with "don't show again today" ticked.
	public void ShowPopupAd(string url)
	{
		opened.Add(url);
		Debug.Log("[device] in-house ad popup " + url);
		UnityPlayer.UnitySendMessage("UILogin", "OnCloseInhouse", "true");
	}

	public bool isSignIn() { return signedIn; }

	public void launchSignIn()
	{
		signedIn = true;
		UnityPlayer.UnitySendMessage("UIGoogleRank", "cbSignin", "true");
	}

	public void signOut() { signedIn = false; }

	public void loadLeaderBoard(string id, bool social)
	{
		UnityPlayer.UnitySendMessage("UIGoogleRank", "cbRequestTopRank", id);
	}

	List<LeaderboardScore> Scores()
	{
		List<LeaderboardScore> all = new List<LeaderboardScore>(leaderboard);
		if (playerScore > 0) all.Add(new LeaderboardScore(playerName, playerScore));
		all.Sort((a, b) => b.getRawScore().CompareTo(a.getRawScore()));
		return all;
	}

	public LeaderboardScoreBuffer getLeaderboardScoreBuffer() { return new LeaderboardScoreBuffer(Scores()); }

	public void getUserRank(string id)
	{
		int rank = 1;
		foreach (LeaderboardScore s in leaderboard)
		{
			if (s.getRawScore() > playerScore) rank++;
		}
		UnityPlayer.UnitySendMessage("UIGoogleRank", "cbRequestMe",
			"{\"imageUrl\":null,\"name\":\"" + playerName + "\",\"score\":" + playerScore + ",\"rank\":" + rank + "}");
	}

	public void showLeaderBoards() { opened.Add("leaderboards"); }

	public void showAchievements() { opened.Add("achievements"); }

	// Owned items would be answered one by one; the stand-in player owns none.
	public void InAppInit(bool debug) { }

	public void InAppBuyItem(string sku)
	{
		string answer = payNext ? sku : "-2";
		payNext = false;
		UnityPlayer.UnitySendMessage("GoogleIABManager", "OnPurchaseResult", answer);
	}

	public void MarketLink_U(string url) { opened.Add(url); }

	// The player leaves the review dialog without reviewing.
	public void AskForAppMarketReview_U()
	{
		UnityPlayer.UnitySendMessage("UILobby", "cbReviewRequest", "{\"result\":\"cancel\"}");
	}
}

public class LeaderboardScoreBuffer
{
	readonly List<LeaderboardScore> scores;
	public LeaderboardScoreBuffer(List<LeaderboardScore> scores) { this.scores = scores; }
	public int getCount() { return scores.Count; }
	public LeaderboardScore get(int i) { return scores[i]; }
}

public class LeaderboardScore
{
	readonly string displayName;
	readonly long score;
	public LeaderboardScore(string displayName, long score) { this.displayName = displayName; this.score = score; }
	public string getScoreHolderIconImageUrl() { return null; }
	public string getScoreHolderDisplayName() { return displayName; }
	public long getRawScore() { return score; }
}
