/*
 * Plain data record for one Facebook user. Init sets the four text and flag fields; picTexture is
 * set separately.
 */
using UnityEngine;

public class FBUser {
	public string uid;
	public string pic_square;
	public string name;
	public bool is_app_user;
	
	public Texture2D picTexture;
	
	public FBUser()
	{
	}
	
	public void Init(string _uid, string _pic_square, string _name, bool _is_app)
	{
		uid = _uid;
		pic_square = _pic_square;
		name = _name;
		is_app_user = _is_app;
	}
}
