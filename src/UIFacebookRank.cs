/*
 * Shows the friends ranking panel for a Facebook login. Update runs a state machine. NOT_LOGIN
 * waits for a saved login flag, LOGIN polls the session, and GETTING_INFO moves loadStep through
 * two Graph API queries whose callbacks advance it, then builds the rank bars and ends in STANDBY.
 * The callbacks fill the shared userProfile.rankInfoList that the build step reads, and the
 * player's own query must finish before the friends query starts. An error from the session or the
 * first query resets the panel to its logged-out look.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class UIFacebookRank : MonoBehaviour {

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

	enum UIRankState
	{
		NOT_LOGIN,
		LOGIN,
		GETTING_INFO,
		STANDBY,
	}
	UIRankState state;

	FacebookManager fbm;
	UserProfile userProfile;
	/// <summary>
	/// Steps of GETTING_INFO: 0 sends the player query, 1 waits for it, 2 sends the friends query,
	/// 3 waits, and 4 builds the list. The callbacks set 2 and 4.
	/// </summary>
	int loadStep;
	
	// Use this for initialization
	void Start () {
		fbm = FacebookManager.GetInstance();
		state = UIRankState.NOT_LOGIN;
		userProfile = UserProfile.Instance();

		FBLogoutButton.SetActive(false);
		bestScoreFont.text = string.Format("{0:n0}",userProfile.BestScore);
	}
	
	// Update is called once per frame
	void Update () {
		
		switch( state )
		{
		case UIRankState.NOT_LOGIN :
			// IsFBLogin comes from an earlier session and triggers an automatic login. Without
			// network the saved login is dropped instead.
			if( userProfile.IsFBLogin )
			{   
				Debug.Log("Internet Reachability " + Application.internetReachability); 
				if(Application.internetReachability != NetworkReachability.NotReachable )
				{
					fbm.Login(FacebookOpenSessionCallback);
					loadStep = 0;
					state = UIRankState.LOGIN;
					FBLogoutButton.SetActive(true);
				}
				else
				{
					Logout();
				}
			}
			break;

		case UIRankState.LOGIN :
			UpdateLogin();
			break;
			
		case UIRankState.GETTING_INFO :
			UpdateGettingInfo();
			break;
		}

	}

	void UpdateLogin()
	{
		// This is polled every frame, because the login callbacks do not move the state forward on
		// success.
		if( fbm.IsLoggedIn() )
		{
			loadStep = 2;
			if( loadStep == 2 )
			{		
				// On the first login the user id and login flag are saved to PlayerPrefs, so later
				// launches take the automatic path in NOT_LOGIN.
				if( userProfile.IsFBLogin == false )
				{
					userProfile.IsFBLogin = true;
					userProfile.fid = fbm.UserId;
					PlayerPrefs.SetString("fid",userProfile.fid);
					PlayerPrefs.SetInt("isLogin",1);
				}

				BestScorePanel.SetActive(false);
				FBLoginPanel.SetActive(false);
				
				FBLogoutButton.SetActive(true);
				state = UIRankState.GETTING_INFO;
				loadStep = 0;
				StartLoading();
			}
		}
	}

	void UpdateGettingInfo()
	{

		if( loadStep == 0 )
		{
			fbm.API("me","id,name,scores.fields(score),installed,picture.type(square)",queryCBUserInfo);		
			loadStep = 1;
		}

		if( loadStep == 2 )
		{	
			fbm.API("me/friends","id,name,scores.fields(score),installed,picture.type(square)",queryCBFriendInfo);		
			loadStep = 3;
		}

		if( loadStep == 4 )
		{
			int i = 0;
			// The list was sorted by the friends callback, so the ranks shown are 1, 2, 3… in
			// sorted order.
			foreach( RankInfo info in userProfile.rankInfoList )
			{
				GameObject go = Instantiate(prefabRankBar) as GameObject;
				RankBar bar = go.GetComponent<RankBar>();
				bar.Init(0, i+1, info );
				rankList.AddItem(go);
				i++;
			}
			
			// The invite bar is always added after the ranked entries, with its button wired to
			// uilobby and scrollCamera.
			GameObject go2 = Instantiate(inviteBar) as GameObject;
			go2.GetComponentInChildren<ezButton>().scriptWithMethodToInvoke = uilobby;
			go2.GetComponentInChildren<ezButton>().cam = scrollCamera;
			rankList.AddItem(go2);
			
			state = UIRankState.STANDBY;
			EndLoading();
		}
	}

	void OnBtnLogin()
	{
		// Its callback only logs; a successful login is picked up by UpdateLogin polling
		// IsLoggedIn.
		fbm.Login(FacebookLoginCallback);
		loadStep = 0;
		state = UIRankState.LOGIN;
	}

	void Logout()
	{
		// Clearing the list and the isLogin flag keeps NOT_LOGIN from logging in again on the next
		// frames.
		fbm.Logout();
		
		rankList.RemoveItemAll();
		userProfile.rankInfoList.Clear();
		PlayerPrefs.SetInt("isLogin",0);
		userProfile.IsFBLogin = false;
		FBLogoutButton.SetActive(false);
		
		BestScorePanel.SetActive(true);
		FBLoginPanel.SetActive(true);
	}
	
	public void FacebookOpenSessionCallback(FBResult result)
	{
		// Only failures are handled here; success is left to the polling in UpdateLogin.
		if( result.Error != null )
		{
			PlayerPrefs.SetInt("isLogin",0);
			userProfile.IsFBLogin = false;
			
			loadStep = 0;
			state = UIRankState.NOT_LOGIN;
			
			FBLogoutButton.SetActive(false);
			
			BestScorePanel.SetActive(true);
			FBLoginPanel.SetActive(true);
			
			EndLoading();
		}
	}
	
	public void FacebookLoginCallback(FBResult result)
	{
		Debug.Log( "FacebookLoginCallBack "+result.Text );
		Debug.Log( "FacebookLoginCallBack Error"+result.Error );
	}
	
	public void queryCBUserInfo(FBResult data)
	{
		// A failed query is handled as a failed session: logged out, with the login panel back.
		if( data.Error != null )
		{
			FacebookOpenSessionCallback(data);
			return;
		}
		Dictionary<string,object> dicData = Json.Deserialize(data.Text) as Dictionary<string,object>;
		
		userProfile.fid = ""+dicData["id"];

		RankInfo rankInfo = new RankInfo();
		
		if( dicData.ContainsKey("scores") )
		{
			// Only the first entry of the scores data is read.
			List<object> scoreData	= (List<object>)((Dictionary<string,object>)dicData["scores"])["data"];
			Dictionary<string,object> scoreDic	= (Dictionary<string,object>)scoreData[0];
			
			rankInfo.score = System.Convert.ToInt32(scoreDic["score"]);

			// A higher score on the server raises the local best score and saves it.
			if( rankInfo.score > userProfile.BestScore )
			{
				userProfile.BestScore = rankInfo.score;
				userProfile.SaveAllData();
			}
		}
		
		Dictionary<string,object> picture	= (Dictionary<string,object>)((Dictionary<string,object>)dicData["picture"])["data"];

		rankInfo.fid = ""+dicData["id"];
		rankInfo.name = ""+dicData["name"];
		
		// A silhouette picture is stored as null instead of its url.
		if( (bool)picture["is_silhouette"] == true )
		{
			rankInfo.pic_square = null;
		}
		else
		{
			rankInfo.pic_square = ""+picture["url"];
		}
		
		// The list is cleared and the player's entry goes in first; the friends callback appends
		// to it.
		userProfile.rankInfoList.Clear();
		userProfile.rankInfoList.Add(rankInfo);
		
		loadStep = 2;

	}
	
	public void queryCBFriendInfo(FBResult data)
	{
		Dictionary<string,object> dicData = Json.Deserialize(data.Text) as Dictionary<string,object>;
			
		{
			List<object> friendList = (List<object>)dicData["data"];
			
			for( int i=0 ; i    < friendList.Count ; i++)
			{
				{
					Dictionary<string,object> dic = (Dictionary<string,object>)friendList[i];
					
					// Friends without an installed key are skipped.
					if( dic.ContainsKey("installed")  )
					{
				
					Dictionary<string,object> picture	= (Dictionary<string,object>)((Dictionary<string,object>)dic["picture"])["data"];
					
					RankInfo rankInfo = new RankInfo();
					
					
					if( dic.ContainsKey("scores") )
					{
						
						List<object> scoreData	= (List<object>)((Dictionary<string,object>)dic["scores"])["data"];
						Dictionary<string,object> scoreDic	= (Dictionary<string,object>)scoreData[0];
						
						rankInfo.score = System.Convert.ToInt32(scoreDic["score"]);
					}
					else
					{
							// Friends with no score get -1, which places them by that value when
							// the list is sorted.
							rankInfo.score = -1;
					}
					
					
					rankInfo.fid = ""+dic["id"];
					rankInfo.name = ""+dic["name"];
					
					if( (bool)picture["is_silhouette"] == true )
					{
						rankInfo.pic_square = null;
					}
					else
					{
						rankInfo.pic_square = ""+picture["url"];
					}
					
					userProfile.rankInfoList.Add(rankInfo);
					}
				}
			}
		}
		
		// Sorting happens before loadStep 4, so the build step numbers the bars in sorted order.
		userProfile.SortRankInfo();
		
		loadStep = 4;
	}
	
	
	
	void StartLoading()
	{
		loadingIcon.SetActive(true);
	}
	
	void EndLoading()
	{
		loadingIcon.SetActive(false);
	}
	
	
}
