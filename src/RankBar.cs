using UnityEngine;
using System.Collections;

/// <summary>
/// rank bar.IF youv edit once rank_Hiragana_Layout you also have to edit this file.
/// </summary>

public class RankBar : MonoBehaviour {

	int rank;
	string userName;
	int level;
	int score;

	public exSprite rankMark;
	public exNumber rankNum;
	public exSpriteFont levelNum;
	public exSpriteFont scoreNum;
	// Image of rank part changed rectangled round	
	public GameObject pic ;	//Material Texture is changed as reduced picture
	public TextMesh nameText;
	public exSprite face;	// sprite which has female or male face as same as index
	public exGUIBorder[] rankPanel;

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	IEnumerator PicDownload(WWW www, RankInfo user)
	{
		yield return www;
		// Only textures wider than 8 pixels are taken, so a tiny placeholder image returned on
		// failure keeps the current picture.
		if (www.error == null && www.texture.width > 8) {
			user.picTexture = www.texture;
			pic.renderer.material.mainTexture = user.picTexture;
		}
	}

	public void Init(int panelType, int rank, RankInfo user){
		this.rank = rank;
		userName = user.name;
		score = user.score;
		level = user.level;

		// Ranks 1 to 3 get a medal sprite lobby_rank_0 to lobby_rank_2.
		if (rank <= 3 && rank > 0) {
			rankMark.gameObject.SetActive(true);
			rankMark.SetSprite(rankMark.atlas, rankMark.atlas.GetIndexByName("lobby_rank_"+(rank-1)));
		}
		else {
			rankMark.gameObject.SetActive(false);
		}
		if (this.rank < 0) {
			rankNum.gameObject.SetActive(false);
		}
		else {
			rankNum.SetNum (this.rank);
			// Shrinks three-digit ranks to fit the panel.
			if (this.rank > 99)
				rankNum.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
		}

		levelNum.text = "" + level;
		if (user.score <= 0)
			scoreNum.text = "NO SCORE";
		else
			scoreNum.text = string.Format("{0:n0}", score);

		nameText.text = userName;

		// if the person is me, the panel sign change into my panel
		if (( !string.IsNullOrEmpty(user.fid)) &&
		    user.fid.Equals(UserProfile.Instance().fid)) {
			panelType = 1;	//my panel
		}
		
		exSpriteBorder border = GetComponent<exSpriteBorder> ();
		border.SetBorder (rankPanel [panelType], border.atlas, border.atlas.GetIndexByName("lobby_ranking_"+panelType));
		
		// Download pic of other player from server
		// If there is no picture url or already downloaded,
		// ( there is no pic_square)
		if (user.picTexture == null && user.pic_square != null) {
			// The current texture is stored first, so the row is not downloaded again while the
			// request runs.
			user.picTexture = pic.renderer.material.mainTexture as Texture2D;
			WWW www = new WWW (user.pic_square);
			
			//download image until finished
			StartCoroutine(PicDownload(www, user));		//while this function's processing, next code is done.
		} 
		// If we don't have url of pic or user didn't login with facebook
		// pic_square is null.
		else if (user.pic_square == null) {
			Texture2D defPic = Resources.Load(GlobalData.rankpic_name) as Texture2D;
			pic.renderer.material.mainTexture = defPic;
		} 
		// Already got picture from url
		else {
			pic.renderer.material.mainTexture = user.picTexture;
		}		
	}

	public void Init(int panelType, int rank, FBUser user, int level, int score){
		// Rank -1 shows just the panel with all children hidden.
		if (rank == -1) {
			exSpriteBorder border2 = GetComponent<exSpriteBorder> ();
			border2.SetBorder (rankPanel[panelType], border2.atlas, border2.atlas.GetIndexByName("lobby_ranking_"+panelType));
			foreach (Transform child in transform) {
				child.gameObject.SetActive(false);
			}
			return;
		}

		this.rank = rank;
		userName = user.name;
		this.level = level;
		this.score = score;
		
		rankNum.SetNum (rank);
		levelNum.text = "" + level;
		scoreNum.text = string.Format("{0:n0}", score);
		
		nameText.text = user.name;

		exSpriteBorder border = GetComponent<exSpriteBorder> ();
		border.SetBorder (rankPanel[panelType], border.atlas, border.atlas.GetIndexByName("lobby_ranking_"+panelType));

		// Falls back to lobby_picture when the user has no picture.
		Texture2D picTexture = null;
		picTexture = user.picTexture;

		if (picTexture == null) {
			picTexture = Resources.Load ("lobby_picture") as Texture2D;
		}
		pic.renderer.material.mainTexture = picTexture;
	}

	public void Init(int panelType, int rank, string userName, int level, int score){
		if (rank == -1) {
			this.rank = rank;
			rankNum.gameObject.SetActive(false);
		}
		else {
			this.rank = rank;
		}

		if (rank <= 3 && rank > 0) {
			rankMark.gameObject.SetActive(true);
			rankMark.SetSprite(rankMark.atlas, rankMark.atlas.GetIndexByName("lobby_rank_"+(rank-1)));
		}
		else {
			rankMark.gameObject.SetActive(false);
		}
		
		this.userName = userName;
		this.level = level;
		this.score = score;

		nameText.text = userName;

		rankNum.SetNum (this.rank);
		levelNum.text = "" + level;
		scoreNum.text = string.Format("{0:n0}", score);

		exSpriteBorder border = GetComponent<exSpriteBorder> ();
		border.SetBorder (rankPanel[panelType], border.atlas, border.atlas.GetIndexByName("lobby_ranking_"+panelType));

		Texture2D picTexture = null;

		// picTexture is always null here, so line_pic is always used.
		if (picTexture == null) {
			picTexture = Resources.Load ("line_pic") as Texture2D;
		}
		pic.renderer.material.mainTexture = picTexture;
	}
}

public class RankInfo {	
	public int rank;
	public string fid;
	public string pic_square;
	public string name;
	public int score;
	public int rank_animal;
	public int level;
	public Texture2D picTexture;
	
	public RankInfo() {
		rank = 0;
		fid = null;
		pic_square = null;
		name = null;
		score = 0;
		rank_animal = 0;
		level = 0;
		picTexture = null;
	}
}
