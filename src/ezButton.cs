using UnityEngine;

/// <summary>
/// A touch that begins inside the button's collider, seen through cam (else the main camera),
/// invokes methodToInvoke on scriptWithMethodToInvoke. One touch reaches one button. With manual
/// touch on, the button stops checking by itself and its owner polls ManualyTouch.
/// </summary>
public class ezButton : MonoBehaviour
{
	public Camera cam;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;

	bool inputEnable = true;
	bool manualyTouch;
	bool toggleState;

	static int touchedFrame = -1;

	void Update()
	{
		if (manualyTouch == false)
		{
			CheckTouch();
		}
	}

	/// <summary>
	/// Does the touch check now and says whether the button fired.
	/// </summary>
	public bool ManualyTouch()
	{
		return CheckTouch();
	}

	bool CheckTouch()
	{
		if (inputEnable == false || gameObject.activeInHierarchy == false || Input.GetMouseButtonDown(0) == false)
			return false;

		if (touchedFrame == Time.frameCount)
			return false;

		Camera c = (cam != null) ? cam : Camera.main;
		Vector3 pos = c.ScreenToWorldPoint(Input.mousePosition);
		Bounds bounds = collider.bounds;
		if (pos.x < bounds.min.x || pos.x > bounds.max.x || pos.y < bounds.min.y || pos.y > bounds.max.y)
			return false;

		touchedFrame = Time.frameCount;
		toggleState = !toggleState;
		if (scriptWithMethodToInvoke != null && string.IsNullOrEmpty(methodToInvoke) == false)
		{
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
		}
		return true;
	}

	public void SetInputEnable(bool b)
	{
		inputEnable = b;
	}

	public void SetManualyTouch(bool b)
	{
		manualyTouch = b;
	}

	public void SetToggle(bool b)
	{
		toggleState = b;
	}
}
