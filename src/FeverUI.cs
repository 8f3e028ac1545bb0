/*
 * Shows fever progress with seven text segments and a rainbow gauge. Start builds the segments
 * from the atlas, hidden. UpdateFeverUI then shows or hides each one from a fever-state array.
 * Once SetRainbowGuage turns the gauge on, Update redraws it each frame from the remaining fever
 * time.
 */
using UnityEngine;

public class FeverUI : MonoBehaviour
{
	public MainGame mainGame;
	public exAtlas fever_text_atlas;
	public exSprite rainbowGaugeBar;

	exSprite[] sprFever = new exSprite[9];
	float offsetX = 0;

	/// <summary>
	/// Each segment is placed at the previous entry's x: segment 0 at 0, segment 1 at 39, segment 2
	/// at 84, up to segment 6 at 220.
	/// </summary>
	int[] pos = {39, 84, 105, 145, 183, 220, 0};	
	
	float time = 100;

	// Use this for initialization
	void Start () {
		for(int i=0; i<7; i++)
		{
			GameObject go = new GameObject ("rainbow_0_"+i);
			sprFever[i] = go.AddComponent<exSprite>();
			sprFever[i].SetSprite(fever_text_atlas, fever_text_atlas.GetIndexByName("rainbow_0_"+i));
			sprFever[i].anchor = exSprite.Anchor.BotLeft;
			go.layer = 8;
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(offsetX,1,-0.1f);
			offsetX = pos[i];
			
			go.SetActive(false);
		}
		
		rainbowGaugeBar.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		if(mainGame.isFever)
		{
			// Fever time left as a percentage; e.g. feverTime 3 of maxFeverTime 6 gives 50.
			time = mainGame.feverTime * 100.0f / mainGame.maxFeverTime;
			exSpriteUtil.DrawGuage (rainbowGaugeBar, time);

		}
	}
	
	public void UpdateFeverUI(int[] feverState)
	{
		for(int i=0; i<7; i++)
		{				
			// The first seven entries of feverState are read, so the array needs at least seven.
			if(feverState[i] == 0)
			{					
				sprFever[i].gameObject.SetActive(false);
			}
			else
			{
				sprFever[i].gameObject.SetActive(true);
			}
		}

	}
	
	public void SetRainbowGuage(bool active)
	{
		if(active)
		{
			// Turning the gauge on hides every segment; turning it off leaves the segments as they
			// are.
			for(int i=0; i<7; i++)
			{
				sprFever[i].gameObject.SetActive(false);
			}
		}
		
		rainbowGaugeBar.gameObject.SetActive (active);
	}
}
