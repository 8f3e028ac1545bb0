using UnityEngine;

/// <summary>
/// Destroys its own GameObject once more than lifeTime seconds have passed. A lifeTime of 0
/// destroys it on the first Update with nonzero deltaTime.
/// </summary>
public class Effect : MonoBehaviour {
	private float curTime;
	public float lifeTime = 1;
	// Use this for initialization
	void Start () 
	{
		curTime = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		curTime += Time.deltaTime;
		
		if(curTime > lifeTime)
		{
			Destroy(this.gameObject);
		}
	}
}
