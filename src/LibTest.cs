/*
 * Bridges the game to Facebook and to Android plugin code. Awake sets a fixed uid in the editor,
 * and the public methods forward init, login, logout, Graph API requests and score posts to
 * FacebookManager. invokeQuery stores a callback and passes a query string to the activity object,
 * returning false when none is held. msgReceiver later parses a JSON reply and calls that callback
 * with its dat field or with null. Private helpers append plugin results and debug text to the mdn
 * and imgLoading strings.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class LibTest : MonoBehaviour {
    AndroidJavaObject	activity;

	string queryresult;

	public delegate void queryCBFunc(string data);
    protected queryCBFunc tmpCBFunc;


    string mdn = string.Empty;
    string imgLoading = "Image Load\n";

    void Awake()
    {


            // Editor runs on Windows or macOS get a fixed uid; device builds leave UserProfile.uid
            // as it is.
            if( Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                UserProfile.Instance().uid = "100000000000001";
            }

    }

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}   

    public bool isSessionAvailable()
    {
            return FacebookManager.GetInstance().IsLoggedIn();
    }

    void getMdn()
    {
		Debug.Log ("start getMdn");
        // Without an activity object mdn is set to null instead of being appended to.
        if(activity!=null)
        {   mdn = mdn + "\nok " + activity.Call<string>("GetMyText");        }
        else
        {   mdn = null;        }

    }    
    
    void OnInitComplete()
    {
        Debug.Log("OnInitComplete");        
    }

    void OnHideUnity(bool isGameShown)
    {
        Debug.Log("OnHIdeUnity " + isGameShown);
    }

    public void InitFacebook()
	{        
        FacebookManager.GetInstance().Init(GlobalData.FacebookAppID);                
	}

    public void FacebookLogin(FacebookManager.FacebookDelegate fbcbFunc)
    {
        FacebookManager.GetInstance().Login(fbcbFunc);
    }

    public void FacebookLogout()
    {
        FacebookManager.GetInstance().Logout();
    }

    void getText2()
    {
        AndroidJavaClass tempActivity = new AndroidJavaClass("com.dravetra.test2ndlib.Android2ndLibActivity");
        if (tempActivity != null)
        { mdn = mdn + "\nok " + tempActivity.CallStatic<string>("GetMyText2"); }
        else
        { mdn = null; }

    }

    void showWindow()
    {
        AndroidJavaClass tempActivity = new AndroidJavaClass("com.dravetra.test2ndlib.Android2ndLibActivity");
        if (tempActivity != null)
        { mdn = mdn + "\nok " + tempActivity.CallStatic<string>("ShowWindow"); }
        else
        { mdn = null; }

    }
       
    void getSum(int a, int b)
    {
        AndroidJavaClass tempActivity = new AndroidJavaClass("com.tt.naa.MainActivity");
        if (tempActivity != null)
        {
            // Appends the plugin's result as text; e.g. a=2, b=3 appends "SUM 2 + 3 == " followed
            // by the returned value.
            mdn = mdn + "\nSUM " + a + " + " + b + " == " + tempActivity.CallStatic<int>("GetSum", a, b);
        }
        else
        { mdn = null; }

    }

    void callbackTest(string msg)
    {
        mdn = mdn + "\nCallBack OK " + msg;
    }

    void GetFriendList()
    {
		return;
    }
    
    public void GetFriendList(queryCBFunc pcbfunc)
    {
        invokeQuery("SELECT uid, name, pic_square, is_app_user FROM user WHERE uid IN (SELECT uid2 FROM friend WHERE uid1 =me())",pcbfunc);                
    }
             
    public void GetFriendListAppUser(FacebookManager.FacebookDelegate pcbfunc)
    {   
        // Asks for the user's friends with id, name, square picture and installed fields; the
        // result goes to pcbfunc.
        FacebookManager.GetInstance().API("me/friends", "id,name,picture.type(square),installed", pcbfunc);
    }

    public void GetUserInfo(FacebookManager.FacebookDelegate pcbfunc)
    {
        FacebookManager.GetInstance().API("me", "id,name,picture.type(square)", pcbfunc);
    }

    public void PostScore(int score, FacebookManager.FacebookDelegate pcbfunc)
    {
        FacebookManager.GetInstance().ScoreUpdate(score, pcbfunc);
    }

    void queryCBUserInfo2(bool ret, object data)
    {
        // Expects a list whose first element is a dictionary with a uid key; an empty list throws.
        List<object> list = (List<object>)data;
        Dictionary<string, object> dicitem = (Dictionary<string, object>)list[0];

        // Concatenating with an empty string turns a numeric or string uid into text.
        UserProfile.Instance().uid = "" + dicitem["uid"];

        imgLoading += "\n userProfile uid " + UserProfile.Instance().uid;
    }

    IEnumerator PicDown(FBUser user)
    {                
        // The coroutine yields until the download ends, then stores the texture on that user.
        WWW www = new WWW(user.pic_square);
        yield return www;
        user.picTexture = www.texture;
    }

    void queryCB(bool ret, object data)
    {    	
          string tempStr = string.Empty;

        // Builds one FBUser per row from the known keys; every key and value also goes into the
        // debug text.
        List<object> list = (List<object>)data;
        for (int i = 0; i < list.Count; ++i)
        {
            FBUser newUser = new FBUser();
            Dictionary<string, object> dicitem = (Dictionary<string, object>)list[i];
            foreach (KeyValuePair<string, object> item in dicitem)
            {
                tempStr += item.Key + ":" + item.Value + "\n";    
                if (item.Key.Equals("uid"))
                {
                    newUser.uid = item.Value as string;
                }
                else if (item.Key.Equals("pic_square"))
                {
                    newUser.pic_square = item.Value as string;
                }
                else if (item.Key.Equals("name"))
                {
                    newUser.name = item.Value as string;
                }
                else if (item.Key.Equals("is_app_user"))
                {
                    // Only a value equal to the string False clears the flag; every other value
                    // sets it.
                    if (item.Value.Equals("False"))
                    {
                        newUser.is_app_user = false;
                    }
                    else
                    {
                        newUser.is_app_user = true;
                    }
                }
            }

            // Starts one picture download per user, by coroutine name with the user as its
            // argument.
            StartCoroutine("PicDown", newUser);
            
        }
        queryresult = tempStr;
        mdn += "\n" + queryresult;        
    }
    
    public bool invokeQuery(string fql, queryCBFunc pcbfunc)
    {
        // The callback is stored even when no activity is held, so a later msgReceiver call can
        // still reach it.
        tmpCBFunc = pcbfunc;
        if (activity != null)
        {
            activity.Call("invokeQuery", fql);
            return true;
        }        

        return false;
            
    }

    void msgReceiver(string msg)
    {
        // Replies are ignored until invokeQuery has stored a callback.
        if (tmpCBFunc != null)
        {
            imgLoading = "\n" + msg;
            
            Dictionary<string, object> dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(msg);                                                                               

            if (dic.ContainsKey("ret"))
            {
                // The cast throws if ret is not a string.
                string ret = (string)dic["ret"];

                // The string false or a missing ret passes null; otherwise dat is passed when
                // present, and nothing is called when ret is set but dat is absent.
                if (ret == "false")
                {
                    tmpCBFunc(null);
                }
                else if (dic.ContainsKey("dat"))
                {
                    imgLoading += "\n Callback!!";
                    tmpCBFunc((string)dic["dat"]);
                }
            }
            else
            {
                tmpCBFunc(null);
            }
        }
    }

    IEnumerator WaitForRequest(WWW www)
    {
        // Yields until the request ends, then logs the body on success or the error text on
        // failure.
        yield return www;

        // check for errors
        if (www.error == null)
        {
            Debug.Log("WWW Ok!: " + www.text);
            imgLoading += "\nWWW Ok!: " + www.text;
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
            imgLoading += "\nWWW Error!: " + www.text;
        }
    }

    void GetPHP()
    {
        WWW w = new WWW("http://game-server.example/login.php?uid=100000000000001");
        StartCoroutine(WaitForRequest(w));

    }
    
    public string GetFbState()
    {
        // Builds a multi-line status string of login state, app id, user id and access token.
        return "Login " +  FacebookManager.GetInstance().IsLoggedIn() + "\n AppId" + FacebookManager.GetInstance().AppId + 
            "\n UserID" + FacebookManager.GetInstance().UserId + "\n" + FacebookManager.GetInstance().AccessToken;
    }
}
