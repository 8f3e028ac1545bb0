/*
 * Plays two full-screen transitions through a state machine run in Update. StartChangeEffect
 * slides eight coloured bands across the screen and then flies seven lettering sprites into a row,
 * while StartBlackOut fades a black panel in. FadeoutEffect picks the matching fade-out: from
 * state 11 it fades the panel, otherwise the bands and lettering. EndEffect returns to the idle
 * state 0, and the states in between mark fade progress that callers can poll through GetState.
 */
using UnityEngine;

public class RainbowChangeEffect : MonoBehaviour {

	const int BandCount = 8;
	public GameObject prefabRainbowBand;
	public exAtlas atlas;
	/// <summary>
	/// Sized by BandCount, and rainbowText by the 7 lettering sprites.
	/// </summary>
	RainbowBand[] bandList = new RainbowBand[BandCount];
	Transform[] rainbowText = new Transform[7];
	int state;
	public static class STATE { public const int FADEIN = 25, RAINBOW_COLOR_CHECK = 4, FADEOUT = 5, FADEIN_FEVER = 11, FADEOUT_FEVER = 13; }
	float alphaTime;
	float rainbowTextTime;

	public exSprite blackPanel;

	/// <summary>
	/// One colour per band, applied by index in Init.
	/// </summary>
	Color[] band_colors = {new Color32(230,31,38,255), new Color32(250,152,29,255),
		new Color32(245,240,34,255), new Color32(111,211,77,255),	
		new Color32(32,177,74,255), new Color32(4,143,121,255),
		new Color32(43,43,113,255), new Color32(112,42,140,255)};

	public void Init () {
		state = 0;
		for (int i = 0; i < BandCount; i++) {
			GameObject band = Instantiate (prefabRainbowBand) as GameObject;
			band.transform.parent = transform;
			bandList[i] = band.GetComponent<RainbowBand>();
			// Bands stack from y 350 (i 0) down to -350 (i 7), with a random x jitter of -15 to
			// 14.
			band.transform.position = new Vector3(Random.Range(-15, 15), 350 - i * 100, 0);
			bandList[i].band.color = band_colors[i];
			band.SetActive(false);
		}

		for (int i = 0; i < 7; i++) {
			GameObject rain = new GameObject ("Rainbow " + i);
			rain.AddComponent<exSprite>();
			rain.GetComponent<exSprite>().SetSprite(atlas, atlas.GetIndexByName("rainbow_0_"+i));
			rain.transform.localScale = new Vector3(2,2,2);
			// The letters wait off-screen at x -1000 until state 2 pulls them in.
			rain.transform.position = new Vector3(-1000, 0, -10);
			rain.layer = 8;
			rainbowText[i] = rain.transform;
		}

		transform.position = new Vector3 (740, 0, 0);
	}

	// Use this for initialization
	void Start () {
		Init ();
	}
	
	// Update is called once per frame
	void Update () {
		const float speed = 2500;
		if (state == 0) {

		}
		else if (state == 1) {
			float alpha;
			if(transform.position.x >= -740) {
				// Alpha rises from 0.5 at x 740 to 1 at x -740; at 2500 units per second the
				// 1480-unit sweep takes about 0.6 s.
				alpha = 1 - ((transform.position.x + 740) / 1480 / 2);
			}
			else {
				state = 2;
				return;
			}

			for (int i = 0; i < BandCount; i++) {
				Color c = bandList[i].band.color;
				bandList[i].band.color = new Color(c.r, c.g, c.b, alpha);
			}

			transform.Translate(new Vector3(-speed * Time.deltaTime, 0, 0));
		}
		else if (state == 2) {
			rainbowTextTime += Time.deltaTime * 3;
			for (int i = 0; i < 7; i++) {
				// rainbowTextTime grows by 3 per second, so the letters settle into a row from x
				// -360 to 330 in about a third of a second; state 25 then holds them.
				rainbowText[i].position = Vector3.Lerp(rainbowText[i].position, new Vector3(-360 + i * 115, 0, -10), rainbowTextTime);
			}
			
			if (rainbowTextTime >= 1f) {
				state = 25;
			}
		}
		else if (state == 3 || state == 4 || state == 5) {
			alphaTime -= Time.deltaTime;
			float alpha = alphaTime;
			
			for (int i = 0; i < BandCount; i++) {
				Color c = bandList[i].band.color;
				bandList[i].band.color = new Color(c.r, c.g, c.b, alpha);
			}
			for (int i = 0; i < 7; i++) {
				rainbowText[i].GetComponent<exSprite>().color = new Color(1,1,1,alpha);
			}
			// A one-second fade, in which states 4 and 5 only mark progress past 0.1 and 0.7 of
			// it.
			if (alphaTime <= 0f) {
				EndEffect ();
			}
			else if (alphaTime <= 0.3f) {
				state = 5;
			}
			else if (alphaTime <= 0.9f) {
				state = 4; 
			}
		}
		if (state == 10) {
			// The black panel fades in over half a second, and state 11 then holds it until
			// FadeoutEffect.
			alphaTime += Time.deltaTime * 2;
			blackPanel.color = new Color(1,1,1,alphaTime);
			if (alphaTime >= 1f) {
				state = 11; 
			}
		}
		else if (state == 12 || state == 13) {
			// Fades out over half a second, with state 13 marking alpha at or below 0.7.
			alphaTime -= Time.deltaTime * 2;
			blackPanel.color = new Color(1,1,1,alphaTime);
			if (alphaTime <= 0f) {
				EndEffect ();
			}
			else if (alphaTime <= 0.7f) {
				state = 13; 
			}
		}
	}

	public void StartChangeEffect () {
		state = 1;
		foreach (RainbowBand band in bandList) {
			band.gameObject.SetActive(true);
		}
		transform.position = new Vector3 (740, 0, 0);
		rainbowTextTime = 0f;

		foreach (Transform rain in rainbowText) {
			rain.GetComponent<exSprite>().color = new Color(1,1,1,1);
			rain.position = new Vector3(-1000, 0, 0);
		}
	}
	public void FadeoutEffect () {
		if (state == 11) {
			state = 12;
			alphaTime = 1f;
		}
		else {
			state = 3;
			alphaTime = 1f;
		}
	}
	public void EndEffect () {
		state = 0;
		foreach (RainbowBand band in bandList) {
			band.gameObject.SetActive(false);
		}
		foreach (Transform rain in rainbowText) {
			rain.GetComponent<exSprite>().color = new Color(1,1,1,0);
		}
	}
	public void StartBlackOut() {
		state = 10;
		blackPanel.gameObject.SetActive (true);
		blackPanel.color = new Color (1, 1, 1, 0);
		alphaTime = 0;
	}

	public int GetState () {
		return state;
	}
}
