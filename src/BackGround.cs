/*
 * Scrolls a parallax background every frame from the camera's x position, but only when type is 0.
 * Each layer is a pair of tiles placed one width apart. Its offset is -600 minus (camera x times
 * the layer speed, modulo the layer width), so the pair wraps back each time it has moved a full
 * width. Clouds also drift over time by adding an accumulated amount to the camera x.
 */
using UnityEngine;

public class BackGround : MonoBehaviour {
	public Transform[] clouds;
	public Transform[] layer1;
	public Transform[] layer2;
	public Transform[] layer3;
	public Transform gameCamera;
	public int type;

	public int cloud_width = 1898;
	public float cloud_speed = 0.6f;

	public int layer1_width = 1898;
	public float layer1_speed = 5;

	public int layer2_width = 1898;
	public float layer2_speed = 2.5f;

	public int layer3_width = 1898;
	public float layer3_speed = 5;

	private float cloudPos;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(type == 0)
		{
			float locX;
			float resultX;
			float startX = -600;
			
			locX = gameCamera.position.x*layer1_speed;
			// Example: camera x 400 and layer1_speed 5 give locX 2000. 2000 % 1898 is 102, so the
			// first tile sits at -702 and the second at 1196.
			resultX = startX - (locX % layer1_width);
			layer1[0].localPosition = new Vector3(resultX, -160, -7);
			layer1[1].localPosition = new Vector3(resultX+layer1_width, -160, -7.1f);
			
			locX = gameCamera.position.x*layer2_speed;
			resultX = startX - (locX % layer2_width);
			layer2[0].localPosition = new Vector3(resultX, -160, -3);
			layer2[1].localPosition = new Vector3(resultX+layer2_width, -160, -3);

			if(layer3.Length > 0)
			{
				locX = gameCamera.position.x*layer3_speed;
				resultX = startX - (locX % layer3_width);
				layer3[0].localPosition = new Vector3(resultX, -160, -2);
				layer3[1].localPosition = new Vector3(resultX+layer3_width, -160, -2);
			}
			//cloud;
			cloudPos += cloud_speed * Time.deltaTime;
			// Clouds add the time-accumulated cloudPos to the unscaled camera x, so they keep
			// moving while the camera stands still.
			locX = gameCamera.position.x+cloudPos;
			resultX = startX - (locX % cloud_width);
			clouds[0].localPosition = new Vector3(resultX, -160, -2.9f);
			clouds[1].localPosition = new Vector3(resultX+cloud_width, -160, -2.9f);
		}
	}
	
	public void UpdateMountain(float y)
	{
		
	}
}
