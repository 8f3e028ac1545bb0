/*
 * Test screen that initialises the FacebookManager singleton in Start and draws Login and Feed
 * buttons in OnGUI. Their callbacks do nothing.
 */
using UnityEngine;

public class FBTest : MonoBehaviour 
{
	FacebookManager fbm;

	// Use this for initialization
	void Start () 
	{
		fbm = FacebookManager.GetInstance();
		// Init runs in Start, so it happens before any OnGUI button press.
		fbm.Init("YOUR_FACEBOOK_APP_ID");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI() 
	{
		if ( GUI.Button( new Rect( 100, 100, 100, 100), "Login" ) ) 
		{ 
			fbm.Login ( cbLogin );
		}

		if ( GUI.Button( new Rect( 100, 300, 100, 100), "Feed" ) ) 
		{ 
			fbm.Feed ( "Name", "Caption", "Description", "http://www.naver.com", "http://www.naver.com", cbFeed );
	  	}
	}

	void cbLogin(FBResult data) 
	{
	}

	void cbFeed(FBResult data) 
	{
	}
}
