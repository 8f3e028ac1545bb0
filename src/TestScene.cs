using UnityEngine;

/// <summary>
/// Holds three inspector references; its Start and Update methods are empty.
/// </summary>
public class TestScene : MonoBehaviour {
	public GameObject obj1;
	public GameObject obj2;
	public GameObject obj3;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
