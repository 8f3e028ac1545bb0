using UnityEngine;

/// <summary>
/// Fits its camera to the screen: one world unit to a pixel, as the ex2D layouts expect.
/// </summary>
public class viewport : MonoBehaviour
{
	public void UpdateViewport()
	{
		camera.orthographicSize = Screen.height / 2f;
	}
}
