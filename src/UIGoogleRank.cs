/*
 * Shows a leaderboard panel backed by the Android activity's sign-in and leaderboard methods,
 * called through AndroidJavaObject. Awake and cbSignin check sign-in and switch the icons. When
 * signed in, they ask the activity to load the leaderboard and show the loading icon. The replies
 * come in through cbRequestTopRank, which copies the top entries into userProfile.rankInfoList and
 * asks for the player's rank, and then cbRequestMe, which adds the player's bar followed by one
 * bar per stored entry. Logout clears the list and brings back the login panels.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class UIGoogleRank : MonoBehaviour {

	public GameObject prefabRankBar;
	public exScrollView rankList;
	public GameObject loadingIcon;
	public GameObject inviteBar;
	
	public GameObject BestScorePanel;
	public GameObject FBLoginPanel;
	public GameObject FBLogoutButton;
	public exSpriteFont bestScoreFont;
	
	public UILobby uilobby;
	public Camera scrollCamera;

	public GameObject gplusLoginIcon;
	public GameObject gplusLeaderboardIcon;
	public GameObject gplusAchievementIcon;
	public GameObject gplusGameCenterLogo;
	public GameObject gplusLogoutButton;

	enum UIRankState
	{
		NOT_LOGIN,
		LOGIN,
		GETTING_INFO,
		STANDBY,
	}
	UIRankState state;

	UserProfile userProfile;
	int loadStep;

	/// <summary>
	/// The current Unity Android activity. Every leaderboard and sign-in call goes through it.
	/// </summary>
	AndroidJavaObject curActivity;
	// Use this for initialization
	void Awake () {
		state = UIRankState.NOT_LOGIN;
		userProfile = UserProfile.Instance();

		FBLogoutButton.SetActive(false);
		bestScoreFont.text = string.Format("{0:n0}",userProfile.BestScore);

		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		// currentActivity is the static field on UnityPlayer that holds the running Android
		// activity.
		curActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");

		FBLogoutButton.SetActive(false);
		// Signed out: only the login icon shows. Signed in: the other icons show and the
		// leaderboard load starts at once.
		if( !curActivity.Call<bool>("isSignIn") ) {
			gplusLoginIcon.SetActive(true);
			gplusLeaderboardIcon.SetActive(false);
			gplusGameCenterLogo.SetActive(false);
			gplusAchievementIcon.SetActive(false);
			gplusLogoutButton.SetActive(false);
			Debug.Log("UIGoogleRank singin false");
		} else {
			gplusLoginIcon.SetActive(false);
			gplusLeaderboardIcon.SetActive(true);
			gplusGameCenterLogo.SetActive(true);
			gplusAchievementIcon.SetActive(true);
			gplusLogoutButton.SetActive(true);

			state = UIRankState.GETTING_INFO;

			BestScorePanel.SetActive(false);
			FBLoginPanel.SetActive(false);
		
			curActivity.Call("loadLeaderBoard", "YOUR_LEADERBOARD_ID",false);
			StartLoading();
			// The google_login preference is written only here, not in cbSignin.
			PlayerPrefs.SetInt("google_login",1);
			Debug.Log("UIGoogleRank singin true");
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void StartLoading()
	{
		loadingIcon.SetActive(true);
	}
	
	void EndLoading()
	{
		loadingIcon.SetActive(false);
	}

	public void cbRequestTopRank(string data)
	{
		Debug.Log("IUGoogleRank cbRequest data "+data);
		// The list is cleared on every reply, so repeated loads do not duplicate entries.
		userProfile.rankInfoList.Clear ();

		AndroidJavaObject buf = curActivity.Call<AndroidJavaObject>("getLeaderboardScoreBuffer");
		// With a null buffer the loading icon is hidden but the state stays GETTING_INFO and no
		// bars are built.
		if( buf == null ) {
			Debug.LogError("leaderboardbuffer is null");
			EndLoading();
		}
		else {
			Debug.Log("RankCount "+buf.Call<int>("getCount") );
			int count = buf.Call<int>("getCount");
			for(int i = 0; i < count; i++) {
				AndroidJavaObject entry = buf.Call<AndroidJavaObject>("get", i);
				string url = entry.Call<string>("getScoreHolderIconImageUrl");
				string displayname = entry.Call<string>("getScoreHolderDisplayName");
				long score = entry.Call<long>("getRawScore");
				RankInfo rankInfo = new RankInfo();
				// The cast is unchecked, so a raw score beyond the int range wraps around.
				rankInfo.score = (int)score;
				rankInfo.fid = System.String.Empty;
				rankInfo.name = displayname;

				if( url != null )
				{
					rankInfo.pic_square = url;
				}
				else
				{
					rankInfo.pic_square = null;
				}
				userProfile.rankInfoList.Add(rankInfo);
			}
			userProfile.SortRankInfo();
			// Asks for the player's own rank. The reply in cbRequestMe is what builds the list.
			curActivity.Call("getUserRank","YOUR_LEADERBOARD_ID");
		}
	}

	public void cbRequestMe(string data)
	{
		Debug.Log("cbRequestMe "+data);
		Dictionary<string,object> dicData = Json.Deserialize(data) as Dictionary<string,object>;
		string url = ""+dicData["imageUrl"];
		string displayname = ""+dicData["name"];
		int score = System.Convert.ToInt32(dicData["score"]);
		// The rank from the reply is shown on the player's bar instead of a position in the list.
		int rank = System.Convert.ToInt32(dicData["rank"]);
		RankInfo myInfo = new RankInfo();
		myInfo.score = score;
		myInfo.fid = System.String.Empty;
		myInfo.name = displayname;
		if( url != null )
		{
			myInfo.pic_square = url;
		}
		else
		{
			myInfo.pic_square = null;
		}
		
		// A server score above the local best replaces it and is saved.
		if( userProfile.BestScore < myInfo.score )
		{
			userProfile.BestScore = myInfo.score;
			userProfile.SaveAllData();
		}

		GameObject go = Instantiate(prefabRankBar) as GameObject;
		RankBar bar = go.GetComponent<RankBar>();
		// The player's bar comes first and shows the server rank. The stored entries follow,
		// numbered from 1 in sorted order.
		bar.Init(1, rank, myInfo );
		rankList.AddItem(go);

		int i = 0;
		foreach( RankInfo info in userProfile.rankInfoList )
		{
			GameObject go2 = Instantiate(prefabRankBar) as GameObject;
			RankBar bar2 = go2.GetComponent<RankBar>();
			bar2.Init(0, i+1, info );
			rankList.AddItem(go2);
			i++;
		}
		
		state = UIRankState.STANDBY;
		EndLoading();
	}

	public void cbSignin(string data)
	{
		Debug.Log("cbSignin "+data);
		// The data string is only logged; the outcome is read again from isSignIn.
		if( !curActivity.Call<bool>("isSignIn") ) {
			gplusLoginIcon.SetActive(true);
			gplusLeaderboardIcon.SetActive(false);
			gplusGameCenterLogo.SetActive(false);
			gplusAchievementIcon.SetActive(false);
			gplusLogoutButton.SetActive(false);
			Debug.Log("UIGoogleRank singin false");
		} else {
			gplusLoginIcon.SetActive(false);
			gplusLeaderboardIcon.SetActive(true);
			gplusGameCenterLogo.SetActive(true);
			gplusAchievementIcon.SetActive(true);
			gplusLogoutButton.SetActive(true);
			
			state = UIRankState.GETTING_INFO;
			
			BestScorePanel.SetActive(false);
			FBLoginPanel.SetActive(false);
			
			curActivity.Call("loadLeaderBoard", "YOUR_LEADERBOARD_ID",false);
			StartLoading();
			Debug.Log("UIGoogleRank singin true");
		}
	}

	public void OnBtnGooglePlusLogin()
	{
		// This only starts sign-in. The icons change when cbSignin runs and checks isSignIn again.
		curActivity.Call("launchSignIn");
	}
	
	public void OnBtnLogout()
	{
		curActivity.Call("signOut");
		rankList.RemoveItemAll();
		userProfile.rankInfoList.Clear();
		// Logout also clears the isLogin preference and the IsFBLogin flag on userProfile.
		PlayerPrefs.SetInt("isLogin",0);
		userProfile.IsFBLogin = false;
		
		BestScorePanel.SetActive(true);
		FBLoginPanel.SetActive(true);

		gplusLoginIcon.SetActive(true);
		gplusLeaderboardIcon.SetActive(false);
		gplusGameCenterLogo.SetActive(false);
		gplusAchievementIcon.SetActive(false);
		gplusLogoutButton.SetActive(false);
	}
	
	public void OnBtnLeaderBoard()
	{
		curActivity.Call("showLeaderBoards");
	}
	
	public void OnBtnAchievement()
	{
		curActivity.Call("showAchievements");
	}
}
