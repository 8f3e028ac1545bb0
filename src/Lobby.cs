using UnityEngine;

/// <summary>
/// Has no startup or per-frame logic.
/// </summary>
public class Lobby : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}    
}
