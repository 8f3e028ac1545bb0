/*
 * Holds the band sprite that RainbowChangeEffect colours and fades.
 */
using UnityEngine;

public class RainbowBand : MonoBehaviour {
	public exSprite band;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
