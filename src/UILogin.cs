/*
 * Runs a title screen that also holds a Facebook and game-server login chain. On mobile, the first
 * Update requests an AdMobPlugin interstitial. A tap then waits briefly for that ad, or falls back
 * to an in-house popup, before a blinking touch-to-start prompt appears; a second tap stores
 * "lobby" in GlobalData and loads the "loading" scene. The login chain moves by assigning the
 * state property: each case in its setter starts a Facebook query or a WWW coroutine, and each
 * callback assigns the next state. Any network error hides the loading panel and resets to ready.
 * Player data is shared through the UserProfile singleton and through the PlayerPrefs keys "uid",
 * "fid", "isLogin" and "SaveLastTime".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class UILogin : MonoBehaviour
{
    public GUIText fbstate;
    public GameObject jalridex;
    public LibTest libtest;
    public ezButton btnPlay;
    public ezButton btnFBLogin;
    public exSpriteFont btnText;
    public GameObject LoadingPanel;
    public GameObject touchtostart;
    /// <summary>
    /// Created in Awake from a resource whose name includes the local code, then positioned by
    /// screen aspect ratio.
    /// </summary>
    private GameObject titleText;
    //Game Data
    private UserProfile                 userProfile;

    /// <summary>
    /// Holds the fids of rank entries that the server's friend list lacks; WaitForGetFriendList
    /// fills it and AddFriend joins it into one request.
    /// </summary>
    private List<string>                addFriendList = new List<string>();
    private string                      feedResult = string.Empty;

    //native
    private AndroidJavaObject curActivity;
    AndroidJavaClass mHelper;

    /// <summary>
    /// Ad and start-prompt phase. 9 subscribes the ad handlers and requests the interstitial (set
    /// in Start on mobile). 0 waits for the first tap. 1 waits for the ad to be ready. 2 waits for
    /// the close callback. Any other value, in practice 3, blinks touch-to-start and leaves on a
    /// tap.
    /// </summary>
    private int logo_state = 0;
    /// <summary>
    /// Counts seconds since the interstitial request; phase 1 gives up once it reaches 5.
    /// </summary>
    private float adDealyTime;

    //State
    private enum LoginState
    {
        ready = 0,
        fb_invalid,
        fb_login,
        fb_valid,
        fb_get_friend_list,
        server_login,
        success_login,
        get_frind_list,
        update_fb_friend,
        get_rank_info,
        ready_for_play
    };

    LoginState          _state;

    /// <summary>
    /// Assigning runs that step's side effect. fb_login and success_login assign state again from
    /// inside the setter, so one assignment can cascade through several steps in the same call.
    /// Assigning the same value again repeats its request.
    /// </summary>
    LoginState state
    {
        get { return _state; }
        set
        {
            _state = value;

            switch (_state)
            {
                case LoginState.ready:
                    btnText.text = "ready";
                    break;
                case LoginState.fb_invalid:
                    btnText.text = "FB_LOGIN";
                    break;
                case LoginState.fb_login:
                    btnText.text = "fb_login";
                    // With an existing Facebook session the login dialog is skipped and the chain
                    // goes straight to the user-info query.
                    if (FacebookManager.GetInstance().IsLoggedIn())
                    {
                        state = LoginState.fb_valid;
                    }
                    else
                    {
                        libtest.FacebookLogin(new FacebookManager.FacebookDelegate(this.FacebookLoginCallback));
                    }
                    break;
                case LoginState.fb_valid:
                    btnText.text = "fb_valid";
                    ShowLoadingPanel();
                    SetLoadMessage("Query Facebook info..");
                    // queryCBUserInfo parses the reply and assigns fb_get_friend_list, which
                    // continues the chain.
                    libtest.GetUserInfo(new FacebookManager.FacebookDelegate(this.queryCBUserInfo));
                    break;
                case LoginState.fb_get_friend_list:
                    btnText.text = "fb_get_friend_list";
                    SetLoadMessage("Query Facebook friends info");
                    libtest.GetFriendListAppUser(new FacebookManager.FacebookDelegate(this.queryCBFriendInfo));
                    break;
                case LoginState.server_login:
                    btnText.text = "server_login";
                    ShowLoadingPanel();
                    SetLoadMessage("Server Login");
                    ServerLogin();
                    break;
                case LoginState.success_login:
                    btnText.text = "success_login";
                    SetLoadMessage("Success Login");
                    // Guests skip the friend sync and rank fetch and go straight to
                    // ready_for_play.
                    if (userProfile.IsFBLogin == true)
                    {
                        state = LoginState.get_frind_list;
                    }
                    else
                    {
                        state = LoginState.ready_for_play;
                    }
                    break;
                case LoginState.get_frind_list:
                    btnText.text = "get_friend_list";
                    SetLoadMessage("Get friend lists..");
                    GetFriendList();
                    break;
                case LoginState.update_fb_friend:
                    btnText.text = "update_fb_friend";
                    SetLoadMessage("Update friend info..");
                     AddFriend();
                    break;
                case LoginState.get_rank_info:
                    btnText.text = "get_rank_info";
                    SetLoadMessage("Get rank info..");
                    GetRankList();
                    break;
                case LoginState.ready_for_play:
                    // Hiding the panel also gives both buttons back their touch handling, the
                    // counterpart of ShowLoadingPanel.
                    HideLoadingPanel();
                    btnText.text = "PLAY";
                    btnText.gameObject.SetActive(true);  
                    break;
            }
        }
    }

    void Awake()
    {
        titleText = Instantiate(Resources.Load("title_text_" + GlobalData.GetLocalCode())) as GameObject;
        // Worked cases: 1024x768 is about 1.33, so the camera size becomes 420 and x is 535.
        // 960x640 is exactly 1.5, so the second branch keeps the camera and uses x 535. 1920x1080
        // is about 1.78, so x becomes 620.
        if ((float)Screen.width / (float)Screen.height < 1.5f )
        {
            Camera.main.orthographicSize = 420.0f;
            titleText.transform.position = new Vector3(535, -177, -1);
        }
        else if((float)Screen.width / (float)Screen.height < 1.6f)
        {
            titleText.transform.position = new Vector3(535, -177, -1);
        }
        else
        {
            titleText.transform.position = new Vector3(620, -177, -1);
        }
    }

    // Use this for initialization
    void Start ()
    {
        //User Profile 
        userProfile = UserProfile.Instance();
        // Missing keys come back as "" and 0, so a first run starts as a guest with an empty uid
        // and fid.
        userProfile.uid = PlayerPrefs.GetString("uid");
        userProfile.fid = PlayerPrefs.GetString("fid");
        userProfile.IsFBLogin = (PlayerPrefs.GetInt("isLogin") == 0) ? false : true;
        userProfile.LoadAllData();

        //facebook
        if (GlobalData.useFacebook == true )
        {
            libtest.InitFacebook();
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            // Gets the current Android activity through UnityPlayer.currentActivity and calls its
            // Java method InitHelper with false.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            curActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            curActivity.Call("InitHelper", false);
        }
        if ( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android )
        {
            // Mobile starts at 9 so the next Update subscribes to the ad events and requests the
            // interstitial; other platforms stay at 0 and never request an ad.
            logo_state = 9;
        }
    }

    // Update is called once per frame
    void Update ()
    {

        if (logo_state == 9)
        {
            // These subscriptions are removed only when the screen is left, either by the tap in
            // the final phase or by OnBtnLogin.
            AdMobPlugin.FailedtoReceiveInterstitialAd += OnFailedtoReceiveInterstitialAd;
            AdMobPlugin.ClosedInterstitialAd += OnClosedInterstitialAd;
            AdMobPlugin.CreateInterstitialView(GlobalData.AdmobUnitID1);
            AdMobPlugin.RequestInterstitial();
            adDealyTime = 0.0f;
            logo_state = 0;
        }
        else if (logo_state == 0)
        {
            // The timer keeps running while the player has not tapped yet, so a slow first tap
            // gives the ad more time to load.
            adDealyTime += Time.deltaTime;
            if (Input.GetMouseButtonDown(0) == true)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    logo_state = 1;
                    // A tap at 5 seconds or later resets the timer to 3, leaving phase 1 about 2
                    // more seconds before it gives up. A tap at 2 seconds leaves about 3.
                    // OnFailedtoReceiveInterstitialAd forces the value to 5, so the same 2-second
                    // grace applies after a failure.
                    if (adDealyTime >= 5.0f)
                    {
                        adDealyTime = 3.0f;
                    }
                }
                else
                {
                    // Without ads the in-house panel is hidden and the prompt phase begins at
                    // once.
                    jalridex.SetActive(false);
                    logo_state = 3;
                }
            }
        }
        else if (logo_state == 1)
        {
            adDealyTime += Time.deltaTime;
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                // Shows the ad as soon as it is ready; phase 2 then does nothing until
                // OnClosedInterstitialAd moves on to 3.
                if (AdMobPlugin.IsReadyInterstitial() == true)
                {
                    AdMobPlugin.ShowInterstitial();
                    logo_state = 2;
                }
                else if (adDealyTime >= 5.0f)
                {
                    Debug.Log("InterstitialAd time over");
                    logo_state = 3;
                    // On timeout, Android with a network connection tries the in-house popup;
                    // every other case hides jalridex directly.
                    if (Application.platform == RuntimePlatform.Android && Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        ShowJalridexInhouseAd();
                    }
                    else
                    {
                        jalridex.SetActive(false);
                    }
                }
            }
        }
        else if (logo_state == 2)
        {

        }
        else
        {
            // Blinks the prompt once per second. Time.time*1000 % 1000 gives the milliseconds
            // within the current second: at 12.3 s the value is 300 and the prompt is hidden; at
            // 12.7 s it is 700 and shown.
            if ((Time.time * 1000) % 1000 < 500)
            {
                touchtostart.SetActive(false);
            }
            else
            {
                touchtostart.SetActive(true);
            }

            if (Input.GetMouseButtonDown(0) == true)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    // AdMobPlugin's events are static, so unsubscribing keeps them from holding
                    // this component after the scene changes.
                    AdMobPlugin.FailedtoReceiveInterstitialAd -= OnFailedtoReceiveInterstitialAd;
                    AdMobPlugin.ClosedInterstitialAd -= OnClosedInterstitialAd;
                }
                GlobalData.LoadNextScene = "lobby";
                Application.LoadLevel("loading");
            }
        }
    }


    /// <summary>
    /// Leaves for the lobby the same way as the final-phase tap, but unsubscribes on every
    /// platform; removing a handler that was never added has no effect in C#.
    /// </summary>
    void OnBtnLogin()
    {
        AdMobPlugin.FailedtoReceiveInterstitialAd -= OnFailedtoReceiveInterstitialAd;
        AdMobPlugin.ClosedInterstitialAd -= OnClosedInterstitialAd;
        GlobalData.LoadNextScene = "lobby";
        Application.LoadLevel("loading");
    }

    /// <summary>
    /// Starts the login chain only while the profile is not already marked as a Facebook login.
    /// </summary>
    void OnBtnFBLogin()
    {
        if (userProfile.IsFBLogin == false)
        {
            state = LoginState.fb_login;
        }
    }

    /// <summary>
    /// Clears the cached rank entries and the persisted login flag, shows the Facebook button again
    /// and returns the chain to ready.
    /// </summary>
    void OnBtnLogout()
    {
        libtest.FacebookLogout();
        userProfile.rankInfoList.Clear();
        PlayerPrefs.SetInt("isLogin", 0);
        userProfile.IsFBLogin = false;
        btnFBLogin.gameObject.SetActive(true);
        state = LoginState.ready;
    }

    /// <summary>
    /// Enters the chain directly at the user-info query, skipping the fb_login session check.
    /// </summary>
    void OnBtnTest()
    {
        ShowLoadingPanel();
        libtest.GetUserInfo(new FacebookManager.FacebookDelegate(this.queryCBUserInfo));
    }

    public void FacebookLoginCallback(FBResult result)
    {
    }

    /// <summary>
    /// Expects JSON with id, name and picture.data holding is_silhouette and url. A missing key
    /// throws, and the chain stops at its current step.
    /// </summary>
    public void queryCBUserInfo(FBResult data)
    {
        btnText.text = "get user info" + data.Text;
        Dictionary<string, object> dict = MiniJSON.Json.Deserialize(data.Text) as Dictionary<string, object>;
        Dictionary<string, object> picture = (Dictionary<string, object>)(((Dictionary<string, object>)dict["picture"])["data"]);
        
        // Concatenating with "" turns the id object into its string form.
        userProfile.fid = "" + dict["id"];

        RankInfo user = new RankInfo();
        user.fid = "" + dict["id"];
        user.name = "" + dict["name"];
        // A null pic_square marks an account that uses the default silhouette picture.
        if ((bool)picture["is_silhouette"] == true)
        {
            user.pic_square = null;
        }
        else
        {
            user.pic_square = "" + picture["url"];
        }

        // Clearing first makes the current player the first entry; queryCBFriendInfo then appends
        // friends after it.
        userProfile.rankInfoList.Clear();
        userProfile.rankInfoList.Add(user);

        state = LoginState.fb_get_friend_list;
    }

    public void queryCBFriendInfo(FBResult data)
    {
        // Reads the friend reply's data array. Only entries carrying an "installed" key become
        // rank entries, but picture.data is read for every entry before that check.
        Dictionary<string, object> dict = MiniJSON.Json.Deserialize(data.Text) as Dictionary<string, object>;
        List<object> friendArray = (List<object>)dict["data"];
        for (int i = 0; i < friendArray.Count; i ++)
        {
            Dictionary<string, object> friend = (Dictionary<string, object>)friendArray[i];
            Dictionary<string, object> picture = (Dictionary<string, object>)((Dictionary<string, object>)friend["picture"])["data"];
            if (friend.ContainsKey("installed") == true)
            {
                RankInfo user = new RankInfo();
                user.fid = "" + friend["id"];
                user.name = "" + friend["name"];

                if ((bool)picture["is_silhouette"] == true)
                {
                    user.pic_square = null;
                }
                else
                {
                    user.pic_square = "" + picture["url"];
                }
                userProfile.rankInfoList.Add(user);
            }
        }
        state = LoginState.server_login;
    }

    /// <summary>
    /// Handles the server login reply. level, exp, gold, selected_animal, score and animal must be
    /// numeric strings because they are cast to string and passed to int.Parse. boost, animals and
    /// daily are JSON arrays encoded as strings inside the reply.
    /// </summary>
    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        
        if (www.error == null)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(www.text);

            string uid = "" + data["uid"];
            // Both branches write the same key, so the server's uid is persisted whenever the
            // cached uid is empty or differs from it.
            if(userProfile.uid.CompareTo(string.Empty) == 0)
            {
                PlayerPrefs.SetString("uid", uid);
            }
            else if (userProfile.uid.CompareTo(uid) != 0)
            {
                PlayerPrefs.SetString("uid", uid);
            }
            userProfile.uid = uid;
            userProfile.Level = int.Parse((string)data["level"]);
            userProfile.Exp = int.Parse((string)data["exp"]);
            userProfile.Gold = int.Parse((string)data["gold"]);
            userProfile.SelectedAnimal = int.Parse((string)data["selected_animal"]);
            // For a guest the rank list is reset to one entry with the stored fid, so GetRankInfo
            // below finds the local player. For Facebook users the entry added by queryCBUserInfo
            // serves.
            if(userProfile.IsFBLogin == false)
            {
                RankInfo localUser = new RankInfo();
                localUser.fid = userProfile.fid;
                userProfile.rankInfoList.Clear();
                userProfile.rankInfoList.Add(localUser);
            }
            RankInfo user = userProfile.GetRankInfo(userProfile.fid);
            user.level = userProfile.Level;
            user.score = int.Parse((string)data["score"]);
            user.rank_animal = int.Parse((string)data["animal"]);
            userProfile.BestScore = user.score;

            int cnt = 0;
            List<object> boosts = (List<object>)MiniJSON.Json.Deserialize((string)data["boost"]);
            // Values are written to Boost[0], Boost[1] and onward in reply order. Convert.ToInt32
            // accepts the long or double values MiniJSON produces for numbers.
            foreach (object boost_cnt in boosts)
            {
                userProfile.Boost[cnt] = System.Convert.ToInt32(boost_cnt);
                cnt++;
            }

            List<object> animals = (List<object>)MiniJSON.Json.Deserialize((string)data["animals"]);
            cnt = 0;
            foreach (object animalLevel in animals)
            {
                userProfile.AnimalLevel[cnt] = System.Convert.ToInt32(animalLevel);
                cnt++;
            }

            // The first daily element is the challenge id and the second is its progress.
            List<object> daily = (List<object>)MiniJSON.Json.Deserialize((string)data["daily"]);
            userProfile.DailyChallengeID = int.Parse("" + daily[0]);
            userProfile.DailyChallengeProgress = int.Parse("" + daily[1]);

            state = LoginState.success_login;
        }
        else
        {
            // On a network error the panel is hidden so the buttons respond again, and the chain
            // restarts from ready.
            HideLoadingPanel();
            state = LoginState.ready;
        }
    }

    /// <summary>
    /// A Facebook login sends cmd=1 with both uid and fid; a guest sends cmd=0 with uid alone.
    /// Values are concatenated into the query string without escaping, and the reply is handled in
    /// WaitForRequest.
    /// </summary>
    void ServerLogin()
    {
        WWW www;        
        if (userProfile.IsFBLogin == true)
        {
            string url = "http://game-server.example/login.php?cmd=1&uid=" + userProfile.uid + "&fid=" + userProfile.fid;
            www = new WWW(url);
        }
        else
        {
            string url = "http://game-server.example/login.php?cmd=0&uid=" + userProfile.uid;
            www = new WWW(url);
        }
        
        StartCoroutine(WaitForRequest(www));
        return;
    }

    /// <summary>
    /// The reply is a JSON array of friend fids the server already stores. Every rank entry other
    /// than the player whose fid is not found by Contains is queued. Example: profile [me, A, B]
    /// and server [A] queue [B] and go to update_fb_friend; server [A, B] goes straight to
    /// get_rank_info.
    /// </summary>
    IEnumerator WaitForGetFriendList(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            List<object> data = (List<object>)MiniJSON.Json.Deserialize(www.text);

            addFriendList.Clear();
            foreach (RankInfo user in userProfile.rankInfoList)
            {
                if (user.fid.Equals(userProfile.fid))
                {
                    continue;
                }
                if (data.Contains(user.fid) == false)
                {
                    addFriendList.Add(user.fid);
                }

            }
            if (addFriendList.Count > 0)
            {
                state = LoginState.update_fb_friend;
            }
            else
            {
                state = LoginState.get_rank_info;
            }
        }
        else
        {
            HideLoadingPanel();
            state = LoginState.ready;
        }
    }

    void GetFriendList()
    {
        // The player's fid, not the server uid, is sent as the uid parameter.
        string url = "http://game-server.example/friend_list.php?uid=" + userProfile.fid + "&cmd=0";        
        WWW www = new WWW(url);
        StartCoroutine(WaitForGetFriendList(www));
    }
    
    /// <summary>
    /// Only the error field is checked; on success the body is ignored and the chain moves to the
    /// rank fetch.
    /// </summary>
    IEnumerator WaitForAddFriend(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            state = LoginState.get_rank_info;
        }
        else
        {
            HideLoadingPanel();
            state = LoginState.ready;
        }
    }

    /// <summary>
    /// Joins the queued fids with commas and no trailing comma, so [A, B, C] becomes "A,B,C". The
    /// setter reaches this only when the list is non-empty.
    /// </summary>
    void AddFriend()
    {
        string fuids = string.Empty;

        for (int i = 0; i < addFriendList.Count; i++)
        {
            if (i == addFriendList.Count - 1)
            {
                fuids += addFriendList[i];
            }
            else
            {
                fuids += addFriendList[i] + ",";
            }
        }

        string url = "http://game-server.example/friend_list.php?uid=" + userProfile.fid + "&cmd=1&fuids=" + fuids;
        WWW www = new WWW(url);
        StartCoroutine(WaitForAddFriend(www));
    }

    /// <summary>
    /// Each row uses short keys: u is the fid, s the score, a the animal and l the level. Rows for
    /// fids not in the profile are skipped. The state change runs before SortRankInfo, so
    /// ready_for_play sees the list unsorted.
    /// </summary>
    IEnumerator WaitForGetRankList(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            List<object> data = (List<object>)MiniJSON.Json.Deserialize(www.text);
            foreach (Dictionary<string, object> row in data)
            {
                string uid = "" + row["u"];
                RankInfo user = userProfile.GetRankInfo(uid);
                if (user == null)
                {
                    continue;
                }
                user.score = int.Parse("" + row["s"]);
                user.rank_animal = int.Parse("" + row["a"]);
                user.level = int.Parse("" + row["l"]);
            }
            state = LoginState.ready_for_play;
            userProfile.SortRankInfo();
        }
        else
        {
            HideLoadingPanel();
            state = LoginState.ready;
        }
    }

    void GetRankList()
    {
        string url = "http://game-server.example/rank.php?uid=" + userProfile.fid + "&cmd=0";
        WWW www = new WWW(url);
        StartCoroutine(WaitForGetRankList(www));
    }

    /// <summary>
    /// Clears the message and calls SetManualyTouch(true) on both buttons; every error path later
    /// calls HideLoadingPanel to reverse this.
    /// </summary>
    private void ShowLoadingPanel()
    {
        LoadingPanel.gameObject.SetActive(true);
        SetLoadMessage(string.Empty);

        btnPlay.SetManualyTouch(true);
        btnFBLogin.SetManualyTouch(true);
    }

    private void HideLoadingPanel()
    {
        LoadingPanel.gameObject.SetActive(false);

        btnPlay.SetManualyTouch(false);
        btnFBLogin.SetManualyTouch(false);
    }
    
    private void SetLoadMessage(string msg)
    {
        // Looks up the first exSpriteFont under the panel on every call.
        exSpriteFont loadMsg = LoadingPanel.GetComponentInChildren<exSpriteFont>();
        loadMsg.text = msg;
    }

    /// <summary>
    /// In phase 0 the timer is forced to 5, so the next tap trims the wait to 2 seconds. In phase 1
    /// the screen gives up at once and handles the popup as on timeout. Other phases ignore the
    /// failure.
    /// </summary>
    private void OnFailedtoReceiveInterstitialAd()
    {
        Debug.Log("UILogin OnFailedtoReceiveInterstitialAd " + logo_state);
        if (logo_state == 0)
        {
            adDealyTime = 5.0f;
        }
        if (logo_state == 1)
        {
            logo_state = 3;
            if (Application.platform == RuntimePlatform.Android && Application.internetReachability != NetworkReachability.NotReachable)
            {
                ShowJalridexInhouseAd();
            }
            else
            {
                jalridex.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Closing the interstitial always moves on to the prompt phase, with the same popup-or-hide
    /// choice as a timeout.
    /// </summary>
    private void OnClosedInterstitialAd()
    {
        Debug.Log("UILogin OnClosedInterstitialAd");
        logo_state = 3;
        if (Application.platform == RuntimePlatform.Android && Application.internetReachability != NetworkReachability.NotReachable)
        {
            ShowJalridexInhouseAd();
        }
        else
        {
            jalridex.SetActive(false);
        }
    }

    /// <summary>
    /// The popup is shown when no SaveLastTime is stored, or when its month or day differs from
    /// today's; otherwise jalridex is hidden. A value saved one day therefore suppresses the popup
    /// until the next day.
    /// </summary>
    private void ShowJalridexInhouseAd()
    {
        string save_lastTime = PlayerPrefs.GetString("inhouse", string.Empty);
        string lastTime = PlayerPrefs.GetString("SaveLastTime", string.Empty);
        if (lastTime.CompareTo(string.Empty) == 0)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("ShowPopupAd", "http://ads.example/banner.php?gamecode=7&area=KR&os=aos");
        }
        else
        {
            // Parses the text that OnCloseInhouse wrote with DateTime.Now.ToString, so both sides
            // use the current culture's format.
            System.DateTime savedTime = System.DateTime.Parse(lastTime);
            if (System.DateTime.Now.Month != savedTime.Month || System.DateTime.Now.Day != savedTime.Day)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call("ShowPopupAd", "http://ads.example/banner.php?gamecode=7&area=KR&os=aos");
            }
            else
            {
                jalridex.SetActive(false);
            }
        }
    }

    private void OnCloseInhouse(string onday)
    {
        // Only the exact string "true" records the current time, which suppresses the popup for
        // the rest of the day; any other value just hides the panel.
        if(onday.CompareTo("true") == 0)
        {
            PlayerPrefs.SetString("SaveLastTime", System.DateTime.Now.ToString());
        }
        jalridex.SetActive(false);
    }
}
