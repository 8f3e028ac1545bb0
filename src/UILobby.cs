/*
 * Runs the lobby screen: it sizes the character panel to the screen's aspect ratio, fills labels
 * from the UserProfile and GlobalData singletons, and opens and closes panels in response to
 * button handlers and the Escape key. The character, upgrade and boost shops all follow the same
 * path: check gold, change the profile, recompute the new-item badge, run a UserProfile network
 * coroutine, then refresh labels and show a short success popup. Panels are shown by moving them
 * into view at a z offset from the panel they cover and hidden by moving them far off screen.
 * Input on the covered panel is turned off and later restored through panelStack, netPanelStack or
 * modalPopupPanel, so each open must run before its matching close. uiState records the front
 * panel, and it decides what Escape closes and which AdMob views may stay visible; AdMob and
 * Google in-app billing calls run only on the mobile platforms checked through
 * Application.platform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UILobby : MonoBehaviour
{
	// Prefab
	public GameObject prefabRankBar;
	public GameObject prefabCharacterBar;
	/// <summary>
	/// Parent of the shared popups; Start looks up its children by name once and caches them in the
	/// private message fields below.
	/// </summary>
	public GameObject etcPopupMsg;
	/// <summary>
	/// Second orthographic camera. Awake sizes it together with Camera.main, and Start assigns it
	/// to the buttons of the boost panel and several popups so their clicks are hit-tested with it.
	/// </summary>
	public Camera camera2;

	// Label Component
	public exSpriteFont goldNum;
	public exSpriteFont levelNum;
	public exSpriteFont expNum;
	public GameObject levelBar;
	public GameObject goldBar;
	/// <summary>
	/// Only entries 0 and 1 are used. Both are disabled whenever a panel opens over the lobby and
	/// re-enabled when that panel closes.
	/// </summary>
	public ezButton[] btnBuyGold;

	// GameObject Component
	public GameObject lobbyRankPanel;
	public GameObject characterPortrait;
	public exScrollView rankList;
	public GameObject newItemAvailable;

	public GameObject boostBuyPanel;
	/// <summary>
	/// boostImg, boostPrice and boostDesc each need three entries, one per buy tier of 1, 5 and 10
	/// items in OpenBoostBuyPanel.
	/// </summary>
	public exSprite[] boostImg;
	public exSpriteFont[] boostPrice;
	public TextMesh[] boostDesc;
	public GameObject starterPackPanel;
	/// <summary>
	/// One label per boost type 0 to 3. Start fills all four, and BtnBuyBoost refreshes only the
	/// label for curSelectBoost.
	/// </summary>
	public exSpriteFont[] boostCount;

	// Daily Challenge Component
	public GameObject dailyChallenge;
	/// <summary>
	/// These are found by child name under dailyChallenge in Start, before InitDailyChallenge first
	/// reads them.
	/// </summary>
	TextMesh dailyChallengeTitle;
	exSpriteFont dailyChallengeCount;
	ezButton dailyChallengeRewardButton;
	exSpriteFont dailyChallengeRewardNum;
	exSprite dailyChallengeIcon;

	// Select Panel
	public GameObject characterSelectPanel;
	public exScrollView characterList;
	public CharacterUpgradePanel characterUpgradePanel;

	public GameObject goldPurchasePanel;
	/// <summary>
	/// Three price labels, one per gold tier, filled from GlobalData each time the gold panel
	/// opens.
	/// </summary>
	public TextMesh[] goldPurchasePrice;

	public GameObject configPanel;
	public TextMesh displayVersion;
	public ezButton btnBGM;
	public ezButton btnSF;
	
	/// <summary>
	/// Popups cached in Start. Each one is hidden by moving it to y 2000 and shown by moving it to
	/// the origin at a z below the panel it covers.
	/// </summary>
	GameObject successBuyMsg;
	GameObject notEnoughGoldMsg;
	GameObject disconnectNetworkMsg;
	GameObject networkErrorMsg;
	GameObject networkLoadingMsg;

	GameObject exitGameMsg;

	public AudioClip lobbyBgm;

	// Game Data
	UserProfile userProfile;
	AchievementMgr achievementMgr;

	/// <summary>
	/// The "front" sprite of levelBar. It is drawn as a gauge of the experience percentage.
	/// </summary>
	exSprite expGuage;

	// Character Status Component
	int curSelectCharacter;

	// Boost Component
	int curSelectBoost;

	GameObject currentPanel;
	/// <summary>
	/// The panel whose input is turned off under the not-enough-gold message or the starter pack.
	/// It is turned back on when those close, and also by CloseGoldPurchasePanel when the gold
	/// panel was opened outside the lobby state.
	/// </summary>
	GameObject panelStack;
	/// <summary>
	/// The panel covered by the network error or disconnect message. Its input is restored when
	/// that message's close button runs.
	/// </summary>
	GameObject netPanelStack;
	/// <summary>
	/// The panel covered by the success popup or the loading spinner. WaitForSuccessBuyMsg and
	/// CloseNetworkLoadingMsg re-enable it.
	/// </summary>
	GameObject modalPopupPanel;
	/// <summary>
	/// Stays 0 until the first Update, which initialises the rank list and starts the music once,
	/// then sets it to 1.
	/// </summary>
	int state;

	public delegate void CBOpenPanel();

	/// <summary>
	/// eOpenPanel stores these, and coOpenPanel, ClosePanel and coClosePanel read them, so
	/// ClosePanel acts on the panels of the latest OpenPanel call.
	/// </summary>
	GameObject openPanel;
	GameObject prevPanel;
	CBOpenPanel cbOpenPanel;
	/// <summary>
	/// Starts as UI_LOBBY, the enum's first value. Every open and close handler updates it.
	/// </summary>
	UIState uiState;
	/// <summary>
	/// Remembers the state the gold panel was opened from, so CloseGoldPurchasePanel can return to
	/// it.
	/// </summary>
	UIState prevUiState;

	enum UIState
	{
		UI_LOBBY,
		UI_CHARACTER_SELECT,
		UI_CHARACTER_DETAIL,
		UI_BOOST_BUY,
		UI_GOLD_BUY,
		UI_OPTION,
		UI_STARTERPACK,
		UI_EXITGAME_MSG,
	};

	void Awake()
	{
		// Below a 3:2 ratio, fixed sizes are used. At 3:2 or wider, the character panel grows with
		// the ratio. Example at 16:9: plus = 1.7778 − 1.5 = 0.2778 and buyNew = 0.2778 × 100 /
		// (0.6 / 2.16) = 100, so the border is 1080 + 180 = 1260 wide, the clip is 1240 wide and
		// the close button sits at x 583. At exactly 3:2, buyNew is 0, giving widths of 1080 and
		// 1060.
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		float ratio = screenWidth / screenHeight;

		if( ratio < 1.5f )
		{
			// Both cameras get the same orthographic size so the two camera layers stay the same
			// scale.
			Camera.main.orthographicSize = 420f;
			camera2.orthographicSize = 420f;

			// Buy Panel
			exSpriteBorder con = characterSelectPanel.transform.FindChild( "bg" ).GetComponent<exSpriteBorder>();
			con.width = 1115f;
			Transform leftTop = con.transform.FindChild( "leftTop" );
			leftTop.localPosition = new Vector3( -550f, 235f, 0f );
			Transform rightBottom = con.transform.FindChild( "rightBottom" );
			// Works out to (547, −301): 563 − 16 and −251 − 50.
			rightBottom.localPosition = new Vector3( 563f - 16f, -251f - 50f, 0f );
			
			exClipping clp = characterList.gameObject.GetComponent<exClipping>();
			clp.width = 1100f;
			// The clip is offset left by half its width plus 3. For width 1100, x = −553.
			clp.transform.localPosition = new Vector3( -clp.width/2f - 3f, 242f, -3f );

			Transform btnClose = con.transform.FindChild( "BtnClose" );
			btnClose.transform.localPosition = new Vector3( 510f, btnClose.transform.localPosition.y, btnClose.transform.localPosition.z );
		}
		else
		{
			// Buy Panel
			exSpriteBorder con = characterSelectPanel.transform.FindChild( "bg" ).GetComponent<exSpriteBorder>();
			float plus = ( (float)Screen.width/(float)Screen.height - 1.5f );
			float buyNew = plus * 100f / (0.6f/2.16f);
			con.width = 1080f + 180f * buyNew / 100f;
			Transform leftTop = con.transform.FindChild( "leftTop" );
			leftTop.localPosition = new Vector3( -con.width/2f+7f, 235f, 0f );
			Transform rightBottom = con.transform.FindChild( "rightBottom" );
			rightBottom.localPosition = new Vector3( con.width/2f - 7f, -251f - 50f, 0f );
			
			exClipping clp = characterList.gameObject.GetComponent<exClipping>();
			clp.width = 1060f + 180f * buyNew / 100f;
			clp.transform.localPosition = new Vector3( -clp.width/2f - 3f, 242f, -3f );

			Transform btnClose = con.transform.FindChild( "BtnClose" );
			btnClose.transform.localPosition = new Vector3( 493f + 90f * buyNew / 100f, btnClose.transform.localPosition.y, btnClose.transform.localPosition.z );
		}

	}

	// Use this for initialization
	void Start () 
	{
		int i = 0;

		userProfile = UserProfile.Instance();
		achievementMgr = AchievementMgr.Instance();

		goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
		levelNum.text = string.Format( "{0:n0}", userProfile.Level );
		// Experience is shown as a percentage of the amount needed for the next level. For
		// example, Exp 150 against nextExp 600 shows 25%.
		expNum.text = string.Format( "{0:n0}%", userProfile.Exp * 100 / GlobalData.Instance().nextExp[userProfile.Level] );

		expGuage = levelBar.transform.FindChild( "front" ).GetComponent<exSprite>();
		exSpriteUtil.DrawGuage( expGuage, userProfile.Exp * 100 / GlobalData.Instance().nextExp[userProfile.Level] );

		ReloadCharacterPortrait();

		displayVersion.text = GlobalData.DisplayClientVer;

		// Boost
		boostCount[0].text = "" + userProfile.Boost[0];
		boostCount[1].text = "" + userProfile.Boost[1];
		boostCount[2].text = "" + userProfile.Boost[2];
		boostCount[3].text = "" + userProfile.Boost[3];

		// Daily Challenge
		dailyChallengeTitle = dailyChallenge.transform.FindChild( "mission_title" ).GetComponent<TextMesh>();
		dailyChallengeCount = dailyChallenge.transform.FindChild( "mission_count" ).GetComponent<exSpriteFont>();
		dailyChallengeRewardButton = dailyChallenge.transform.FindChild( "btn_reward" ).GetComponent<ezButton>();
		dailyChallengeRewardNum = dailyChallengeRewardButton.transform.FindChild( "gold_num" ).GetComponent<exSpriteFont>();
		dailyChallengeIcon = dailyChallenge.transform.FindChild( "icon" ).GetComponent<exSprite>();
		// Needs the five daily challenge fields found just above.
		InitDailyChallenge ();

		Debug.Log ("ETC Popup - " + etcPopupMsg);
		notEnoughGoldMsg = etcPopupMsg.transform.FindChild( "NotEnoughGoldMsg" ).gameObject;
		Debug.Log ("Find notEnoughGoldMsg " + notEnoughGoldMsg);
		successBuyMsg = etcPopupMsg.transform.FindChild( "SuccessBuyMsg" ).gameObject;
		disconnectNetworkMsg = etcPopupMsg.transform.FindChild( "DisconnectNetworkMsg" ).gameObject;
		networkErrorMsg = etcPopupMsg.transform.FindChild( "NetworkErrorMsg" ).gameObject;
		networkLoadingMsg = etcPopupMsg.transform.FindChild( "NetworkLoadingMsg" ).gameObject;

		exitGameMsg = etcPopupMsg.transform.FindChild( "ExitGameMsg" ).gameObject;

		// World-space corners of the screen through the main camera. The exit message is then
		// stretched to exactly that width and height.
		Vector3 leftBottom = Camera.main.ScreenToWorldPoint(new Vector3(0,0,0));
		Vector3 rightTop = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

		exitGameMsg.GetComponent<exSpriteBorder>().width = rightTop.x - leftBottom.x;
		exitGameMsg.GetComponent<exSpriteBorder>().height = rightTop.y - leftBottom.y;

		Transform btnOk = exitGameMsg.transform.FindChild( "btnOk" );
		// The two buttons sit a third of the way toward each screen edge and 70 above the bottom.
		// With leftBottom.x = −640 and rightTop.x = 640, they land at x −213.3 and 213.3.
		btnOk.localPosition = new Vector3( leftBottom.x / 3f, leftBottom.y + 70, -1 );
		Transform btnNo = exitGameMsg.transform.FindChild( "btnNo" );
		btnNo.localPosition = new Vector3( rightTop.x / 3f, leftBottom.y + 70, -1 );
		
		Transform moreGame = exitGameMsg.transform.FindChild( "MoreGamePanel" );
		// Loads a title prefab from Resources by locale code, then parents it into MoreGamePanel
		// at 0.8 scale on layer 10.
		GameObject title = Instantiate( Resources.Load( "title_text_" + GlobalData.GetLocalCode() ) ) as GameObject;
		title.transform.parent = moreGame;
		title.transform.localPosition = new Vector3( 0, -39, -1 );
		title.transform.localScale = new Vector3( 0.8f, 0.8f, 0.8f );
		title.GetComponent<exSprite>().anchor = exPlane.Anchor.BotCenter;
		title.layer = 10;

		foreach( ezButton buttons in boostBuyPanel.GetComponentsInChildren<ezButton>() )
		{
			buttons.cam = camera2;
		}

		foreach( ezButton buttons in notEnoughGoldMsg.GetComponentsInChildren<ezButton>() )
		{
			buttons.cam = camera2;
		}

		foreach( ezButton buttons in successBuyMsg.GetComponentsInChildren<ezButton>() )
		{
			buttons.cam = camera2;
		}

		foreach( ezButton buttons in exitGameMsg.GetComponentsInChildren<ezButton>() )
		{
			buttons.cam = camera2;
		}

		// The upgrade check runs first because CheckCharacterUnlock can only switch the badge on.
		// Unlock passes false here because the character bars are created below, so there are no
		// bars to refresh yet.
		CheckAvailableUpgrade();
		CheckCharacterUnlock(false);

		// Character list
		i = 0;
		// Creates one CharacterBar per character index from 0 to animalCount − 1. Their buttons
		// take the list's own camera so clicks inside the scroll view are hit-tested with it.
		// Later lookups by CharID through GetItemList depend on these bars.
		for( i = 0 ; i < GlobalData.animalCount ; ++i )
		{
			GameObject obj = Instantiate( prefabCharacterBar ) as GameObject;
			foreach( ezButton loopButton in obj.transform.GetComponentsInChildren<ezButton>() )
			{
				loopButton.cam = characterList.cam;
			}
			
			obj.GetComponent<CharacterBar>().Init( this, i );
			characterList.AddItem( obj );
		}
		
		// Opton
		btnBGM.SetToggle( userProfile.confBGM );
		btnSF.SetToggle( userProfile.confSF );

		// Google In-App Billing
		if( Application.platform == RuntimePlatform.Android )
		{
			GoogleIABManager.GetInstance().SetCBFunc( cbQueryInventoryResult );
			GoogleIABManager.GetInstance().InAppInit( false );
		}

		// Runs after the bars exist. OpenStarterPackPanel may take over uiState and panelStack,
		// which decides what the first Escape closes.
		OpenStarterPackPanel();
		RequestMarketReview();

		AnalysticsManager.SendAnalysticsView("Lobby");
	}

	void Update()
	{
		// Escape closes whichever panel uiState says is in front. From the plain lobby it opens
		// the exit message instead, and from the exit message it closes it again.
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			switch(uiState)
			{
			case UIState.UI_LOBBY:
				OpenExitGameMsg();
				break;
			case UIState.UI_CHARACTER_SELECT:
				OnBtnCloseCharacter();
				break;
			case UIState.UI_CHARACTER_DETAIL:
				CloseCharacterUpgradePanel();
				break;
			case UIState.UI_BOOST_BUY:
				CloseBoostBuyPanel();
				break;
			case UIState.UI_GOLD_BUY:
				CloseGoldPurchasePanel();
				break;
			case UIState.UI_OPTION:
				OnBtnOptionClose();
				break;
			case UIState.UI_STARTERPACK:
				OnBtnCloseStarterPack();
				break;
			case UIState.UI_EXITGAME_MSG:
				CloseExitGameMsg();
				break;
			}
			
		}

		// One-shot work on the first frame: the rank list is initialised, and the music starts
		// only if the BGM setting is on.
		if( state == 0 )
		{
			rankList.Init();
			state = 1;

			if( userProfile.confBGM == true )
			{
				audio.clip = lobbyBgm;
				audio.loop = true;
				audio.volume = 0.6f;
				audio.Play();
			}
		}
	}
	
	void ReloadCharacterPortrait()
	{
		// Destroys every existing portrait child first, so only one character model stays under
		// characterPortrait.
		foreach( Transform child in characterPortrait.transform )
		{
			Destroy( child.gameObject );
		}

		// Loads the prefab at Animals/ followed by the selected animal's name, then anchors it
		// bottom-centre at a fixed spot.
		GameObject obj = Instantiate( Resources.Load( "Animals/" + userProfile.SelectedAnimalName() ) ) as GameObject;
		obj.transform.parent = characterPortrait.transform;
		obj.transform.localPosition = new Vector3( -284, 207, -1 );
		obj.transform.localScale = new Vector3( 1f, 1f, 1f );
		obj.GetComponent<exSprite>().anchor = exPlane.Anchor.BotCenter;
	}

	void OnBtnInvite()
	{
		// Rank panel input stays off until cbInvite runs, which switches it back on.
		EnableInputPanel( lobbyRankPanel, false );
		FacebookManager.GetInstance().Request("Please come play Lets eat Jelly with me",null,new FacebookManager.FacebookDelegate( cbInvite ));
	}
	
	void cbInvite( FBResult data )
	{
		EnableInputPanel( lobbyRankPanel, true );
		
		if( data.Error != null ){}
	}
	
	void OnBtnPlay()
	{
		// The banner is hidden on mobile before leaving the lobby.
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			AdMobPlugin.HideBannerView();
		}

		StartCoroutine( ReadyMainGame() );
	}
	
	IEnumerator ReadyMainGame()
	{
		// Marks boosts for use, then takes one from each of the first three boost counts that is
		// above zero. For example, counts {2, 0, 1, 4} become {1, 0, 0, 4}.
		userProfile.InitUseBoost();

		for( int i = 0 ; i < 3 ; i++ )
		{
			if( userProfile.Boost[i] > 0 )
			{
				userProfile.Boost[i]--;
			}
		}

		audio.Stop();

		if( Application.platform == RuntimePlatform.Android )
		{
			// The billing callback is cleared before the scene changes so store results no longer
			// call into this lobby.
			GoogleIABManager.GetInstance().SetCBFunc( null );
		}
		
		// The target scene name is stored first, then the loading scene is entered.
		GlobalData.LoadNextScene = "scene00";
		Application.LoadLevel( "loading" );
		
		yield return 0;
	}

	// Character select
	void OnBtnCharacter()
	{
		// CheckCharacterUnlock(true) runs before the panel opens, so bars reflect new unlocks.
		// CharacterListInit runs only after the grow animation ends.
		btnBuyGold[0].SetInputEnable( false );
		btnBuyGold[1].SetInputEnable( false );
		uiState = UIState.UI_CHARACTER_SELECT;
		CheckCharacterUnlock(true);

		OpenPanel( characterSelectPanel, lobbyRankPanel, CharacterListInit );

		AnalysticsManager.SendAnalysticsView("CharacterSelect");
	}
	
	void OnBtnCloseCharacter()
	{
		btnBuyGold[0].SetInputEnable( true );
		btnBuyGold[1].SetInputEnable( true );
		uiState = UIState.UI_LOBBY;
		ClosePanel();
	}

	void CharacterListInit()
	{
		characterList.Init();
	}

	public void EnableCharacterPanel( bool enable )
	{
		// Toggles input on whichever panel uiState puts in front. Any other state leaves
		// everything unchanged.
		if( uiState == UIState.UI_CHARACTER_SELECT )
			EnableInputPanel( characterSelectPanel, enable );
		else if( uiState == UIState.UI_CHARACTER_DETAIL )
			EnableInputPanel( characterUpgradePanel.gameObject, enable );
	}

	void OpenPanel( GameObject _openPanel, GameObject _prevPanel, CBOpenPanel _cbOpenPanel )
	{
		StartCoroutine( eOpenPanel(_openPanel, _prevPanel, _cbOpenPanel) );
	}

	IEnumerator eOpenPanel( GameObject _openPanel, GameObject _prevPanel, CBOpenPanel _cbOpenPanel )
	{
		// Fields are set before the coroutine starts, because coOpenPanel and ClosePanel read
		// them.
		openPanel = _openPanel;
		prevPanel = _prevPanel;
		cbOpenPanel = _cbOpenPanel;

		// Both panels ignore input during the animation. This stops a second open or close from
		// overwriting openPanel and prevPanel mid-way.
		if( prevPanel != null )
		{
			EnableInputPanel( prevPanel, false );
			EnableInputPanel( openPanel, false );
		}

		// The coroutine is started by name, so the method name must stay "coOpenPanel". Input
		// returns only after the 0.2 s grow has finished.
		yield return StartCoroutine( "coOpenPanel" );

		if( prevPanel != null )
		{
			EnableInputPanel( prevPanel, true );
			EnableInputPanel( openPanel, true );
		}
	}

	void ClosePanel()
	{
		// Brings prevPanel back to the origin, 100 behind openPanel in z, before openPanel shrinks
		// away over it.
		prevPanel.transform.position = new Vector3( 0, 0, openPanel.transform.position.z + 100 );

		StartCoroutine( "coClosePanel" );
	}

	IEnumerator coOpenPanel()
	{
		float time = 0;

		// The new panel starts at zero scale, 100 lower in z than the panel it covers.
		openPanel.transform.position = new Vector3( 0, 0, prevPanel.transform.position.z-100 );
		openPanel.transform.localScale = new Vector3( 0,0,0 );
		while(true)
		{
			yield return null;
			
			time += Time.deltaTime;
			// Lerp(0, 1, time × 5) reaches full size at 0.2 s. For example, after 0.1 s the panel
			// is at half scale.
			float scale = Mathf.Lerp( 0f, 1f, time * 5f );
			openPanel.transform.localScale = new Vector3( scale, scale, scale );
			
			if( time > 0.2f )
			{
				// When the animation ends, the covered panel moves off to x −3000, scale snaps to
				// 1 and the callback runs.
				prevPanel.transform.position = new Vector3( -3000, 0, 0 );
				openPanel.transform.localScale = new Vector3( 1, 1, 1 );
				
				if( cbOpenPanel != null )
					cbOpenPanel();
				
				break;
			}
		}
	}

	IEnumerator coClosePanel()
	{
		float time = 0;

		while(true)
		{
			yield return null;

			time += Time.deltaTime;
			// Shrinks twice as fast as opening, reaching zero at 0.1 s. The panel is then parked
			// at x −3000 with scale restored to 1.
			float scale = Mathf.Lerp( 1f, 0f, time * 10f );
			openPanel.transform.localScale = new Vector3( scale, scale, scale );

			if( time > 0.1f )
			{
				openPanel.transform.position = new Vector3( -3000, 0, 0 );
				openPanel.transform.localScale = new Vector3( 1, 1, 1 );
				break;
			}
		}
	}
	
	void EnableInputPanel( GameObject obj, bool b )
	{
		// A null panel is ignored. Otherwise every ezButton and exScrollView on the object and its
		// children is switched.
		if( obj == null ) return;

		foreach( ezButton loopButton in obj.GetComponentsInChildren<ezButton>() )
		{
			loopButton.SetInputEnable(b);
		}

		foreach( exScrollView loopScrollView in obj.GetComponentsInChildren<exScrollView>() )
		{
			loopScrollView.SetInputEnable(b);
		}
	}
	
	// Add capability for upgrade character and an new item.
	bool CheckAvailableUpgrade()
	{
		int i = 0;
		bool result = false;
		for( i = 0 ; i < GlobalData.animalCount ; ++i )
		{
			if( userProfile.AnimalLevel[i] > 0 && userProfile.AnimalLevel[i] < 6 )
			{
				if( userProfile.AnimalLevel[i] >= 5 || userProfile.AnimalLevel[i] == 0 )
					continue;

				int price = GlobalData.GetCharacterUpgradePrice( i, userProfile.AnimalLevel[i] );

				if( price <= userProfile.Gold )
				{
					result = true;
					break;
				}
			}
		}
		
		if( result == true )
			newItemAvailable.SetActive( true );
		else
			newItemAvailable.SetActive( false );

		return result;
	}

	void CheckCharacterUnlock( bool isUpdate )
	{
		int i = 0;
		bool isUnlock = false;
		bool isUnlockOneItem;
		
		// Counts characters at level 5 across all animalCount entries. This feeds the rule for
		// character 4.
		int maxLevelCount = 0;
		for( i = 0 ; i < GlobalData.animalCount ; i++ )
			if( userProfile.AnimalLevel[i] == 5 )
				maxLevelCount++;
		
		// Starts at index 1, so character 0 is never unlocked here. Indices 1 to 7 each have their
		// own rule, and a rule applies only while that character's level is still 0.
		for( i = 1 ; i < GlobalData.animalCount ; i++ )
		{
			isUnlockOneItem = false;
			
			if( userProfile.AnimalLevel[i] == 0 )
			{
				if( i == 1 )
				{
					if( userProfile.Level >= 3 )
						isUnlockOneItem = true;
				}
				else if( i == 2 )
				{
					if( userProfile.BestScore >= 700000 )
						isUnlockOneItem = true;
				}
				else if( i == 3 )
				{
					if( userProfile.Level >= 10 )
						isUnlockOneItem = true;
				}
				else if( i == 4 )
				{
					if( maxLevelCount >= 2 )
						isUnlockOneItem = true;
				}
				else if( i == 5 )
				{
					if( userProfile.BestScore >= 1500000 )
						isUnlockOneItem = true;
				}
				else if( i == 6 )
				{
					if( userProfile.Level >= 25 )
						isUnlockOneItem = true;
				}
				else if( i == 7 )
				{
					int valGooglePlus = PlayerPrefs.GetInt( "google_login", 0 );
					if( valGooglePlus == 1 )
						isUnlockOneItem = true;
				}

				if( isUnlockOneItem == true )
				{
					// Unlocking writes level 9. That value lies outside 1 to 4, so
					// CheckAvailableUpgrade skips it until the character is bought.
					userProfile.AnimalLevel[i] = 9;
					isUnlock = true;

					// Update
					if( isUpdate == true )
					{
						foreach( GameObject loopObj in characterList.GetItemList() )
						{
							if( loopObj.GetComponent<CharacterBar>().CharID == i )
							{
								loopObj.GetComponent<CharacterBar>().UpdateData();
								characterList.UpdateClip( loopObj );
								break;
							}
						}
					}
				}
			}
		}

		if( isUnlock == true )
		{
			// One network save covers every unlock in this pass, and the badge is switched on.
			StartCoroutine( userProfile.eNetSendBuyCharacter() );
			newItemAvailable.SetActive( true );
		}
	}

	public void ChangeSelectCharacter( int char_id )
	{
		// Don't need to over-write a userprofile, because that's same to old-data.
		foreach( GameObject loopObj in characterList.GetItemList() )
		{
			if( loopObj.GetComponent<CharacterBar>().CharID == userProfile.SelectedAnimal )
			{
				loopObj.GetComponent<CharacterBar>().SetUnSelect();
				userProfile.SelectedAnimal = char_id;
				ReloadCharacterPortrait();
				userProfile.NetSendSelectCharacter();
				break;
			}
		}
	}
	
	public IEnumerator BuyCharacter( int char_id )
	{
		// The price comes from GlobalData.animalPrice by character index.
		int price = GlobalData.Instance().animalPrice[char_id];

		// With too little gold, the message opens over the character panel and nothing in the
		// profile changes.
		if( userProfile.Gold < price )
		{
			OpenNotEnoghGoldMsg( characterSelectPanel );
			yield break;
		}
		
		// Gold is deducted and the level set to 1 before the network call, so the badge check
		// already counts the new character.
		userProfile.Gold -= price;
		userProfile.AnimalLevel[char_id] = 1;
		CheckAvailableUpgrade();

		yield return StartCoroutine( userProfile.eNetSendBuyCharacter() );
		userProfile.netError = null;
		
		if( userProfile.netError == null )
		{
			// After the save, the gold label, the upgrade panel and the bought character's bar are
			// refreshed.
			goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
			characterUpgradePanel.UpdateData( char_id );
			
			foreach( GameObject loopObj in characterList.GetItemList() )
			{
				if( loopObj.GetComponent<CharacterBar>().CharID == char_id )
				{
					loopObj.GetComponent<CharacterBar>().UpdateData();
					characterList.UpdateClip( loopObj );
					break;
				}
			}

			AnalysticsManager.SendAnalysticsEvent("Character", "BuyGold", AnalysticsManager.characterName[char_id]);
			OpenSuccessBuyMsg( characterSelectPanel, GlobalData.GetString( "MsgText", 1 ) );
		}
		else
		{
			userProfile.Gold += price;
			userProfile.AnimalLevel[char_id] = 9;
			OpenNetworkErrorMsg( characterSelectPanel );
		}
	}
	
	public void BuyNowCharacter( int char_id )
	{
		// Sets level 1 without deducting gold. It saves with SaveAllData instead of a network
		// coroutine.
		userProfile.AnimalLevel[char_id] = 1;
		CheckAvailableUpgrade();
		
		characterUpgradePanel.UpdateData( char_id );
		
		foreach( GameObject loopObj in characterList.GetItemList() )
		{
			if( loopObj.GetComponent<CharacterBar>().CharID == char_id )
			{
				loopObj.GetComponent<CharacterBar>().UpdateData();
				characterList.UpdateClip( loopObj );
				break;
			}
		}

		OpenSuccessBuyMsg( characterSelectPanel, GlobalData.GetString( "MsgText", 1 ) );
		userProfile.SaveAllData();
		AnalysticsManager.SendAnalysticsEvent("Character", "BuyCash", AnalysticsManager.characterName[char_id]);
	}
	
	public void OpenCharacterUpgradePanel( int char_id )
	{
		// The upgrade panel slides in at z −200 while the list panel and its scroll view stop
		// taking input.
		uiState = UIState.UI_CHARACTER_DETAIL;
		curSelectCharacter = char_id;
		characterUpgradePanel.transform.position = new Vector3( 0f, 0f, -200f );
		UpdateCharacterUpgradePanel();
		EnableInputPanel( characterSelectPanel, false );
		EnableInputPanel( characterList.gameObject, false );
	}

	public void CloseCharacterUpgradePanel()
	{
		uiState = UIState.UI_CHARACTER_SELECT;
		// Parked off screen at x −2000, keeping its z so it reopens in front.
		characterUpgradePanel.transform.position = new Vector3( -2000f, 0f, -200f );
		EnableInputPanel( characterSelectPanel, true );
		EnableInputPanel( characterList.gameObject, true );
	}
	
	public void UpdateCharacterUpgradePanel()
	{
		characterUpgradePanel.UpdateData( curSelectCharacter );
	}
	
	public void OnBtnCharacterUpgrade()
	{
		StartCoroutine( CharacterUpgrade() );
	}
	
	IEnumerator CharacterUpgrade()
	{
		// The price is looked up for the current level before the guard. For example, a character
		// at level 3 costs GetCharacterUpgradePrice(id, 3) and moves to level 4.
		int price = GlobalData.GetCharacterUpgradePrice( curSelectCharacter, userProfile.AnimalLevel[curSelectCharacter] );

		// Locked characters (0) and those at level 5 or above leave without any message.
		if( userProfile.AnimalLevel[curSelectCharacter] >= 5 || userProfile.AnimalLevel[curSelectCharacter] == 0 )
			yield break;
		
		if( price > userProfile.Gold )
		{
			OpenNotEnoghGoldMsg( characterUpgradePanel.gameObject );
			yield break;
		}
		
		userProfile.Gold -= price;
		userProfile.AnimalLevel[curSelectCharacter]++;
		CheckAvailableUpgrade();

		yield return StartCoroutine( userProfile.eNetSendBuyCharacter() );
		userProfile.netError = null;
		
		if( userProfile.netError == null )
		{
			goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
			UpdateCharacterUpgradePanel();
			
			foreach( GameObject loopObj in characterList.GetItemList() )
			{
				if( loopObj.GetComponent<CharacterBar>().CharID == curSelectCharacter )
				{
					loopObj.GetComponent<CharacterBar>().UpdateData();
					break;
				}
			}
			
			// Reaching level 5 can satisfy the two-max-level rule that unlocks character 4.
			if( userProfile.AnimalLevel[curSelectCharacter] == 5 )
			{
				CheckUnlockByMaxLevel();
			}
		}
		else
		{
			userProfile.Gold += price;
			userProfile.AnimalLevel[curSelectCharacter]--;
			OpenNetworkErrorMsg( characterUpgradePanel.gameObject );
		}

		// Runs after every upgrade that gets past the gold check, whichever branch follows.
		CheckCharacterUnlock(true);
	}
	
	void CheckUnlockByMaxLevel()
	{
		// Counts level-5 entries among the first seven characters only. Character 4 unlocks when
		// it is still at 0 and at least two characters are at 5. No network save is started here,
		// and every bar with CharID 4 is refreshed.
		int maxLevelCount = 0;
		int i = 0;

		for( i = 0 ; i < 7 ; i++ )
			if( userProfile.AnimalLevel[i] == 5 )
				maxLevelCount++;

		if( userProfile.AnimalLevel[4] == 0 && maxLevelCount >= 2 )
		{
			userProfile.AnimalLevel[4] = 9;

			foreach( GameObject loopObj in characterList.GetItemList() )
			{
				if( loopObj.GetComponent<CharacterBar>().CharID == 4 )
				{
					loopObj.GetComponent<CharacterBar>().UpdateData();
					characterList.UpdateClip( loopObj );
				}
			}
		}
	}

	// Boost Shop	
	public void OnBtnBoost0()
	{
		// The four boost buttons map to boost types 0 to 3, each with its own analytics view name.
		OpenBoostBuyPanel( 0 );
		AnalysticsManager.SendAnalysticsView("BuyHeartBoost");
	}
	public void OnBtnBoost1()
	{
		OpenBoostBuyPanel( 1 );
		AnalysticsManager.SendAnalysticsView("BuyArrowBoost");
	}
	public void OnBtnBoost2()
	{
		OpenBoostBuyPanel( 2 );
		AnalysticsManager.SendAnalysticsView("BuyGoldJellyBoost");
	}
	public void OnBtnBoost3()
	{
		OpenBoostBuyPanel( 3 );
		AnalysticsManager.SendAnalysticsView("BuyDashBoost");
	}

	void OpenBoostBuyPanel( int boost_type )
	{
		int i = 0;
		// Tier i buys buyCount[i] items, matching the amounts passed by BtnBuyBoost1 to
		// BtnBuyBoost3.
		int[] buyCount = { 1, 5, 10 };
		btnBuyGold[0].SetInputEnable( false );
		btnBuyGold[1].SetInputEnable( false );
		uiState = UIState.UI_BOOST_BUY;
		curSelectBoost = boost_type;

		for( i = 0 ; i < 3 ; i++ )
		{
			boostPrice[i].text = string.Format( "{0:n0}", GlobalData.GetBoostPrice( curSelectBoost, buyCount[i] ) );
			// Sprite names combine type and tier. For example, type 2 at tier 1 uses
			// "buy_boost2_1".
			boostImg[i].SetSprite( boostImg[i].atlas, boostImg[i].atlas.GetIndexByName( "buy_boost"+boost_type+"_"+i ), false );

			// The BoostDesc string for this boost is used as a format string, with the tier's item
			// count as its argument.
			boostDesc[i].text = string.Format( GlobalData.GetString( "BoostDesc", curSelectBoost ), buyCount[i] );
		}
		
		EnableInputPanel( lobbyRankPanel, false );
		boostBuyPanel.transform.localPosition = new Vector3( 0f, 30f, -100f );

		// A banner is created and shown on mobile while the boost panel is open;
		// CloseBoostBuyPanel hides it.
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			AdMobPlugin.CreateBannerView( GlobalData.AdmobUnitID, AdMobPlugin.AdSize.Banner, false );
			AdMobPlugin.ShowBannerView();
		}
	}
	
	public void CloseBoostBuyPanel()
	{
		btnBuyGold[0].SetInputEnable( true );
		btnBuyGold[1].SetInputEnable( true );
		uiState = UIState.UI_LOBBY;
		boostBuyPanel.transform.position = new Vector3( -2000f, 0f, -100f );
		EnableInputPanel( lobbyRankPanel, true );

		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			AdMobPlugin.HideBannerView();
		}
	}
	
	public void BtnBuyBoost1()
	{
		// The three buy buttons pass 1, 5 and 10, the same counts shown for the three tiers.
		StartCoroutine( BtnBuyBoost( 1 ) );
	}

	public void BtnBuyBoost2()
	{
		StartCoroutine( BtnBuyBoost( 5 ) );
	}

	public void BtnBuyBoost3()
	{
		StartCoroutine( BtnBuyBoost( 10 ) );
	}
	
	public IEnumerator BtnBuyBoost( int num )
	{
		// The price depends on the boost type chosen when the panel opened and on the count.
		int price = GlobalData.GetBoostPrice( curSelectBoost, num );
		
		if( price > userProfile.Gold )
		{
			/* not enough gold */
			OpenNotEnoghGoldMsg( boostBuyPanel );
			yield break;
		}
		
		userProfile.Gold -= price;
		userProfile.Boost[curSelectBoost] += num;
		// The achievement counter rises by one per purchase, whatever the count.
		achievementMgr.boughtBoost++;

		AnalysticsManager.SendAnalysticsEvent("Boost", "Buy", AnalysticsManager.boostName[curSelectBoost]);

		// Gold just dropped, so the upgrade badge may turn off.
		CheckAvailableUpgrade();

		yield return StartCoroutine( userProfile.eNetSendBuyBoost() );
		userProfile.netError = null;
		
		if( userProfile.netError == null )
		{
			// After the save, the boost count and gold labels are refreshed and the success popup
			// opens over the boost panel.
			boostCount[curSelectBoost].text = "" + userProfile.Boost[curSelectBoost];
			goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
			OpenSuccessBuyMsg( boostBuyPanel, GlobalData.GetString( "MsgText", 0 ) );
		}
		else
		{
			userProfile.Gold += price;
			userProfile.Boost[curSelectBoost] -= num;
			OpenNetworkErrorMsg( boostBuyPanel );
		}
	}

	// Daily challenge
	void InitDailyChallenge()
	{
		GlobalData gb = GlobalData.Instance();
		// DailyChallengeID holds both the challenge kind and its level. For example, ID 20 gives
		// id 2 and level 3, so the goal is dailyChallengeGoal[2] × 3 and the reward is
		// dailyChallengeRewardGold[2] × 3.
		int id = (userProfile.DailyChallengeID % 9);
		int level = (userProfile.DailyChallengeID / 9) + 1;
		int goalCount = gb.dailyChallengeGoal[id] * level;

		dailyChallengeTitle.text = GlobalData.GetString( "DailyChallengeTitle", id );
		dailyChallengeCount.text = string.Format( "{0}/{1}", userProfile.DailyChallengeProgress, goalCount );
		
		// Once progress reaches the goal, the reward button appears with its gold amount and the
		// "trophy" sprite. Otherwise the button is hidden and "trophy1" is shown.
		if( userProfile.DailyChallengeProgress >= goalCount )
		{
			dailyChallengeRewardButton.gameObject.SetActive( true );
			dailyChallengeRewardNum.text = string.Format( "{0:n0}", gb.dailyChallengeRewardGold[id]*level );
			dailyChallengeIcon.SetSprite( dailyChallengeIcon.atlas, dailyChallengeIcon.atlas.GetIndexByName("trophy"), false );
		}
		else
		{
			dailyChallengeRewardButton.gameObject.SetActive( false );
			dailyChallengeIcon.SetSprite( dailyChallengeIcon.atlas, dailyChallengeIcon.atlas.GetIndexByName("trophy1"), false );
		}
	}
	
	// Send request the new daily challenge to server.
	void OnBtnDailyChallengeReward()
	{
		// Plays the sound on the reward button's parent before the reward coroutine starts.
		dailyChallengeRewardButton.transform.parent.audio.Play();
		StartCoroutine( DailyChallengeReward() );
	}
	
	IEnumerator DailyChallengeReward()
	{
		GlobalData gb = GlobalData.Instance();
		// Reward and goal are recomputed from the current ID, before it advances.
		int id = (userProfile.DailyChallengeID % 9);
		int level = (userProfile.DailyChallengeID / 9) + 1;
		int goalCount = gb.dailyChallengeGoal[id] * level;
		int rewardGold = gb.dailyChallengeRewardGold[id] * level;
		
		userProfile.Gold += rewardGold;
		userProfile.DailyChallengeID++;
		
		// Once the ID reaches DailyChallengeCount, it steps back by 8. For example, with a count
		// of 27, ID 27 becomes 19, which is id 1 at level 3.
		if( userProfile.DailyChallengeID >= GlobalData.DailyChallengeCount ) // reset daily challenge
			userProfile.DailyChallengeID -= 8;
		
		userProfile.DailyChallengeProgress = 0;
		
		yield return StartCoroutine( userProfile.eNetSendUpdateDaily() );
		userProfile.netError = null;
		
		if( userProfile.netError == null )
		{
			// After the save, the gold label updates and the card is redrawn for the next
			// challenge.
			goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
			InitDailyChallenge();
		}
		else
		{
			userProfile.Gold -= rewardGold;
			OpenNetworkErrorMsg( lobbyRankPanel );
		}

		// The gold effect flies from the reward button to the gold label, 10 lower in z than both.
		Vector3 pos1 = new Vector3( dailyChallengeRewardButton.transform.position.x, dailyChallengeRewardButton.transform.position.y, dailyChallengeRewardButton.transform.position.z-10 );
		Vector3 pos2 = new Vector3( goldNum.transform.position.x, goldNum.transform.position.y, goldNum.transform.position.z-10 );

		GameObject effGold = Instantiate( Resources.Load( "eff_gold" ), pos1, Quaternion.identity) as GameObject;

		float effGoldTime = 0;
		if( effGold != null )
		{
			while( true )
			{
				// A factor of 2.5 × time reaches the label at 0.4 s, when the loop ends. For
				// example, after 0.2 s the effect is halfway.
				effGold.transform.position = Vector3.Lerp( pos1, pos2, effGoldTime*2.5f );
				
				effGoldTime += Time.deltaTime;
				
				if( effGoldTime >= 0.4f )
					break;
				
				yield return null;
			}
		}

		// The effect stays for half a second at the label before it is destroyed.
		yield return new WaitForSeconds( 0.5f );

		Destroy( effGold );
	}

	void OpenGoldPurchasePanel( GameObject panel )
	{
		for( int i = 0 ; i < 3 ; i++ )
		{
			// The price strings come from GlobalData for tiers 0 to 2.
			goldPurchasePrice[i].text = GlobalData.GetGoldPurchasePrice( i );
		}
		
		// Opened from the lobby, it blocks the lobby's inputs itself. From any other state it sits
		// 200 lower in z than the given panel, and that panel's input was already turned off by
		// whoever opened the not-enough-gold message.
		if( uiState == UIState.UI_LOBBY )
		{
			prevUiState = UIState.UI_LOBBY;
			goldPurchasePanel.transform.position = new Vector3( 0f, 30f, -250f );
			btnBuyGold[0].SetInputEnable( false );
			btnBuyGold[1].SetInputEnable( false );
			EnableInputPanel( lobbyRankPanel, false );
		}
		else
		{
			prevUiState = uiState;
			goldPurchasePanel.transform.position = new Vector3( 0f, 30f, panel.transform.position.z-200f );
		}


		// The state it was opened from is kept in prevUiState so closing can restore it.
		uiState = UIState.UI_GOLD_BUY;

		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			AdMobPlugin.CreateBannerView( GlobalData.AdmobUnitID, AdMobPlugin.AdSize.Banner, false );
			AdMobPlugin.ShowBannerView();
		}

		AnalysticsManager.SendAnalysticsView("BuyGold");
	}
	
	void CloseGoldPurchasePanel()
	{
		// Undoes whichever branch OpenGoldPurchasePanel took. Outside the lobby it re-enables
		// panelStack, which OpenNotEnoghGoldMsg set.
		if( prevUiState == UIState.UI_LOBBY )
		{
			btnBuyGold[0].SetInputEnable( true );
			btnBuyGold[1].SetInputEnable( true );
			EnableInputPanel( lobbyRankPanel, true );
		}
		else
		{
			EnableInputPanel( panelStack, true );
		}

		uiState = prevUiState;
		goldPurchasePanel.transform.position = new Vector3( -4000f, 0f, -100f );

		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			AdMobPlugin.HideBannerView();
		}
	}

	/// <summary>
	/// Tier buttons map to index 0, 1 or 2. The index also selects the Android item id and the gold
	/// amount.
	/// </summary>
	void OnBtnBuyGold1()	{		OnBtnBuyGold(0);	}
	void OnBtnBuyGold2()	{		OnBtnBuyGold(1);	}
	void OnBtnBuyGold3()	{		OnBtnBuyGold(2);	}

	void OnBtnBuyGold( int i )
	{
		// The gold panel ignores input until cbBuyItemResult re-enables it.
		EnableInputPanel( goldPurchasePanel, false );

		if( Application.platform == RuntimePlatform.Android )
		{
			int id = i;
			GoogleIABManager.GetInstance().InAppBuyItem( GlobalData.Instance().androidItemId[id], cbBuyItemResult );
		}

		AnalysticsManager.SendAnalysticsEvent("Gold", "Buy", "Tier"+(i+1));

		// In the editor there is no store, so the tier's gold is credited and sent directly.
		if( Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor )
		{
			int goldVal = GlobalData.GetPurchaseGoldValue( i );
			userProfile.Gold += goldVal;
			goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
			userProfile.NetSendPurchaseGold( goldVal );
			OpenSuccessBuyMsg( goldPurchasePanel, GlobalData.GetString( "MsgText", 2 ) );
		}
	}
	
	void cbBuyItemResult( int data )
	{
		// −1 means the purchase failed and −2 means it was cancelled. Any other value is treated
		// as the tier index for the gold amount. Each case reports through the success popup, and
		// input is restored afterwards.
		if( data == -1 )
		{
			OpenSuccessBuyMsg( goldPurchasePanel, "Purchase failed." );
		}
		else if( data == -2 )
		{
			OpenSuccessBuyMsg( goldPurchasePanel, "Cancel purchase." );
		}
		else
		{
			int goldVal = GlobalData.GetPurchaseGoldValue( data );
			userProfile.Gold += goldVal;
			goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
			userProfile.NetSendPurchaseGold( goldVal );
			OpenSuccessBuyMsg( goldPurchasePanel, GlobalData.GetString( "MsgText", 2 ) );
		}

		EnableInputPanel( goldPurchasePanel, true );
	}

	void cbQueryInventoryResult( string sku )
	{
		// Looks up the reported sku by its position in androidItemId. Positions 0 to 5 are gold
		// tiers, 6 is the starter pack, 7 and 8 are skipped, and 9 upward unlock character i − 8.
		// For example, position 9 gives character 1 and position 12 gives character 4.
		for( int i = 0 ; i < GlobalData.Instance().androidItemId.Length ; i++ )
		{
			if( GlobalData.Instance().androidItemId[i].CompareTo(sku) == 0 )
			{
				if( i <= 5 )
				{
					int goldVal = GlobalData.GetPurchaseGoldValue( i );
					userProfile.Gold += goldVal;
					goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
					userProfile.NetSendPurchaseGold( goldVal );
				}
				else if( i == 6 ) // starterpack
				{
					// Same grant as cbBuyStarterpack: 10000 gold, character 2 at level 1, and the
					// starterpack pref set so the offer stops appearing.
					int goldVal = 10000;
					userProfile.Gold += goldVal;
					goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
					userProfile.AnimalLevel[2] = 1;
					
					foreach( GameObject loopObj in characterList.GetItemList() )
					{
						if( loopObj.GetComponent<CharacterBar>().CharID == 2 )
						{
							loopObj.GetComponent<CharacterBar>().UpdateData();
							characterList.UpdateClip( loopObj );
							break;
						}
					}
					
					userProfile.NetSendPurchaseGold( goldVal );
					PlayerPrefs.SetInt( "starterpack", 1 );
				}
				else if( i == 7 || i == 8 )
				{
					continue;
				}
				else if( i >= 9 )
				{
					int index = i-9+1;
					userProfile.AnimalLevel[index] = 1;

					foreach( GameObject loopObj in characterList.GetItemList() )
					{
						if( loopObj.GetComponent<CharacterBar>().CharID == index )
						{
							loopObj.GetComponent<CharacterBar>().UpdateData();
							characterList.UpdateClip( loopObj );
							break;
						}
					}

					userProfile.SaveAllData();
				}
			}
		}
	}
	
	void OpenNotEnoghGoldMsg( GameObject panel )
	{
		// Remembers the covered panel so the close button, or the gold panel opened from here, can
		// re-enable it. The message sits 200 lower in z than that panel.
		panelStack = panel;
		notEnoughGoldMsg.transform.position = new Vector3( 0f, 0f, panelStack.transform.position.z-200 );
		EnableInputPanel( panel, false );
	}
	
	void OnBtnOpenGoldPurchasePanel()
	{
		// The message is hidden before the gold panel opens over the same covered panel.
		notEnoughGoldMsg.transform.position = new Vector3( 0f, 2000f, 0f );
		OpenGoldPurchasePanel( panelStack );
	}
	
	void OnBtnCloseNotEnoughGoldMsg()
	{
		notEnoughGoldMsg.transform.position = new Vector3( 0f, 2000f, 0f );
		EnableInputPanel( panelStack, true );
	}

	void OpenNetworkErrorMsg( GameObject panel )
	{
		// Uses a separate field from panelStack, so a network error does not change which panel
		// the gold flow will restore.
		netPanelStack = panel;
		networkErrorMsg.transform.position = new Vector3( 0f, 0f, netPanelStack.transform.position.z-100 );
		EnableInputPanel( panel, false );
	}
	
	void OnBtnCloseNetworkErrorMsg()
	{
		networkErrorMsg.transform.position = new Vector3( 0f, 2000f, 0f );
		EnableInputPanel( netPanelStack, true );
	}
	
	void OpenDisconnectNetworkMsg( GameObject panel )
	{
		netPanelStack = panel;
		disconnectNetworkMsg.transform.position = new Vector3( 0f, 0f, netPanelStack.transform.position.z-100 );
		EnableInputPanel( panel, false );
	}
	
	void OnBtnCloseDisconnectNetworkMsg()
	{
		disconnectNetworkMsg.transform.position = new Vector3( 0f, 2000f, 0f );
		EnableInputPanel( netPanelStack, true );
	}

	IEnumerator WaitForSuccessBuyMsg()
	{
		// Counts frames until 0.7 s have passed, then hides the popup and re-enables the panel it
		// covered.
		float time = 0;
		while( true )
		{
			yield return null;
			
			time += Time.deltaTime;
			
			if( time >= 0.7f )
			{
				successBuyMsg.transform.position = new Vector3( 0f, 2000f, 0f );
				EnableInputPanel( modalPopupPanel , true );
				break;
			}
		}
	}

	void OnBtnOption()
	{
		btnBuyGold[0].SetInputEnable( false );
		btnBuyGold[1].SetInputEnable( false );
		uiState = UIState.UI_OPTION;
		EnableInputPanel( lobbyRankPanel, false );
		configPanel.transform.position = new Vector3( 0, 0, -100 );
	}

	void OnBtnOptionClose()
	{
		btnBuyGold[0].SetInputEnable( true );
		btnBuyGold[1].SetInputEnable( true );
		uiState = UIState.UI_LOBBY;
		// Closing the option panel is what saves the BGM and sound toggles.
		userProfile.SaveAllData();
		configPanel.transform.position = new Vector3( 0, -3000, -100 );
		EnableInputPanel( lobbyRankPanel, true );
	}

	void OpenSuccessBuyMsg( GameObject panel, string msg )
	{
		// The popup always uses z −490, whatever the panel's depth. It is started by name, so the
		// coroutine method name must stay as it is.
		modalPopupPanel = panel;
		successBuyMsg.transform.position = new Vector3( 0f, 0f, -490f );
		successBuyMsg.transform.Find( "Text" ).GetComponent<TextMesh>().text = msg;
		EnableInputPanel( panel, false );
		
		StartCoroutine( "WaitForSuccessBuyMsg" );
	}

	IEnumerator OpenNetworkLoadingMsg( GameObject panel )
	{
		modalPopupPanel = panel;
		EnableInputPanel( panel, false );
		// The spinner sits 100 lower in z than the covered panel. It turns 100 degrees per second
		// until CloseNetworkLoadingMsg deactivates it, which ends the loop.
		networkLoadingMsg.transform.position = new Vector3( 0f, 0f, modalPopupPanel.transform.position.z-100f );
		networkLoadingMsg.SetActive( true );
		
		GameObject icon = networkLoadingMsg.transform.Find( "icon" ).gameObject;
		
		while( networkLoadingMsg.activeSelf == true )
		{
			yield return null;
			
			icon.transform.Rotate( Vector3.back, Time.deltaTime * 100 );
		}
	}
	
	void CloseNetworkLoadingMsg()
	{
		networkLoadingMsg.transform.position = new Vector3( 0f, 2000f, 0f );
		networkLoadingMsg.SetActive( false );
		EnableInputPanel( modalPopupPanel, true );
	}

	void OpenExitGameMsg()
	{
		btnBuyGold[0].SetInputEnable( false );
		btnBuyGold[1].SetInputEnable( false );
		uiState = UIState.UI_EXITGAME_MSG;
		exitGameMsg.transform.position = new Vector3( 0, 0, -100 );
		exitGameMsg.SetActive( true );
		// The lobby panel moves off to x 2000 while the full-screen exit message is shown;
		// CloseExitGameMsg moves it back to the origin.
		lobbyRankPanel.transform.position = new Vector3( 2000, 0, 0 );

		if( Application.platform == RuntimePlatform.Android )
		{
			// On Android a medium rectangle ad is shown inside the exit message; it is hidden
			// again on close.
			AdMobPlugin.CreateRectView( GlobalData.AdmobUnitID, AdMobPlugin.AdSize.MediumRectangle, false );
			AdMobPlugin.ShowRectView();
		}
	}

	void CloseExitGameMsg()
	{
		btnBuyGold[0].SetInputEnable( true );
		btnBuyGold[1].SetInputEnable( true );
		uiState = UIState.UI_LOBBY;
		exitGameMsg.transform.position = new Vector3( 0, 2000, -100 );
		exitGameMsg.SetActive( false );
		lobbyRankPanel.transform.position = new Vector3( 0, 0, 0 );

		if( Application.platform == RuntimePlatform.Android )
		{
			AdMobPlugin.HideRectView();
		}
	}

	void OnBtnExitGame()
	{
		StartCoroutine( "exitGame" );
	}
	
	IEnumerator exitGame()
	{
		// Waits a quarter second, then stops game time and quits.
		yield return new WaitForSeconds( 0.25f );
		Time.timeScale = 0f;
		Application.Quit();
	}

	void OnEnable()
	{
		// OnEnable and OnDisable pair the subscribe and unsubscribe, so a disabled lobby stops
		// receiving AdMob events.
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			print("Registering for AdMob Events");
			AdMobPlugin.ReceivedAd += HandleReceivedAd;
		}
	}

	void OnDisable()
	{
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			print("Unregistering for AdMob Events");
			AdMobPlugin.ReceivedAd -= HandleReceivedAd;
		}
	}

	public void HandleReceivedAd(string message)
	{
		Debug.Log ("HandleReceivedAd " + message);
		
		// An ad that arrives is kept only where its slot is wanted. "box" ads stay during the exit
		// message and "banner" ads stay during the boost or gold panels; otherwise the view is
		// hidden.
		if( message.CompareTo("box") == 0 )
		{
			if( uiState == UIState.UI_EXITGAME_MSG )
			{
				AdMobPlugin.HideRectView();
				AdMobPlugin.ShowRectView();
			}
			else
			{
				AdMobPlugin.HideRectView();
			}
		}
		else if( message.CompareTo("banner") == 0 )
		{
			if( uiState == UIState.UI_BOOST_BUY || uiState == UIState.UI_GOLD_BUY )
			{
				AdMobPlugin.HideBannerView();
				AdMobPlugin.ShowBannerView();
			}
			else
			{
				AdMobPlugin.HideBannerView();
			}
		}
	}

	public void OnBtnBGM()
	{
		userProfile.confBGM = !userProfile.confBGM;

		// Toggling also stops or resumes the lobby music at once. It replays whatever clip the
		// audio source holds.
		if( userProfile.confBGM == false )
			audio.Stop();
		else
			audio.Play();
	}

	public void OnBtnSF()
	{
		userProfile.confSF = !userProfile.confSF;
	}

	public void OnBtnMoregames()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// Calls a Java method on the current Android activity, passing a store search link.
			AndroidJavaClass javaClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject javaObject = javaClass.GetStatic<AndroidJavaObject> ("currentActivity");
			javaObject.Call ("MarketLink_U", "market://search?q=Evrador");
		}
	}

	void OpenStarterPackPanel()
	{
		// Shown only if the pack was never bought, the player just levelled up, level is 10 or
		// less, and character 2 is not owned.
		int isShow = PlayerPrefs.GetInt( "starterpack", 0 );
		if( isShow == 1 ) return;
		
		if( GlobalData.IsLevelup == false ) return;
		
		if( userProfile.Level > 10 ) return;
		
		// Levels 1 to 8 count as owned, while 0 and 9 still let the offer appear.
		if( userProfile.AnimalLevel[2] >= 1 && userProfile.AnimalLevel[2] < 9 ) return;
		
		// The lobby panel becomes panelStack so closing the pack re-enables it.
		panelStack = lobbyRankPanel;
		EnableInputPanel( panelStack, false );
		
		starterPackPanel.transform.position = new Vector3( 0f, 0f, -250f );
		
		TextMesh text = starterPackPanel.transform.FindChild( "Price" ).GetComponent<TextMesh>();
		text.text = GlobalData.GetStarterPackPrice();
		
		text = starterPackPanel.transform.FindChild( "disPrice" ).GetComponent<TextMesh>();
		text.text = GlobalData.GetStarterPackDisPrice();
		
		uiState = UIState.UI_STARTERPACK;
	}
	
	void CloseStarterPackPanel()
	{
		starterPackPanel.transform.position = new Vector3( -4000f, 0f, -100f );
		EnableInputPanel( panelStack, true );
	}
	
	void OnBtnCloseStarterPack()
	{
		CloseStarterPackPanel();
		uiState = UIState.UI_LOBBY;
	}

	void OnBtnBuyStarterPack()
	{
		EnableInputPanel( starterPackPanel, false );
		// Uses the item id at position 6, the same position cbQueryInventoryResult treats as the
		// starter pack.
		GoogleIABManager.GetInstance().InAppBuyItem( GlobalData.Instance().androidItemId[6], cbBuyStarterpack );
	}
	
	void cbBuyStarterpack( int data )
	{
		Debug.Log ("cbBuyStarterpack!!! ");

		// Input comes back whatever the result. The popup is opened with goldPurchasePanel as its
		// covered panel, so that panel's input is off for 0.7 s.
		EnableInputPanel( starterPackPanel, true );
		
		if( data == -1 )
		{
			OpenSuccessBuyMsg( goldPurchasePanel, "Purchase failed." );
		}
		else if( data == -2 )
		{
			OpenSuccessBuyMsg( goldPurchasePanel, "Cancel purchase." );
		}
		else
		{
			int goldVal = 10000;
			userProfile.Gold += goldVal;
			goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
			userProfile.AnimalLevel[2] = 1;
			
			foreach( GameObject loopObj in characterList.GetItemList() )
			{
				if( loopObj.GetComponent<CharacterBar>().CharID == 2 )
				{
					loopObj.GetComponent<CharacterBar>().UpdateData();
					characterList.UpdateClip( loopObj );
					break;
				}
			}

			userProfile.NetSendPurchaseGold( goldVal );

			PlayerPrefs.SetInt( "starterpack", 1 );

			OpenSuccessBuyMsg( goldPurchasePanel, GlobalData.GetString( "MsgText", 3 ) );
			// On success the pack panel closes and uiState returns to the lobby.
			OnBtnCloseStarterPack();
		}
	}

	void RequestMarketReview()
	{
		int isShow = PlayerPrefs.GetInt( "marketreview", 0 );
		if( isShow == 1 ) return;
		
		if( GlobalData.IsLevelup == false ) return;
		
		// Asks for a review only on Android, right after a level-up to 3, 5, 7 or 9, and only
		// until the marketreview pref is set.
		if( userProfile.Level != 3 && userProfile.Level != 5 && userProfile.Level != 7 && userProfile.Level != 9 ) return;

		if( Application.platform != RuntimePlatform.Android ) return;

		AndroidJavaClass javaClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject javaObject = javaClass.GetStatic<AndroidJavaObject> ("currentActivity");
		javaObject.Call ("AskForAppMarketReview_U");
	}

	void cbReviewRequest( string data )
	{
		// Expects a JSON object with a string "result" field. "ok" grants 2000 gold on Android and
		// sets the pref so RequestMarketReview stops asking.
		Dictionary<string, object> jsonData = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
		
		string result = (string)jsonData["result"];
		
		if( result.CompareTo( "ok" ) == 0 )
		{
			if( Application.platform == RuntimePlatform.Android )
			{
				userProfile.Gold += 2000;
				goldNum.text = string.Format( "{0:n0}", userProfile.Gold );
			}

			PlayerPrefs.SetInt( "marketreview", 1 );
			Debug.Log( "Accept review " );
		}
		else
		{
			Debug.Log( "Cancel review" );
		}
	}
}
